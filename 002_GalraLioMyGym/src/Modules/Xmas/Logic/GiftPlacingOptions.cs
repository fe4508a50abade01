/*
 * Carries a gift's view id, position and rotation; the GiftBox constructor copies those three and
 * leaves IsDailyGift false.
 */
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
	public class GiftPlacingOptions
	{
		public bool IsDailyGift;
		public int ViewId;
		public Vector3 Position;
		public Vector3 Rotation;

		public GiftPlacingOptions(GiftBox giftBox)
		{
			ViewId = giftBox.ViewId;
			Position = giftBox.Position;
			Rotation = giftBox.Rotation;
		}

	    public GiftPlacingOptions()
	    {
	    }
	}
}
