/*
 * Defines a fruit tree from a CSV row: each field is filled from the column named in its CSVName
 * attribute. Cost combines the base currency price with an optional resource price.
 */
using System;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Data.JuiceBar
{
	public class FruitTreeDefinition
	{
		[CSVName("Name")]
		public string name;

		[CSVName("Unlock Level")]
		public int unlockLevel;

		[CSVName("Type")]
		public StorableType type;

		[CSVName("Cost Type")]
		public Cost.CostType costType;

		[CSVName("Cost")]
		public int costAmount;

		[CSVName("Resource Type")]
		public StorableType resourceType;
		
		[CSVName("Resource Cost")]
		public int resourceCost;

		[CSVName("Max Fruits")]
		public int maxFruits;

		[CSVName("Regen Time")]
		public TimeSpan regenTime;

		public Cost Cost
		{
			get
			{
				var cost = new Cost(costType, costAmount);
				// The resource part is added only when its type is active and the amount is
				// positive, so a resourceCost of 0 gives a currency-only Cost.
				if (resourceType.IsActive && resourceCost > 0)
				{
					cost.AddResource(resourceType, resourceCost);
				}

				return cost;
			}
		}
	}
}
