/*
 * Pairs a Minimal and a Required System.Version and holds no logic.
 */
using System;

namespace GalraLio.MyGym.Core
{
    public struct SupportedVersion
    {
        public Version Minimal;
        public Version Required;
    }
}
