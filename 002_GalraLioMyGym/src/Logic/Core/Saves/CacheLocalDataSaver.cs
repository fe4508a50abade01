/*
 * Stores the local id file in Unity's temporary cache directory, reusing all the read and write
 * logic of FileLocalDataSaver.
 */
using UnityEngine;


namespace GalraLio.MyGym.Logic.Core.Saves
{
    using GalraLio.MyGym.Logic.Core.Saves;

    public class CacheLocalDataSaver : FileLocalDataSaver
    {
        protected override string DataLocation
        {
            get { return Application.temporaryCachePath; }
        }
    }
}
