/*
 * Static entry point that sends id lookups, typed lookups and icon requests through a single
 * settable StorablesFactory. It also builds localization keys from a type's Id. Except for
 * Unknown, every member dereferences StorablesFactory, so it must be assigned before any of them
 * is called. Lookups that find nothing return the shared Unknown sentinel.
 */
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Storables
{
    public static class Storable
    {
        /// <summary>
        /// Every lookup below goes through this instance; while it is null, each of them throws
        /// NullReferenceException.
        /// </summary>
        public static StorablesFactory StorablesFactory { get; set; }

        /// <summary>
        /// A single shared sentinel with Id "None" and IsUnknown true, returned by factory lookups
        /// that miss.
        /// </summary>
        public static StorableType Unknown { get; } = new UnknownStorable("None");
        
        public static StorableType AsStorableType(this string id)
        {
            return StorablesFactory.Get(id); 
        }
        
        public static StorableType OfType<T>() where T: StorableType, new()
        {
            return StorablesFactory.Get<T>();
        }

    
        public static Sprite GetIcon(this StorableType storableType)
        {
            return StorablesFactory.GetIcon(storableType.Id);
        }
        
        public static string Name(this StorableType storableType)
        {
            // Keys follow the pattern resource_<Id>_name, e.g. Id "Storage_04" gives
            // "resource_Storage_04_name".
            return Loc.Get("resource_" + storableType.Id + "_name");
        }

        public static string Description(this StorableType storableType)
        {
            return Loc.Get("resource_" + storableType.Id + "_description");
        }
    }
}
