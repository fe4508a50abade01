/*
 * Base for shops: subclasses give an id and a sell coefficient and fill Items from a save model.
 * Prepare must run before the items are used, because it fills the list and injects each item.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
	public abstract class Shop
	{
		public const string Default = "Default";
		public const string OneTimeOffer = "OneTimeOffer";

		public abstract string Id { get; }
		
		public abstract float SellCoefficient { get; }
		
		[Inject] public IInjectionBinder Binder { get; set; }
		
		protected List<ShopItem> Items = new List<ShopItem>();
		
		public List<T> GetItems<T>() where T : ShopItem
		{
			// Builds a new list on each call, filtered by runtime type, so subclasses of T are
			// included too.
			return Items.OfType<T>().ToList();
		}
		
		public void Prepare(ShopSaveModel saveModel)
		{
			FillItems(saveModel);
			foreach (var item in Items)
			{
				Binder.injector.Inject(item);
			}
		}
		
		protected abstract void FillItems(ShopSaveModel saveModel);
	}
}
