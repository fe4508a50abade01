using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial
{
    /// <summary>
    /// The component of a tutorial scenario object that its tutorial actions are made for
    /// (actions name it as their ActionTarget).
    /// </summary>
    public class TutorialValidator : MonoBehaviour
    {
    }
}
