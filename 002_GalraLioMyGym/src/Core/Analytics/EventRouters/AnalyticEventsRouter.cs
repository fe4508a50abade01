/*
 * Base for routers that forward game signals to analytics. After injection, Init calls the
 * subclass's Subscribe, and when the game-mode context is removed it stops listening and calls
 * Unsubscribe.
 */
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Core.Analytics.EventRouters {
	public abstract class AnalyticEventsRouter {

		[Inject]
		public IAnalytics Analytics { get; set; }
		
		[Inject]
		public GameModeContextRemoved GameModeContextRemoved { get; set; }
		
		[PostConstruct]
		public void Init() {
			Subscribe();
			GameModeContextRemoved.AddListener(Dispose);
		}
		
		protected abstract void Subscribe();
		
		protected abstract void Unsubscribe();
		
		private void Dispose() {
			GameModeContextRemoved?.RemoveListener(Dispose);
			Unsubscribe();
		}

	}

}
