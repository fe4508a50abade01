using System;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.Actors.Setup;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Helpers
{
	/// <summary>
	/// A character's body: the look it is dressed in and the animation it plays, named by a
	/// category (such as "Walking" or "Equipment") and an index in it.
	/// </summary>
	public class CharacterBodyController : MonoBehaviour
	{

		public PersonAppearance Appearance { get; private set; }
		public RuntimeCharacterSetupData SetupData { get; private set; }
		public string CategoryName { get; private set; } = CharacterCategory.IdlePassive;
		public int AnimationIdx { get; private set; }
		public float Speed { get; private set; } = 1f;

		public void Customize(RuntimeCharacterSetupData setupData, PersonAppearance appearance)
		{
			SetupData = setupData;
			Appearance = appearance;
		}

		public void SetAnimation(string categoryName, int animationIdx, float speed = 1f)
		{
			CategoryName = categoryName;
			AnimationIdx = animationIdx;
			Speed = speed;
		}

		public bool IsAnimation(string categoryName) => CategoryName == categoryName;

		public bool IsAnimation(string categoryName, int animationIdx) => CategoryName == categoryName && AnimationIdx == animationIdx;

		public bool IsAnimation(int categoryIdx, int animationIdx) => GetAnimation() == categoryIdx && AnimationIdx == animationIdx;

		/// <summary>
		/// Index of the current category (its AnimationState value; -1 for an unknown category).
		/// </summary>
		public int GetAnimation() => Enum.TryParse(CategoryName, out AnimationState category) ? (int)category : -1;

		public int GetAnimation(out int animationIdx)
		{
			animationIdx = AnimationIdx;
			return GetAnimation();
		}

		public bool IsOneOfAnimationCategories(params string[] categories) => Array.IndexOf(categories, CategoryName) >= 0;
	}
}
