/*
 * A plain row of trainer hiring values: level, count, hire price and a price type string.
 */
namespace GalraLio.MyGym.Data.Person
{
	public class TrainerUnlock
	{
		public int level;
		public int count;
		public int hirePrice;
		public string price_type;
	}
}
