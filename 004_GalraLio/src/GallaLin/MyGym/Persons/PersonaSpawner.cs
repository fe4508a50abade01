/*
 * Picks, for a persona type, the registered type spawner with the highest Priority that accepts
 * it, and passes it the spawn options after a random client appearance is filled in where none was
 * given. Appearances come from random enum values plus a costume table read from PersonsConfig,
 * and club costumes come from the sport costume table in DataTables. Names are made by the same
 * chosen spawner, and portraits by the view's runtime setup data. The spawner list starts empty,
 * so RegisterSpawner must run before any spawn or name call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Views.Utils;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;
using GallaLin.MyGym.Persons.Config;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GallaLin.MyGym.Persons
{
	/// <summary>
	/// Spawns personas through the registered type spawners (the one with the highest priority
	/// that accepts the type), and makes their names, looks and portraits.
	/// </summary>
	public class PersonaSpawner : IPersonaSpawner
	{
		/// <summary>
		/// Filled by injection; while it is null, RandomizeCostume sees an empty costume table and
		/// every part gets index 0.
		/// </summary>
		[Inject]
		public PersonsConfig PersonsConfig { get; set; }

		/// <summary>
		/// OrderByDescending is a stable sort, so among spawners of equal priority the one
		/// registered first is chosen.
		/// </summary>
		private readonly List<IPersonaTypeSpawner> spawners = new List<IPersonaTypeSpawner>();

		public void RegisterSpawner(IPersonaTypeSpawner spawner)
		{
			// Registering the same spawner twice keeps one entry.
			if (!spawners.Contains(spawner))
				spawners.Add(spawner);
		}

		public PersonaType SpawnPersonaOfType(string type, SpawnOptions options)
		{
			// Example: two spawners accept the type, with priorities 1 and 3; the one with 3 is
			// used.
			var spawner = spawners.Where(s => s.CanSpawn(type)).OrderByDescending(s => (int)s.Priority).FirstOrDefault();
			if (spawner == null)
			{
				// This overload logs and returns null without touching the options, while the
				// generic path throws from SpawnerFor.
				Debug.LogErrorFormat("No spawner for persona type {0}.", type);
				return null;
			}
			PrepareOptions(options);
			return spawner.Spawn(type, options);
		}

		public T SpawnPersonaOfType<T>(SpawnOptions options) where T : PersonaType, new()
		{
			// The options are filled before the spawner lookup, so they hold an appearance even
			// when the lookup throws; a null options object fails here.
			PrepareOptions(options);
			return SpawnerFor<T>().Spawn<T>(options);
		}

		public PersonAppearance GenerateRandomAppearance(PersonAppearance.ViewType viewType)
		{
			var appearance = new PersonAppearance
			{
				viewType = viewType,
				visibleMood = PersonAppearance.VisibleMood.Neutral,
				gender = RandomOf<PersonAppearance.Gender>(),
				race = RandomOf<PersonAppearance.Race>(),
				bodyType = PersonAppearance.BodyType.Male
			};
			RandomizeCostume(appearance);
			return appearance;
		}

		/// <summary>
		/// Dresses the appearance from the costume table: a matching hat (kept from before when
		/// generateHead is false), top and bottom for its view type, gender and race.
		/// </summary>
		public void RandomizeCostume(PersonAppearance appearance, bool generateHead = true, bool strictViewType = false)
		{
			// && binds tighter than ||, so a costume matches on view type when it is an any-view
			// costume and strictViewType is off, or when its viewType is equal; gender must always
			// match, and race must match unless anyRace is set.
			var costumes = (PersonsConfig?.CostumesConfig ?? new PersonsConfig.CostumeConfig[0])
				.Where(c => (!strictViewType && c.anyViewType || c.viewType == appearance.viewType) &&
				            c.gender == appearance.gender && (c.anyRace || c.race == appearance.race))
				.ToArray();
			// The slots are indexed by PartType cast to int, so Hat, Top and Bottom must map to 0
			// to 2.
			var parts = new PersonAppearance.BodyPart[3];
			var hat = new PersonAppearance.BodyPart();
			// The hat sets only meshIdx, while the top and bottom set only clothesIdx; when no
			// costume matches a part, that index is 0.
			if (generateHead)
				hat.meshIdx = RandomOf(costumes, PersonAppearance.BodyPart.PartType.Hat)?.meshId ?? 0;
			else
				hat.meshIdx = appearance.bodyParts?[(int)PersonAppearance.BodyPart.PartType.Hat]?.meshIdx ?? 0;
			parts[(int)PersonAppearance.BodyPart.PartType.Hat] = hat;
			parts[(int)PersonAppearance.BodyPart.PartType.Top] = new PersonAppearance.BodyPart
			{
				clothesIdx = RandomOf(costumes, PersonAppearance.BodyPart.PartType.Top)?.textureId ?? 0
			};
			parts[(int)PersonAppearance.BodyPart.PartType.Bottom] = new PersonAppearance.BodyPart
			{
				clothesIdx = RandomOf(costumes, PersonAppearance.BodyPart.PartType.Bottom)?.textureId ?? 0
			};
			// The whole array is replaced, so any other values held by the old parts are dropped.
			appearance.bodyParts = parts;
		}

		/// <summary>
		/// Replaces the appearance with a copy wearing the sport club's top and bottom for the
		/// sportsman type (parts without a club costume stay as they were).
		/// </summary>
		public void UpdateToClubCostume(ref PersonAppearance appearance, SportsmanType sportsmanType)
		{
			var source = appearance;
			// Because a new object is built and handed back through ref, other holders of the old
			// appearance keep the old parts; null parts become empty parts.
			var copy = new PersonAppearance
			{
				viewType = source.viewType,
				gender = source.gender,
				race = source.race,
				bodyType = source.bodyType,
				visibleMood = source.visibleMood,
				bodyParts = (source.bodyParts ?? new PersonAppearance.BodyPart[3])
					.Select(p => p == null ? new PersonAppearance.BodyPart() : new PersonAppearance.BodyPart { meshIdx = p.meshIdx, clothesIdx = p.clothesIdx })
					.ToArray()
			};
			// With no DataTables instance or no table, the copy keeps the current clothes.
			var sportCostumes = DataTables.instance?.sportCostumes;
			if (sportCostumes != null)
			{
				foreach (var part in new[] { PersonAppearance.BodyPart.PartType.Top, PersonAppearance.BodyPart.PartType.Bottom })
				{
					// The first entry matching the sportsman type, the gender and the part wins.
					var costume = sportCostumes.FirstOrDefault(c => c.sportsmanType == sportsmanType && c.gender == copy.gender && c.bodyPart == part);
					if (costume != null)
						copy.bodyParts[(int)part].clothesIdx = costume.costumeId;
				}
			}
			appearance = copy;
		}

		public string GenerateNameFor<T>(PersonAppearance.Gender gender) where T : PersonaType, new() =>
			SpawnerFor<T>().GenerateName(gender);

		public string[] GenerateUniqueNamesFor<T>(PersonAppearance.Gender gender, int count, string[] exclude) where T : PersonaType, new() =>
			SpawnerFor<T>().GenerateUniqueNames(gender, count, exclude);

		/// <summary>
		/// Gives null when the view has no runtime setup data.
		/// </summary>
		public CharacterPortrait CreatePortrait(IPersonView view, Transform parent) =>
			view.RuntimeCharacterSetupData?.CreatePortrait(parent, view.Appearance, view.ActorSettings?.portraitMaterialPolicyName);

		private IPersonaTypeSpawner SpawnerFor<T>() where T : PersonaType =>
			spawners.Where(s => s.CanSpawn<T>()).OrderByDescending(s => (int)s.Priority).FirstOrDefault()
			?? throw new InvalidOperationException($"No spawner for persona type {typeof(T).Name}.");

		private void PrepareOptions(SpawnOptions options)
		{
			if (options.Appearance == null)
				options.Appearance = GenerateRandomAppearance(PersonAppearance.ViewType.ClientNPC);
		}

		private static TEnum RandomOf<TEnum>() where TEnum : struct, Enum
		{
			var values = (TEnum[])Enum.GetValues(typeof(TEnum));
			// Random.Range with int bounds excludes the maximum, so for an enum with 3 values the
			// index is 0, 1 or 2, each equally likely.
			return values[Random.Range(0, values.Length)];
		}

		private static PersonsConfig.CostumeConfig RandomOf(PersonsConfig.CostumeConfig[] costumes, PersonAppearance.BodyPart.PartType part)
		{
			var matching = costumes.Where(c => c.partType == part).ToArray();
			// Returns null when no costume has this part, and the callers then use 0.
			return matching.Length == 0 ? null : matching[Random.Range(0, matching.Length)];
		}
	}
}
