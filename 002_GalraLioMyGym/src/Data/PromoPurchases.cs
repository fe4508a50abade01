/*
 * One promo offer row mapped from CSV columns by CSVName: start level, header and description
 * texts, discount, a TimeSpan duration, and the old and new price ids.
 */
using System;
using GalraLio.MyGym.DataProcessing.CSV;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
	public class PromoPurchases
	{
		[CSVName( "id" )]
		public int id;

		[CSVName( "StartLvl" )]
		public int startLevel;

		[CSVName( "Header" )]
		public string header;

		[CSVName( "Description" )]
		public string description;

		[CSVName( "Discount" )]
		public int discount;

		[CSVName( "Duration" )]
		public TimeSpan duration;

		[CSVName( "OldPriceId" )]
		public string oldPriceId;

		[CSVName( "NewPriceID" )]
		public string newPriceId;

	}
}
