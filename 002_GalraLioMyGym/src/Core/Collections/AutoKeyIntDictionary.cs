using System.Collections.Generic;

namespace GalraLio.MyGym.Core.Collections
{
    /// <summary>
    /// Dictionary keyed by int that hands out keys for new entries. A proposed key is never one in
    /// use nor one proposed before, so ids of removed entries are not given out again.
    /// </summary>
    public class AutoKeyIntDictionary<T> : Dictionary<int, T>
    {
        private int nextKey;
        private int nextNegativeKey = -2;

        public AutoKeyIntDictionary(int capacity) : base(capacity)
        {
        }

        public int ProposeKey()
        {
            while (ContainsKey(nextKey))
            {
                nextKey++;
            }
            return nextKey++;
        }

        /// <summary>
        /// Keys for entries that are never saved: negative ones, going down from -2, since -1 marks
        /// an invalid id throughout the game.
        /// </summary>
        public int ProposeNegativeKeyAtFirst()
        {
            while (ContainsKey(nextNegativeKey))
            {
                nextNegativeKey--;
            }
            return nextNegativeKey--;
        }
    }
}
