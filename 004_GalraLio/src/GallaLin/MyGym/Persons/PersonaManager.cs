/*
 * Tracks registered persona views, dropping and destroying a view when its persona requests a kill
 * and then scheduling a save. Serialize writes each persona's type string, name, appearance and
 * type-specific data. Loading only keeps the model in Deserialize. OnPostLoad then dispatches
 * PersonasSaveLoaded when the model holds any personas, and the pre-load, default-data and
 * post-load paths all clear it.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Views;
using UnityEngine;

namespace GallaLin.MyGym.Persons
{
	/// <summary>
	/// Keeps the spawned personas (by their views), removes the ones that ask to be killed and
	/// saves them: type, name, look and the type's own data.
	/// </summary>
	public class PersonaManager : LogicComponent, IPersonaManager, IPersistent<PersonasSaveModel>
	{
		[Inject]
		public PersonaSaveDataFactory SaveDataFactory { get; set; }

		[Inject]
		public PersonasSaveLoaded PersonasSaveLoaded { get; set; }

		private readonly List<PersonView> views = new List<PersonView>();
		private PersonasSaveModel loaded;

		public Priority LoadPriority => Priority.Simple;

		public void RegisterPerson(PersonView view)
		{
			// Null and duplicate views are ignored, so each persona's kill event is subscribed to
			// only once.
			if (view == null || views.Contains(view))
				return;
			views.Add(view);
			view.Person.KillRequested += OnKillRequested;
		}

		/// <summary>
		/// This returns the first view whose current type equals the given one, or null when none
		/// matches.
		/// </summary>
		public PersonView GetView(PersonaType type) => views.FirstOrDefault(view => view.Person.CurrentType == type);

		/// <summary>
		/// OfType filters by runtime type, so subclasses of T are included.
		/// </summary>
		public List<T> GetAll<T>() where T : PersonaType => views.Select(view => view.Person.CurrentType).OfType<T>().ToList();

		private void OnKillRequested(Persona persona)
		{
			// The handler unsubscribes before the lookup, so a persona without a view stays
			// unsubscribed too.
			persona.KillRequested -= OnKillRequested;
			var view = views.FirstOrDefault(v => v.Person == persona);
			if (view == null)
				return;
			views.Remove(view);
			Object.Destroy(view.gameObject);
			// The save runs after removal, so the killed persona is left out of the next
			// Serialize.
			ScheduleSave();
		}

		#region IPersistent

		public PersonasSaveModel Serialize()
		{
			return new PersonasSaveModel
			{
				Personas = views.Select(view => new PersonaSaveEntry
				{
					Type = view.Person.CurrentType.TypeString,
					Name = view.Person.Name,
					Appearance = view.Person.Appearance,
					Data = SaveDataFactory?.CreateFrom(view.Person.CurrentType)
				}).ToList()
			};
		}

		public bool Deserialize(PersonasSaveModel obj)
		{
			// The model is only stored here, and the personas are dispatched later in OnPostLoad.
			loaded = obj;
			return true;
		}

		public void OnPreLoad()
		{
			loaded = null;
		}

		public void OnLoaded(bool success)
		{
		}

		/// <summary>
		/// The saved personas are spawned again once everything is loaded.
		/// </summary>
		public void OnPostLoad(System.TimeSpan timePassedSinceSave, System.DateTime loadTimeUTC)
		{
			// Nothing is dispatched for a missing or empty list. Clearing afterwards keeps the
			// same model from being dispatched twice.
			if (loaded?.Personas != null && loaded.Personas.Count > 0)
				PersonasSaveLoaded?.Dispatch(loaded);
			loaded = null;
		}

		public void OnLoadSkipped()
		{
		}

		public void InitDefaultData()
		{
			loaded = null;
		}

		#endregion
	}
}
