/*
 * Serializable value holding one mini-game result (id, place, xp, names, EventId), while the
 * Filled flag is excluded from serialization.
 */
using System;
using System.Collections.Generic;

namespace GalraLio.MyGym.Modules.Career.MiniGames.VO{

    [Serializable]
    public struct MiniGameResultVO {

        [NonSerialized] public bool Filled;
        [NonSerialized] public const string Extension = ".mvo";

        public int id;
        public int place;
        public int xp;
        public List<string> names;
        public string EventId;
    }
}
