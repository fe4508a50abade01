using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.Actors.Helpers;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Setup
{
	/// <summary>
	/// A character set-up entry ready for use at run time.
	/// </summary>
	public class RuntimeCharacterSetupData
	{
		public readonly CharacterSetupData csd;

		public int normalWalkAreaMask => csd.normalWalkAreaMask;
		public int transferAreaMask => csd.transferAreaMask;

		public RuntimeCharacterSetupData(CharacterSetupData csd)
		{
			this.csd = csd;
		}

		/// <summary>
		/// A portrait of a character with this set-up and look, placed under parent.
		/// </summary>
		public CharacterPortrait CreatePortrait(Transform parent, PersonAppearance appearance, string materialPolicyName)
		{
			var portraitObject = new GameObject("Portrait");
			portraitObject.transform.SetParent(parent, false);
			var portrait = portraitObject.AddComponent<CharacterPortrait>();
			portrait.bodyController = portraitObject.AddComponent<CharacterBodyController>();
			portrait.materialPolicyName = materialPolicyName;
			portrait.bodyController.Customize(this, appearance);
			return portrait;
		}
	}

	public static class CharacterSetupDataExctractor
	{
		public static RuntimeCharacterSetupData[] ToRuntimeFrom(CharacterSetupData[] setupData)
		{
			var result = new RuntimeCharacterSetupData[setupData?.Length ?? 0];
			for (int i = 0; i < result.Length; i++)
				result[i] = new RuntimeCharacterSetupData(setupData[i]);
			return result;
		}
	}
}
