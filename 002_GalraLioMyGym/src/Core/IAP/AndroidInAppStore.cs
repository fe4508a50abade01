/*
 * Supplies the Google Play variant of the mobile store. Receipts are checked locally by a
 * cross-platform validator built from the GooglePlayTangle data and the app identifier, and
 * configuration hands googlePlayPublicKey to the Google Play builder.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace GalraLio.MyGym.Core.IAP
{
    class AndroidInAppStore : MobileInAppStore
    {
        protected override string StoreName => "GooglePlay";

        private string googlePlayPublicKey =
            "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        protected override IValidator CreateLocalValidator() =>
                new CrossPlatformValidatorWrapper(new CrossPlatformValidator(GooglePlayTangle.Data(), (byte[])null, Application.identifier));

        protected override bool TryConfigurePlatformSpecific(ConfigurationBuilder builder)
        {
            builder.Configure<IGooglePlayConfiguration>()?.SetPublicKey(googlePlayPublicKey);
            return true;
        }
    }
}
