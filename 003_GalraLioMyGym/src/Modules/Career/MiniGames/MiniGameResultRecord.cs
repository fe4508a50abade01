/*
 * Bindable row of the result table: a place, a name and a result text, shown as "place. name".
 */
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    [Binding]
    public class MiniGameResultRecord
    {
        public int Place { get; set; }
        public string Name { get; set; }
        [Binding] public string NameAndPlaceString => $"{Place}. {Name}";
        [Binding] public string Result { get; set; }
        
        /// <summary>
        /// Virtual so that a subclass can mark the player's own row.
        /// </summary>
        [Binding] public virtual bool IsMy => false;
    }
}
