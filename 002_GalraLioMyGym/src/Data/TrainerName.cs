namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// One row of the trainer names table, keyed by how many trainers were hired before.
    /// </summary>
    public class TrainerName
    {
        public int id;

        public string name;
    }
}
