/*
 * An empty MonoBehaviour that can be attached to a GameObject but adds no behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class EquipmentShopItemView : MonoBehaviour
    {
    }
}
