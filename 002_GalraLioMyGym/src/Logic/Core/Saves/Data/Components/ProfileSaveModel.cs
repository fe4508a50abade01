/*
 * Defines the PlayerProfile save component. Its data holds the experience, level and
 * experienceFract fields that the version-27 converter reads and writes.
 */
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Core.Advertisements;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("PlayerProfile")]
    public class ProfileSaveModel : IComponentSave
    {
        public PlayerProfileData data;

        public AdvertisementsData adverticementsData;
    }
}
