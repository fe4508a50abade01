using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Persons
{
	/// <summary>
	/// The save-data creators of the persona types (each module registers its own).
	/// </summary>
	public class PersonaSaveDataFactory
	{
		private readonly Dictionary<Type, IPersonaSaveDataSerializer> creators = new Dictionary<Type, IPersonaSaveDataSerializer>();

		public void RegisterCreator(IPersonaSaveDataSerializer creator)
		{
			creators[creator.SupportedType] = creator;
		}

		/// <summary>
		/// The type's save data, or null for a type without a registered creator.
		/// </summary>
		public IApplicableToPersonType CreateFrom(PersonaType personaType)
		{
			for (var type = personaType.GetType(); type != null; type = type.BaseType)
				if (creators.TryGetValue(type, out var creator))
					return creator.CreateFrom(personaType);
			return null;
		}
	}

	/// <summary>
	/// Spawns the saved personas again and puts their saved data back on them.
	/// </summary>
	public class LoadPersonasFromSaveCommand : Command
	{
		[Inject]
		public PersonasSaveModel Save { get; set; }

		[Inject]
		public IPersonaSpawner PersonaSpawner { get; set; }

		[Inject]
		public IInjectionBinder Binder { get; set; }

		public override void Execute()
		{
			foreach (var entry in Save.Personas)
			{
				var type = PersonaSpawner.SpawnPersonaOfType(entry.Type, new ZoneSpawnOptions
				{
					Name = entry.Name,
					Appearance = entry.Appearance,
					SpawnZoneName = entry.SpawnZoneName
				});
				if (type == null || entry.Data == null)
					continue;
				Binder.injector.Inject(entry.Data);
				entry.Data.ApplyTo(type);
			}
		}
	}

	/// <summary>
	/// Save component of the personas.
	/// </summary>
	[SaveComponent("Personas")]
	public class PersonasSaveModel : IComponentSave
	{
		[JsonProperty("personas")]
		public List<PersonaSaveEntry> Personas { get; set; } = new List<PersonaSaveEntry>();
	}

	public class PersonaSaveEntry
	{
		[JsonProperty("type")]
		public string Type { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("appearance")]
		public PersonAppearance Appearance { get; set; }

		[JsonProperty("spawnZone")]
		public string SpawnZoneName { get; set; } = "visitor_lobby";

		[JsonProperty("data", TypeNameHandling = TypeNameHandling.Auto)]
		public IApplicableToPersonType Data { get; set; }
	}

	/// <summary>
	/// Sent with the loaded personas save; runs LoadPersonasFromSaveCommand.
	/// </summary>
	public class PersonasSaveLoaded : Signal<PersonasSaveModel> { }
}
