using System;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	/// <summary>
	/// A handler for one Destination subtype.
	/// </summary>
	/// <remarks>
	/// The getter interfaces extend this, so a getter that handles no particular type (such as
	/// the WorldPositionGetter front) gets the defaults: no type, itself.
	/// </remarks>
	public interface ICanHandle<out T> {
		Type CanHandleType => null;
		T Self => (T)this;
	}

	/// <summary>
	/// Picks the handler for a destination by its type: the handler of the exact type, else of
	/// its nearest base type.
	/// </summary>
	public abstract class BaseHandlerFactoryOf<T> {
		protected abstract ICanHandle<T>[] Handlers { get; }

		[Inject]
		public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

		/// <summary>
		/// The handlers are made by the factory itself; their injected members come from the
		/// factory's context.
		/// </summary>
		[PostConstruct]
		public void InjectHandlers() {
			foreach (var handler in Handlers)
				Binder.injector.Inject(handler, false);
		}

		public T GetterFor(Destination destination) {
			if (TryGetterFor(destination, out var getter))
				return getter;
			throw new ArgumentException($"No {typeof(T).Name} for destination {destination}.");
		}

		public bool TryGetterFor(Destination destination, out T getter) {
			for (var type = destination.GetType(); type != null && type != typeof(object); type = type.BaseType)
				foreach (var handler in Handlers)
					if (handler.CanHandleType == type) {
						getter = handler.Self;
						return true;
					}
			getter = default;
			return false;
		}
	}
}
