/*
 * Extends the shop item view model with a 3D preview. Setting Mesh loads a prefab by name from
 * Resources and publishes it through the bound PreviewPrefab property. When the load fails, a cube
 * primitive takes its place.
 */
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class ShopItem3DViewModel : ShopItemViewModel
    {
        private GameObject previewPrefab;

        public string Mesh
        {
            set
            {
                // The value is a path relative to a Resources folder, so a value of "Bench" loads
                // "UI/EquipmentUI3dPrefabs/Bench".
                var path = $"UI/EquipmentUI3dPrefabs/{value}";
                PreviewPrefab = Resources.Load<GameObject>(path);

                if (PreviewPrefab == null)
                {
                    Debug.LogError(
                        $"Can't load mesh for {nameof(ShopItem3DViewModel)}. No object with path '{path}' exists. I will show cube instead.");
                    // CreatePrimitive makes a live cube object in the scene; it is not an asset
                    // loaded from disk.
                    PreviewPrefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
                }
            }
        }

        [Binding]
        public GameObject PreviewPrefab
        {
            get { return previewPrefab; }
            set
            {
                // An unchanged prefab raises no notification, so bindings do not refresh for
                // nothing.
                if (Equals(previewPrefab, value)) return;
                previewPrefab = value;
                OnPropertyChanged(nameof(PreviewPrefab));
            }
        }

        /// <summary>
        /// It has no setter, so it reads false here unless a subclass overrides it.
        /// </summary>
        [Binding]
        public virtual bool PreviewActive { get; }
    }
}
