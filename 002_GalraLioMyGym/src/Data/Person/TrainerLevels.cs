/*
 * A plain row of trainer progression values: experience, client count and coin bonus.
 */
namespace GalraLio.MyGym.Data.Person
{
	public class TrainerLevels
	{
		public int exp;
		public int clients;
		public int coinsBonus;
	}
}
