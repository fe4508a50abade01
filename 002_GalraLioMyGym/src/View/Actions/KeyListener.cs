/*
 * Each frame, dispatches the injected cancel signal when the Cancel virtual button is pressed and
 * the tutorials-finished signal when the O key is pressed. Both checks are independent, so both
 * signals can fire in the same frame.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
    public class KeyListener : strange.extensions.mediation.impl.View
    {
        [Inject]
        public CancelButtonPressed CancelButtonPressed { get; set; }
        
        [Inject]
        public InitialTutorialsFinished InitialTutorialsFinished { get; set; }

        [UsedImplicitly]
        public void Update()
        {
            if (Input.GetButtonDown("Cancel"))
            {
                CancelButtonPressed.Dispatch();
            }

            if (Input.GetKeyDown(KeyCode.O))
            {
                InitialTutorialsFinished.Dispatch();
            }
        }
    }
}
