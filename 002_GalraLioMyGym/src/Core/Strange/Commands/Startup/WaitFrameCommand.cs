/*
 * Two commands that pause the startup sequence. Each retains itself, starts a coroutine on the
 * "Global" provider and releases when the coroutine resumes. WaitFrameCommand resumes after one
 * frame, and LongWaitDebugCommand after 15 seconds of scaled time.
 */
using System.Collections;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class WaitFrameCommand : Command
  {
    [Inject("Global")]
    public ICoroutineProvider Coroutiner { get; set; }

    public override void Execute()
    {
      Retain();
      Coroutiner.StartCoroutine(Coroutine());
    }

    private IEnumerator Coroutine()
    {
      yield return null;
      Release();
    }
  }

  public class LongWaitDebugCommand : Command
  {
    [Inject("Global")]
    public ICoroutineProvider Coroutiner { get; set; }

    public override void Execute()
    {
      Retain();
      Coroutiner.StartCoroutine(Coroutine());
    }

    private IEnumerator Coroutine()
    {
      yield return new WaitForSeconds(15);
      Release();
    }
  }
}
