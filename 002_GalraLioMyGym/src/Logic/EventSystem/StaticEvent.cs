using System;

namespace GalraLio.MyGym.Logic.EventSystem
{
    // Logic code also reaches the game's static events as EventSystem.StaticEvent<...>, a name
    // that means this namespace there. These classes are the GalraLio.MyGym.Core.EventSystem
    // events (of the arities written that way) under that name: they add nothing, so Event and
    // Send act on the same handler lists.

    public class StaticEvent<TDelegate> : global::GalraLio.MyGym.Core.EventSystem.StaticEvent<TDelegate> where TDelegate : Delegate
    {
    }

    public class StaticEvent<TDelegate, T1> : global::GalraLio.MyGym.Core.EventSystem.StaticEvent<TDelegate, T1> where TDelegate : Delegate
    {
    }

    public class StaticEvent<TDelegate, T1, T2> : global::GalraLio.MyGym.Core.EventSystem.StaticEvent<TDelegate, T1, T2> where TDelegate : Delegate
    {
    }

    public class StaticEvent<TDelegate, T1, T2, T3> : global::GalraLio.MyGym.Core.EventSystem.StaticEvent<TDelegate, T1, T2, T3> where TDelegate : Delegate
    {
    }

    public class StaticEvent<TDelegate, T1, T2, T3, T4> : global::GalraLio.MyGym.Core.EventSystem.StaticEvent<TDelegate, T1, T2, T3, T4> where TDelegate : Delegate
    {
    }

    public class StaticEvent<TDelegate, T1, T2, T3, T4, T5> : global::GalraLio.MyGym.Core.EventSystem.StaticEvent<TDelegate, T1, T2, T3, T4, T5> where TDelegate : Delegate
    {
    }
}
