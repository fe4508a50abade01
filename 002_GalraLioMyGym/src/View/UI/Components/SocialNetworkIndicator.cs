/*
 * Mirrors one social network's state in a toggle and label, and Start picks the disconnected,
 * connected, connecting or hidden state from the injected manager's network. UI changes from the
 * async paths are queued in invokeList and applied by LateUpdate one per frame in order, so the
 * connected state takes two frames to finish drawing. isListeningToToggle is cleared before any
 * toggle change this class makes, so only clicks in the disconnected state start LoginAndSync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.Core.Legal;


namespace GalraLio.MyGym.View.UI.Components
{
    /// <summary>
    /// Shows one social network's link state as a toggle. A network that is missing or
    /// uninitialized hides the whole object, and switching the toggle on from the logged-out or
    /// logged-in-but-not-synced state starts login and sync.
    /// </summary>
    public class SocialNetworkIndicator : strange.extensions.mediation.impl.View
    {
        [SerializeField, UsedImplicitly, EditorAssigned]
        private SocialNetworkType socialNetworkType;

        [SerializeField, UsedImplicitly, EditorAssigned]
        private Toggle toggle;

        [SerializeField, UsedImplicitly, EditorAssigned]
        private Text text;

        [SerializeField, UsedImplicitly, EditorAssigned]
        private Image toggleOffImage;

        [SerializeField, UsedImplicitly, EditorAssigned]
        private Image toggleOnImage;

        [SerializeField, UsedImplicitly, EditorAssigned]
        private Color disabledColor;

        [SerializeField]
        private string LocaleIdForConnectButton = "idConnect";

        [Inject] public ISocialManager SocialManager { get; set; }

        [Inject] public IUserLegal UserLegal { get; set; }

        private bool isListeningToToggle;

        private SocialNetwork network;

        private readonly List<Action> invokeList = new List<Action>();

        #region MVCSLifetimeHandlers

        protected override void Start()
        {
            base.Start();

            // The connect label is set before the network lookup, so an object that then gets
            // hidden still has it.
            text.text = Loc.Get(LocaleIdForConnectButton);
            network = SocialManager.Get(socialNetworkType);

            if (network == null)
            {
                gameObject.SetActive(false);
                return;
            }

            switch (network.State)
            {
                case SocialNetworkState.LoggedOut:
                // Logged-out and logged-in-without-sync both show as disconnected; a sync already
                // in progress goes through SwitchToConnecting, which calls LoginAndSync again and
                // waits for it.
                case SocialNetworkState.LoggedIn:
                    SwitchToDisconnected();
                    break;
                case SocialNetworkState.LoggedInAndSynced:
                    SwitchToConnected();
                    break;

                case SocialNetworkState.Unitialized:
                    gameObject.SetActive(false);
                    break;
                    
                case SocialNetworkState.Syncing:
                    SwitchToConnecting();
                    break;
            }
        }
        #endregion

        #region UnityEventHandlers

        [UsedImplicitly]
        public void OnToggleValueChanged(bool value)
        {
            // False while connecting or connected, so toggle changes made by this class are
            // ignored.
            if (!isListeningToToggle)
            {
                return;
            }

            // Login and sync are started only from the logged-out or logged-in-but-not-synced state.
            // A click in any other state just flips the toggle without starting anything.
            if (network.State != SocialNetworkState.LoggedOut && network.State != SocialNetworkState.LoggedIn)
            {
                return;
            }
            
            SwitchToConnecting();
        }
        #endregion

        private void LateUpdate()
        {
            if (invokeList.Count > 0)
            {
                // Only one action runs per frame; the rest wait for later frames.
                invokeList.First().Invoke();
                invokeList.RemoveAt(0);
            }
        }

        
        private void SwitchToDisconnected()
        {
            // The toggle is reset before listening resumes, so any OnToggleValueChanged call it
            // triggers returns early.
            toggle.isOn = false;
            text.text = Loc.Get(LocaleIdForConnectButton);
            isListeningToToggle = true;
        }

        private async void SwitchToConnected()
        {
            // Listening stays off in this state and the toggle becomes non-interactable, so a
            // synced network cannot be switched from this indicator.
            isListeningToToggle = false;

            invokeList.Add(delegate
            {
                toggle.isOn = true;
                toggle.interactable = false;
            });

            // The second action is queued only after the user data arrives, so the name and images
            // update after the toggle does.
            UserData userData = await network.GetUserDataAsync();
            string userName = userData.name;
            
            invokeList.Add(delegate
            {
                text.text = userName;
                toggleOffImage.enabled = false;
                toggleOnImage.color = disabledColor;
            });
        }

        private async void SwitchToConnecting()
        {
            isListeningToToggle = false;
            
            SocialNetwork networkInner = SocialManager.Get(socialNetworkType);
            

            // Nothing is queued until LoginAndSync completes.
            await networkInner.LoginAndSync(UserLegal);
            

            UnityEngine.Debug.Log($"State of {networkInner.Type} after login: {networkInner.State}");

            invokeList.Add(delegate
            {
                // A network still Syncing after login shows as disconnected, which allows another
                // attempt; Unitialized hides the indicator.
                switch (network.State)
                {
                    case SocialNetworkState.LoggedOut:
                    case SocialNetworkState.Syncing:
                    case SocialNetworkState.LoggedIn:
                        SwitchToDisconnected();
                        break;
                    case SocialNetworkState.LoggedInAndSynced:
                        SwitchToConnected();
                        break;

                    case SocialNetworkState.Unitialized:
                        gameObject.SetActive(false);
                        break;
                }
            });
        }
    }
}
