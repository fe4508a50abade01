/*
 * Sets Unity's active quality level to index 1 of the project's Quality settings list at startup.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class DecideQualityCommand : Command
    {
        public override void Execute()
        {
            QualitySettings.SetQualityLevel(1);
        }
    }
}
