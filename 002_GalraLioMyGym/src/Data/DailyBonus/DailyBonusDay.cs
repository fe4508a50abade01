/*
 * Holds one bonus day's level, a mandatory box and a pool of boxes that are handed out in shuffled
 * rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.Data.DailyBonus
{
    public class DailyBonusDay
    {
        public int dayIdx = 1;
        public int level = 1;

        public DailyBonusBox mandatoryBox;
        public List<DailyBonusBox> boxes = new List<DailyBonusBox>();

        private int boxIdx = 0;

        public DailyBonusBox randomBox
        {
            get { return GetRandomBox(); }
        }

        /// <summary>
        /// Reshuffles at the start of each round, then returns the boxes in order and wraps around.
        /// With three boxes the index runs 0, 1, 2, then back to 0 with a new shuffle. There must
        /// be at least one box, because an empty list throws.
        /// </summary>
        private DailyBonusBox GetRandomBox()
        {
            if (boxIdx == 0)
            {
                boxes = boxes.OrderBy(a => Guid.NewGuid()).ToList();
            }

            var box = boxes[boxIdx];
            boxIdx++;
            boxIdx %= boxes.Count;
            return box;
        }
    }
}
