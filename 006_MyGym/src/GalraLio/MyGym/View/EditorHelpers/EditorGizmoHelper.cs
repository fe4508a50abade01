/*
 * A singleton ScriptableObject loaded from Resources at "Editor/EditorGizmoHelper" through its
 * attribute, handing out one GUIStyle serialized on the asset.
 */
using GalraLio.MyGym.Core.Assets;
using UnityEngine;

namespace GalraLio.MyGym.View.EditorHelpers
{
    [SingletonResource("Editor/EditorGizmoHelper")]
    [CreateAssetMenu(menuName = "Kingdom/Editor/EditorGizmoHelper", fileName = "EditorGizmoHelper")]
    public class EditorGizmoHelper : SingletonResource<EditorGizmoHelper>
    {
        [SerializeField] protected GUIStyle overheadLabelStyle;

        public GUIStyle GetOverheadLabelStyle()
        {
            return overheadLabelStyle;
        }
    }
}
