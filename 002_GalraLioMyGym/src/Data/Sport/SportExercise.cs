using System;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Sport
{
    /// <summary>
    /// One row of the sport exercises table: training on equipmentId (its exerciseTier-th
    /// exercise) turns a trainFrom sportsman into a trainTo one for one needResource.
    /// </summary>
    public class SportExercise
    {
        public const int InvalidId = -1;

        public int id;

        public int equipmentId;

        public int exerciseTier;

        public SportsmanType trainFrom;

        public SportsmanType trainTo;

        public StorableType needResource;

        public TimeSpan duration;

        public int leverRequired;

        public string sportLocNameId;
    }
}
