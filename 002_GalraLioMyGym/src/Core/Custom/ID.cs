using System;

namespace GalraLio.MyGym.Core.Custom
{
    /// <summary>
    /// Flow module identifiers for CustomFlowBinder: each module gets one bit, and a module's
    /// guard mask is the OR of the ids it waits on.
    /// </summary>
    [Flags]
    public enum ID : long
    {
    }
}
