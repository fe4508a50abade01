/*
 * Supplies platform-specific settings through one abstract Platform class. Platform implements the
 * provider interfaces for the store link, in-app purchases, ad and analytics keys, offer wall key
 * and social networks. AndroidPlatform and EditorPlatform fill in the values for their targets.
 * OpenStore is the only shared behaviour: it passes the subclass's StoreUrl to
 * Application.OpenURL. Networks and CreateInAppManager build new objects on every call, so callers
 * that want one shared instance must keep the result themselves.
 */
using GalraLio.MyGym;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    public class AndroidPlatform : Platform
    {
        public override IAPManager CreateInAppManager()
        {
            return new AndroidInAppStore();
        }

        public override string UnityAdsId
        {
            get
            {
                return "YOUR_UNITY_ADS_GAME_ID";
            }
        }

        protected override string StoreUrl
        {
            get
            {
                // The app identifier is URL-escaped before it is added as the id query value of
                // the Play Store link.
                return "http://play.google.com/store/apps/details?id=" + UnityWebRequest.EscapeURL(Application.identifier);
            }
        }

        public override string AppodealKey
        {
            get
            {
                return "YOUR_APPODEAL_APP_KEY";
            }
        }

        public override string OfferWallSDKKey
        {
            get
            {
                return "YOUR_OFFERWALL_SDK_KEY";
            }
        }

        public override string DevToDevKey { get { return "YOUR_DEVTODEV_APP_KEY"; } }
        public override string DevToDevSecret { get { return "YOUR_DEVTODEV_SECRET"; } }
        public override List<SocialNetwork> Networks
        {
            get
            {
                // Each access builds new Facebook and Google Play network objects.
                return new List<SocialNetwork> { new FacebookNetwork(), new GooglePlayNetwork() };
            }
        }
    }

    public class EditorPlatform : Platform
    {
        public override string DevToDevKey { get { return "Dummy"; } }
        public override string DevToDevSecret { get { return "Dummy"; } }

        public override string UnityAdsId
        {
            get
            {
                return "YOUR_UNITY_ADS_GAME_ID";
            }
        }

        public override string AppodealKey
        {
            get
            {
                return string.Empty;
            }
        }

        public override IAPManager CreateInAppManager()
        {
            return new EditorInAppStore();
        }

        protected override string StoreUrl
        {
            get
            {
                // In the editor, OpenStore passes this text to Application.OpenURL.
                return "Not available in editor";
            }
        }

        /// <summary>
        /// The editor offers only the Facebook network.
        /// </summary>
        public override List<SocialNetwork> Networks { get { return new List<SocialNetwork> { new FacebookNetwork() }; } }
        public override string OfferWallSDKKey { get { return "debug"; } }
    }

    public abstract class Platform : IStoreOpener, IUnityAdsIdProvider, IAppodealKeyProvider, ISocialNetworksProvider, IDevToDevKeysProvider, IOfferWallKeyProvider
    {
        public void OpenStore()
        {
            Application.OpenURL(StoreUrl);
        }

        protected abstract string StoreUrl { get; }
        public abstract IAPManager CreateInAppManager();
        public abstract string DevToDevKey { get; }
        public abstract string DevToDevSecret { get; }

        /// <summary>
        /// By default this does nothing. Neither subclass here overrides it.
        /// </summary>
        public virtual void MarkFileAsNonBackUpable(string path)
        {
        }

        public abstract string UnityAdsId { get; }
        public abstract string AppodealKey { get; }

        /// <summary>
        /// By default this returns a new empty list, so a platform that does not override it
        /// reports no social networks.
        /// </summary>
        public virtual List<SocialNetwork> Networks
        {
            get
            {
                return new List<SocialNetwork>();
            }
        }

        public abstract string OfferWallSDKKey { get; }
    }
}
