/*
 * Base class for scene spawners of one persona kind; on Start each spawner registers itself with
 * the injected IPersonaSpawner. Spawn<T> settles a name, creates the type and its Persona, and
 * asks the subclass for the view. It then links the two, starts the persona's tasks and intent,
 * and registers the view with the persona manager. Subclasses supply names, views and priority,
 * and RandomizeCostume lets them fill the hat, top and bottom from the costume table in
 * PersonsConfig.
 */
using System;
using System.Linq;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Views;
using GallaLin.MyGym.Persons.Config;
using UnityEngine;

namespace GallaLin.MyGym.Persons
{
	public abstract class PersonaTypeSpawner : View, IPersonaTypeSpawner
	{
		[Inject]
		public IPersonaSpawner PersonaSpawner { get; set; }
		[Inject]
		public IInjectionBinder Binder {get; set;}
		[Inject]
		public IPersonaManager PersonaManager { get; set; }
		[Inject]
		public PersonsConfig PersonsConfig { get; set; }

		/// <summary>
		/// Should we guarantee that name generated should be unique among all personas
		/// of same type
		/// </summary>
		protected virtual bool CheckForUniqueNames => false;

		public abstract bool CanSpawn<T>() where T : PersonaType;
		public abstract PersonView CreatePersonViewFor<T>(SpawnOptions options, T type) where T : PersonaType;
		public abstract Priority Priority { get; }
		public abstract string GenerateName(PersonAppearance.Gender gender);
		/// <summary>
		/// A name found in exclude is always retried and does not count toward the limit. A name
		/// already in this batch is retried until 50 tries for that slot are spent, and then the
		/// duplicate is kept. The limit restarts for each name.
		/// </summary>
		public string[] GenerateUniqueNames(PersonAppearance.Gender gender, int count, string[] exclude)
		{
			exclude = exclude ?? new string[0];
			var names = new string[count];
			for (int i = 0; i < names.Length; ++i)
			{
				int limit = 50;
				string generatedName;
				do
				{
					generatedName = GenerateName(gender);
				} while (exclude.Contains(generatedName) || (names.Contains(generatedName) && --limit > 0));

				names[i] = generatedName;
			}

			return names;
		}

		public abstract string TypeString { get; }
		public abstract PersonaType Spawn(string typeString, SpawnOptions spawnOptions);
		public abstract bool CanSpawn(string typeString);
		public T Spawn<T>(SpawnOptions options) where T : PersonaType, new()
		{
			if (!CanSpawn<T>())
			{
				throw new Exception($"Can not spawn person of type {typeof(T)}");
			}
			
			var name = PrepareName<T>(options);

			// The Persona constructor injects the type and calls its Init. The view is given the
			// persona before Prepare starts the task queue and intent, and registration with the
			// manager comes last. The caller gets the type, whose Person links back.
			T type = new T();
			Persona person = new Persona(name, type, Binder) { Appearance = options.Appearance };
			PersonView view = CreatePersonViewFor(options, type);
			view.Init(person);
			person.Prepare(view);
			PersonaManager.RegisterPerson(view);

			return type;
		}

		private string PrepareName<T>(SpawnOptions options) where T : PersonaType, new()
		{
			string personName = options.Name;
			if (personName == null)
			{
				int limit = 30;
				// With CheckForUniqueNames false, only one name is generated. Otherwise the lambda
				// reads the current limit, so after 30 tries the check turns false and the last
				// name is used even if it is taken.
				do
				{
					personName = GenerateName(options.Appearance.gender);
					limit--;
				}
				while (CheckForUniqueNames && PersonaManager.GetAll<T>().Any(guy => guy.Person.Name == personName && limit > 0));
			}

			return personName;
		}

		protected override void Start()
		{
			base.Start();
			PersonaSpawner.RegisterSpawner(this);
		}
		
		protected void RandomizeCostume(PersonAppearance appearance, PersonAppearance.ViewType viewType,
			bool generateHead = true, bool strictViewType = false)
		{
			PersonAppearance.BodyPart hat = new PersonAppearance.BodyPart();
			PersonAppearance.BodyPart top = new PersonAppearance.BodyPart();
			PersonAppearance.BodyPart bottom = new PersonAppearance.BodyPart();

			PersonAppearance.Gender gender = appearance.gender;
			PersonAppearance.Race race = appearance.race;
			
			// Because && binds tighter than ||, a row passes the view check when its view type
			// equals viewType, or when it is marked anyViewType and strictViewType is false.
			// Gender must match exactly; race matches when anyRace is set or the race is equal.
			var costumeTable = PersonsConfig.CostumesConfig
				.Where(costume => (strictViewType == false && costume.anyViewType || costume.viewType == viewType) &&
				                  (costume.gender == gender) && (costume.anyRace || costume.race == race))
				.ToArray();

			if (costumeTable.Length > 0)
			{
				if (generateHead)
				{
					var generatedHat = costumeTable.Where(costume => costume.partType == PersonAppearance.BodyPart.PartType.Hat).ToArray();
					if (generatedHat.Length > 0)
					{
						// Random.Range with ints excludes the upper bound, so the index stays in
						// range. Hats take the mesh id, while tops and bottoms take the texture
						// id.
						hat.meshIdx = generatedHat.ElementAt(UnityEngine.Random.Range(0, generatedHat.Length)).meshId;
					}
				}
				else if (appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Hat] != null)
				{
					// Without head generation, only the previous hat's mesh index is carried into
					// the new part.
					hat.meshIdx = appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Hat].meshIdx;
				}
				
				var generatedTop = costumeTable.Where(costume => costume.partType == PersonAppearance.BodyPart.PartType.Top).ToArray();
				if (generatedTop.Length > 0)
				{
					top.clothesIdx = generatedTop.ElementAt(UnityEngine.Random.Range(0, generatedTop.Length)).textureId;
				}
				
				var generatedBottom = costumeTable.Where(costume => costume.partType == PersonAppearance.BodyPart.PartType.Bottom).ToArray();
				if (generatedBottom.Length > 0)
				{
					bottom.clothesIdx = generatedBottom.ElementAt(UnityEngine.Random.Range(0, generatedBottom.Length)).textureId;
				}
			}

			// All three parts are replaced even when no rows matched, so an empty table leaves
			// default parts, including a default hat.
			appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Hat] = hat;
			appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Top] = top;
			appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Bottom] = bottom;
		}
	}
}
