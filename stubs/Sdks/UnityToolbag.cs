// Stand-in for UnityToolbag (UnityToolbag): the inspector attribute that marks an int field as a sorting
// layer id; it only tags the field.
using UnityEngine;

namespace UnityToolbag
{
    public class SortingLayerAttribute : PropertyAttribute { }
}
