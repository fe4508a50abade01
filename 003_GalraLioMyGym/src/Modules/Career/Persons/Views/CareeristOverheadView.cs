/*
 * Holds three overhead icon prefabs assigned in the Unity inspector; each careerist overhead icon
 * task picks one of them to show.
 */
using GalraLio.MyGym.Persons.Views;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.Persons.Views
{
    /// <summary>
    /// Общий вид персонажа карьеристов
    /// </summary>
    public class CareeristOverheadView : MonoBehaviour
    {
        public PersonOverheadIcon ExclamationIconPrefab;
        public PersonOverheadIcon TrainingCompletePrefab;
        public PersonOverheadIcon LevelUp;
    }
}
