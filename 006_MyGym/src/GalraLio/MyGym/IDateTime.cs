/*
 * Abstracts the current local and UTC time and the DateTime bounds.
 */
using System;

namespace GalraLio.MyGym
{
    public interface IDateTime
    {
        DateTime Now { get; }
        DateTime UtcNow { get; }
        DateTime MinValue { get; }
        DateTime MaxValue { get; }
    }
}
