/*
 * Supplies localization texts from two TextAssets assigned in the Unity inspector on this
 * component. Each getter returns its asset's text, or logs an error and returns null when the
 * field is unassigned.
 */
using UnityEngine;

namespace GalraLio.MyGym.Data.Localization
{
	public class InitialLocalizationDataProvider : MonoBehaviour, ILocalizationDataProvider
	{
		public const string Name = "Initial";

		[SerializeField]
		protected TextAsset languagesData;

		[SerializeField]
		protected TextAsset localizationData;

		public string LanguagesData
		{
			get
			{
				if (languagesData != null)
				{
					return languagesData.text;
				}
				Debug.LogError("Languages Data field is null!");
				return null;
			}
		}

		public string LocalizationData
		{
			get
			{
				if (localizationData != null)
				{
					return localizationData.text;
				}
				Debug.LogError("Localization Data field is null!");
				return null;
			}
		}
	}
}
