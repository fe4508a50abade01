/*
 * Fallback spawner that builds the scene object for a persona of any type. At Start it converts
 * the editor-assigned character setup set into runtime setup data. CreatePersonViewFor then picks
 * the first setup whose key matches the appearance and instantiates its prefab under this object.
 * It attaches a PersonView and a CharacterBodyController, customizes the body, clones the animator
 * controller, and places and turns the result. Spawning by type string is not supported.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.View.Actors.DestinationConverters;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.Actors.Settings;
using UnityEngine;

namespace GallaLin.MyGym.Persons
{
	public class GenericPersonaSpawner : PersonaTypeSpawner
	{
		[SerializeField, EditorAssigned] private CharactersSetupDataSet charactersSetupDataSet;
		[SerializeField, EditorAssigned] private CharacterActorSettings actorSettings;

		private RuntimeCharacterSetupData[] runtimeCharacterSetupData;
		[Inject]
		public IWorldPositionGetter WorldPositionGetter { get; set; }
		
		/// <summary>
		/// Accepts every persona type; its DEFAULT priority ranks it below the HIGH priority of
		/// type-specific spawners.
		/// </summary>
		public override bool CanSpawn<T>()
		{
			return true;
		}

		public override Priority Priority => Priority.DEFAULT;
		public override string GenerateName(PersonAppearance.Gender appearanceGender)
		{
			return "Unnamed person";
		}

		public override string TypeString { get; }

		public override PersonaType Spawn(string typeString, SpawnOptions spawnOptions)
		{
			throw new NotSupportedException();
		}

		public override bool CanSpawn(string typeString)
		{
			return true;
		}

		public override PersonView CreatePersonViewFor<T>(SpawnOptions options, T type) 
		{
			var personAppearance = options.Appearance;
			var runtimeCharacterSetup = FindRuntimeCharacterSetupData(personAppearance);
			var guy = Instantiate(runtimeCharacterSetup.csd.characterPrefab, transform);
			var personView = guy.AddComponent<PersonView>();
			personView.ActorSettings = actorSettings;
			personView.RuntimeCharacterSetupData = runtimeCharacterSetup;

			var bodyController = guy.AddComponent<CharacterBodyController>();
			personView.BodyController = bodyController;
			
			bodyController.Customize(runtimeCharacterSetup, personAppearance);

			
			var animator = personView.gameObject.GetComponent<Animator>();
			if (animator != null)
			{
				// Setting up a copy of animator, otherwise will interfere with other GOs
				if (animator.runtimeAnimatorController != null)
				{
					animator.runtimeAnimatorController = Instantiate(animator.runtimeAnimatorController);
				}
			}

			// The position comes from the options and is converted to world space by the injected
			// getter, with the new view as context.
			guy.transform.position = WorldPositionGetter.GetWorldPositionOf(options.GetPosition(), personView);
			// Keeps the X and Z angles and forces the yaw to 180 degrees, so every spawned
			// character faces the same way.
			var euler = guy.transform.localEulerAngles;
			// Hack to normalize rotation
			guy.transform.localRotation = Quaternion.Euler(euler.x, 180, euler.z);
			
			return personView;
		}

		private RuntimeCharacterSetupData FindRuntimeCharacterSetupData(PersonAppearance appearance, string typeName = "")
		{
			// Index i is also read from the runtime array, so the two arrays are treated as
			// parallel; the first matching key wins, and null means no key matched.
			for (int i = 0; i < charactersSetupDataSet.charactersSetupData.Length; i++)
			{
				if (charactersSetupDataSet.charactersSetupData[i].characterTypeKey.MatchPerson(appearance, typeName))
					return runtimeCharacterSetupData[i];
			}

			return null;
		}

		protected override void Start()
		{
			base.Start();
			runtimeCharacterSetupData = CharacterSetupDataExctractor.ToRuntimeFrom(charactersSetupDataSet.charactersSetupData);
		}
	}
}
