/*
 * A component holding two inspector settings, an edge flag and an x offset defaulting to 84, with
 * no behaviour.
 */
using GalraLio.MyGym.Logic;
using UnityEngine;

namespace GalraLio.Utils
{
    public class IPhoneScaler : MonoBehaviour
    {
        [SerializeField, JetBrains.Annotations.EditorAssigned] protected bool rightEdge;
        [SerializeField, JetBrains.Annotations.EditorAssigned] protected int xOffset = 84;

    }
}
