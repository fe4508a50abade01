/*
 * Supplies localization texts by loading the LocalizationLanguages and Localization text assets
 * from Resources on every property read. When an asset cannot be found, the getter logs an error
 * and returns null.
 */
using UnityEngine;

namespace GalraLio.MyGym.Data.Localization
{
	public class DataTablesLocalizationDataProvider : ILocalizationDataProvider
	{
		public const string Name = "DataTables";

		public string LanguagesData
		{
			get
			{
				var textAsset = Resources.Load<TextAsset>("BalanceTables/LocalizationLanguages");
				if (textAsset != null)
				{
					return textAsset.text;
				}
				Debug.LogError("Cannot load resource: 'BalanceTables/LocalizationLanguages'.");
				return null;
			}
		}

		public string LocalizationData
		{
			get
			{
				var textAsset = Resources.Load<TextAsset>("BalanceTables/Localization");
				if (textAsset != null)
				{
					return textAsset.text;
				}
				Debug.LogError("Cannot load resource: 'BalanceTables/Localization'.");
				return null;
			}
		}
	}
}
