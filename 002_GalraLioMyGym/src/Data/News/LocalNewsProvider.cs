using GalraLio.MyGym.Core.Strange.Entities;
using UnityEngine;

namespace GalraLio.MyGym.Data.News
{
    /// <summary>
    /// The bundled news, loaded from the Resources asset "Settings/LocalNewsData". Without that
    /// asset the game has no bundled news (an empty list) rather than none at all.
    /// </summary>
    public class LocalNewsProvider : InspectorSettings<LocalNewsData>
    {
        private LocalNewsData empty;

        public override LocalNewsData Data => base.Data ?? (empty ?? (empty = ScriptableObject.CreateInstance<LocalNewsData>()));
    }
}
