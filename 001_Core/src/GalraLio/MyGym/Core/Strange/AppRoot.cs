/*
 * Creates the Strange application context during Unity's Awake and marks it created, caps
 * rendering at 60 frames per second, then starts the context in Start.
 */
using System;
using JetBrains.Annotations;
using strange.extensions.context.impl;

namespace GalraLio.MyGym.Core.Strange {
    public class AppRoot : CoroutinerContextView {
        public static bool Inited;

        [UsedImplicitly]
        public void Awake() {
            context = new AppContext(this);
            Inited = true;
            UnityEngine.Application.targetFrameRate = 60;
            // Vsync is turned off because Unity ignores targetFrameRate while vSyncCount is above
            // zero.
            UnityEngine.QualitySettings.vSyncCount = 0;
        }

        [UsedImplicitly]
        private void OnApplicationPause(bool pause) { }

        [UsedImplicitly]
        public void Start() {
            context.Start();
        }
    }
}
