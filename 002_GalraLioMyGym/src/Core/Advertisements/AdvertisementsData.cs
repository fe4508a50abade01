/*
 * Serializable rewarded-video state: seconds left in the current limit period and videos watched
 * in it, serialized by field rather than by property.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Advertisements
{
	[JsonObject(MemberSerialization = MemberSerialization.Fields)]
    public class AdvertisementsData {

		public float curPeriodTimeLeft;

		public int videoWatchedCount;
		
        public AdvertisementsData() {
	        curPeriodTimeLeft = 0.0f;
	        videoWatchedCount = 0;
        }

        public void SpendTime(float seconds) {
	        curPeriodTimeLeft -= seconds;
	    }
    };
}
