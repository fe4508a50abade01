/*
 * Spawner for exactly one persona type T: it reuses the scene's GenericPersonaSpawner to build the
 * view, then lets the subclass add its own components through AddSpecificComponents.
 */
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Views;
using UnityEngine;

namespace GallaLin.MyGym.Persons
{
	public abstract class SpecificPersonaTypeSpawner<T> : PersonaTypeSpawner where T : PersonaType, new()
	{
		private GenericPersonaSpawner spawner;
		protected abstract void AddSpecificComponents(PersonView view, T type);
		
		public override bool CanSpawn<TPersona>()
		{
			// The match is exact, so subclasses of T are not accepted.
			return typeof(TPersona) == typeof(T);
		}

		public override Priority Priority => Priority.HIGH;

		protected override void Start()
		{
			base.Start();
			
			spawner = FindObjectOfType<GenericPersonaSpawner>();
		}

		public override PersonView CreatePersonViewFor<TPersonType>(SpawnOptions options, TPersonType type)
		{
			var view = spawner.CreatePersonViewFor(options, type);
			AddSpecificComponents(view, type as T);

			return view;
		}
	}
}
