/*
 * A concrete component that adds no behaviour, so the base class's empty hooks and its refusal of
 * every selection apply as they are.
 */
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Character Manager Demo")]
    [DisallowMultipleComponent]
    public class PresentationCharacterManagerDemo : PresentationCharacterManagerBase
    {
    }
}
