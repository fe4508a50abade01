/*
 * Tears down the main scene for a reload: it announces the Reloading state, drops the resources
 * cache, deactivates the scene's root objects, cancels all LeanTween tweens and then unloads the
 * scene asynchronously. The command stays retained until the unload finishes, so the next commands
 * start only after it.
 */
using System;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;

using UnityEngine;
using UnityEngine.SceneManagement;

using strange.extensions.command.impl;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading {
    public class UnloadMainSceneCommand : Command {
        [Inject] public SwitchGameState SwitchGameState { get; set; }
        [Inject] public AppSettings AppSettings { get; set; }
        [Inject] public IResourcesProvider ResourcesProvider { get; set; }

        public override async void Execute() {
            SwitchGameState.Dispatch(GameState.Reloading);

            Retain();

            ResourcesProvider.DropCache();

            DisableMainSceneRootObjects();

            LeanTween.cancelAll();

            AsyncOperation unloadOperation = SceneManager.UnloadSceneAsync(AppSettings.Data.MainSceneName);
            // UnloadSceneAsync can return null, for example for a scene that is not loaded; the
            // command then releases at once.
            if (unloadOperation != null) {
                await unloadOperation;
            }

            Release();
        }

        private void DisableMainSceneRootObjects() {
            Scene scene = SceneManager.GetSceneByName(AppSettings.Data.MainSceneName);
            // An invalid or unloaded scene has no root objects to disable.
            if (!scene.IsValid() || !scene.isLoaded) {
                return;
            }

            GameObject[] gameObjects = scene.GetRootGameObjects();
            if (gameObjects == null) {
                return;
            }

            foreach (var go in gameObjects) {
                go.SetActive(false);
            }
        }

    }
}
