/*
 * Gives selectable types value equality by runtime type: any two instances of the same concrete
 * subclass are equal and hash alike, so each subclass acts as one key in dictionaries such as the
 * Selector's.
 */
using System;

namespace GalraLio.MyGym.CoreInteraction{
    public abstract class SelectableType:ISelectableType
    {
        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }

            if(ReferenceEquals(this, obj))
            {
                return true;
            }

            if(obj.GetType() != GetType())
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return (GetType().GetHashCode()*37);
        }
        
        /// <summary>
        /// object.Equals handles null on either side before calling the override.
        /// </summary>
        public static bool operator ==(SelectableType left, SelectableType right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(SelectableType left, SelectableType right)
        {
            return !object.Equals(left, right);
        }
    }
}
