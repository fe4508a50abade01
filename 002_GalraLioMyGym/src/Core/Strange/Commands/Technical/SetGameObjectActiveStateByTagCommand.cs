/*
 * Switches the active state of tagged GameObjects across every loaded scene.
 */
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    /// <summary>
    /// Signal payload: the tag to match and the active state to apply.
    /// </summary>
    public class SetGameObjectActiveStateByTagRequest
    {
        public bool ActivationState { get; set; }

        public string Tag { get; set; }
    }

    public class SetGameObjectActiveStateByTagCommand : Command
    {
        [Inject]
        public SetGameObjectActiveStateByTagRequest Request { get; set; }

        public override void Execute()
        {
            // Only valid, loaded scenes are searched. For each root object, the root itself and
            // the children returned by FindDeepChildsWithTag are switched.
            int scenesCount = SceneManager.sceneCount;
            for (int i = 0; i < scenesCount; i++)
            {
                Scene curSceen = SceneManager.GetSceneAt(i);
                if (curSceen.IsValid() && curSceen.isLoaded)
                {
                    GameObject[] roots = curSceen.GetRootGameObjects();
                    foreach (var root in roots)
                    {
                        // The root is checked separately because the child search starts below it.
                        if (root.transform.CompareTag(Request.Tag))
                        {
                            root.SetActive(Request.ActivationState);
                        }

                        foreach (var child in root.transform.FindDeepChildsWithTag(Request.Tag))
                        {
                            child.SetActive(Request.ActivationState);
                        }
                    }
                }
            }
        }
    }
}
