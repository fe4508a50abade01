using System;
using System.Collections.Generic;

namespace GalraLio.MyGym.Core.Collections
{
    /// <summary>
    /// Pairs looked up from either side; each first and each second value appears in one pair
    /// only (Add throws otherwise).
    /// </summary>
    public class BiDictionaryOneToOne<TFirst, TSecond>
    {
        private readonly Dictionary<TFirst, TSecond> byFirst = new Dictionary<TFirst, TSecond>();
        private readonly Dictionary<TSecond, TFirst> bySecond = new Dictionary<TSecond, TFirst>();

        public void Add(TFirst first, TSecond second)
        {
            if (byFirst.ContainsKey(first) || bySecond.ContainsKey(second))
            {
                throw new ArgumentException("Duplicate first or second value");
            }
            byFirst.Add(first, second);
            bySecond.Add(second, first);
        }

        public bool TryGetByFirst(TFirst first, out TSecond second)
        {
            return byFirst.TryGetValue(first, out second);
        }

        public bool TryGetBySecond(TSecond second, out TFirst first)
        {
            return bySecond.TryGetValue(second, out first);
        }
    }
}
