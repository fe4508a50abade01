using System;

namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// How a person looks: view type, gender, race, body and one entry per body part (head/hat,
	/// torso/top, legs/bottom by index). A class, so copies of PersonData share it.
	/// </summary>
	[Serializable]
	public class PersonAppearance
	{
		public enum Gender { Male, Female }

		public enum Race { Caucasian, African, Asian }

		public enum BodyType { Male, Female, BLACK_OFF }

		public enum VisibleMood { Neutral, Mumbling, Happy, Sad }

		public enum ViewType
		{
			ClientNPC,
			TrainerH,
			JuicerNPC,
			GardenerNPC,
			SportsmanRegular,
			NOT_INTERACTABLE
		}

		[Serializable]
		public class BodyPart
		{
			public enum PartType
			{
				Head = 0,
				Torso = 1,
				Legs = 2,
				Hat = Head,
				Top = Torso,
				Bottom = Legs
			}

			public int meshIdx;
			public int clothesIdx;
		}

		public ViewType viewType;
		public Gender gender;
		public Race race;
		public BodyType bodyType;
		public VisibleMood visibleMood;
		public BodyPart[] bodyParts = new BodyPart[3];
	}
}
