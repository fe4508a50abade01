/*
 * Base for scenario-driven tutorials. Subclasses supply IsNeeded and an optional Init check. The
 * HUD, save and blocking flags, the priority and the game mode come from serialized editor fields,
 * and the three flags default to true.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public abstract class TutorialSequence : Scenario
    {
		protected TutorialSequence() {}

		public abstract bool IsNeeded { get; }

		public bool BlockHud => blockHud;

		[SerializeField]
		[UsedImplicitly, EditorAssigned]
		protected bool blockHud = true;

		public bool NeedBlockGameSave => blockSave;

		[UsedImplicitly, EditorAssigned]
		[SerializeField]
		protected bool blockSave = true;

		public bool IsBlocking => isBlocking;

		[SerializeField]
		[UsedImplicitly, EditorAssigned]
		protected bool isBlocking = true;

		public virtual bool Init() => true;

		public virtual Priority Priority => priority;

		[UsedImplicitly, EditorAssigned]
		[SerializeField]
		protected Priority priority = Priority.Simple;

		[SerializeField, UsedImplicitly, EditorAssigned]
		protected TutorMode Mode;

		public bool IsAvailableOn(GameMode mode)
		{
			// Matching is by enum member name, so a GameMode matches only through a member named
			// MainGame or DemoLevel. For example, Mode DemoLevel matches a mode whose ToString is
			// DemoLevel, and All (value 3) matches every mode.
			return Mode == TutorMode.All || mode.ToString().Equals(Mode.ToString());
		}

		protected enum TutorMode
		{
			MainGame = 1,
			DemoLevel = 2,
			All = MainGame | DemoLevel,
		}
	}
}
