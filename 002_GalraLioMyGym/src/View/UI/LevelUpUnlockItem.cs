/*
 * Renders one entry of a level-up unlock list as one of several presentations: a sprite icon, a
 * coin count, a resource icon with a count, an expand or capacity marker, a loaded 3D prefab, or a
 * wall/floor preview. Every public setter and method first calls HideAll, so whichever was called
 * last decides what is visible. The fixed child objects are looked up by name in Awake. The 3D
 * object and the wall/floor preview are created on demand, then reused or replaced.
 */
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.Utils;
using System;
using GalraLio.MyGym.Logic.Shop.Items;
using System.Threading.Tasks;

namespace GalraLio.MyGym.View.UI
{
    public class LevelUpUnlockItem : UIBaseViewListItem
    {
        [EditorAssigned, SerializeField]
        private Image _image;

        [EditorAssigned, SerializeField]
        private GameObject _newLabel;

        [EditorAssigned, SerializeField]
        private GameObject _wallFloorItemPrefab;

        /// <summary>
        /// Looked up by child name in Awake; HideAll switches all four off, so no setter may run
        /// before Awake.
        /// </summary>
        private GameObject _expand;
        private GameObject _capacity;
        /// <summary>
        /// Holds at most one instantiated 3D prefab, because Load3DPrefab destroys the old one
        /// before it creates the next.
        /// </summary>
        private GameObject _item3D;
        /// <summary>
        /// Created on the first interior-item call and reused for every later one.
        /// </summary>
        private GameObject _itemWallFloor;
        private GameObject _coinsGo;
        private GameObject _resourcesGo;

        private ShopScrollViewItemWallFloor _wallFloor;
        /// <summary>
        /// Scale applied to both runtime-spawned children; for example, a prefab authored at scale
        /// 1 shows at 0.4.
        /// </summary>
        readonly Vector3 _localScale = new Vector3(0.4f, 0.4f, 0.4f);

        public Sprite Icon {
            set {
                HideAll();
                SetIcon(value);
            }
        }

        public int Coins {
            set {
                HideAll();
                SetCoins(value);
            }
        }

        /// <summary>
        /// Passing false still runs HideAll, so it also clears whatever the item showed before.
        /// </summary>
        public bool ExpandOn {
            set {
                HideAll();
                _expand.SetActive(value);
            }
        }

        public bool CapacityOn {
            set {
                HideAll();
                _capacity.SetActive(value);
            }
        }

        public string PrefabName {
            set {
                HideAll();
                Load3DPrefab(value);
            }
        }

        private void SetIcon(Sprite value)
        {
            _image.gameObject.SetActive(true);
            _image.sprite = value;
        }
        /// <summary>
        /// transform.Find returns null for a missing child, and reading .gameObject from that null
        /// then throws, so the prefab needs children named Expand, Capacity, Coins and Resources.
        /// </summary>
        protected void Awake()
        {
            base.Awake();

            _expand = transform.Find("Expand").gameObject;
            _capacity = transform.Find("Capacity").gameObject;
            _coinsGo = transform.Find("Coins").gameObject;
            _resourcesGo = transform.Find("Resources").gameObject;
        }

        /// <summary>
        /// HideAll runs before the await and the preview is activated only after the sprite
        /// arrives, so the item is blank while loading. Floor items put the sprite in the second
        /// slot of SetSprites; any other interior item puts it in the first.
        /// </summary>
        public async Task EnableAsInteriorItem(InteriorShopItem item)
        {
            HideAll();

            if (_itemWallFloor == null)
            {
                _itemWallFloor = Instantiate(_wallFloorItemPrefab);
                _itemWallFloor.transform.SetParent(this.transform, false);
                _itemWallFloor.transform.localScale = _localScale;
                _itemWallFloor.name = "WallFloor";
                _wallFloor = _itemWallFloor.GetComponent<ShopScrollViewItemWallFloor>();
            }

            var sprite = await item.GetSprite();
            _itemWallFloor.SetActive(true);
            
            if(item is FloorShopItem)
            {
                _wallFloor.SetSprites(null, sprite);
            }
            else
            {
                _wallFloor.SetSprites(sprite, null);
            }
        }

        /// <summary>
        /// The new label is left as it is here; only SetCoins and SetResource switch it off.
        /// </summary>
        private void HideAll()
        {
            _expand.SetActive(false);
            _capacity.SetActive(false);
            _coinsGo.SetActive(false);
            _resourcesGo.SetActive(false);
            _image.gameObject.SetActive(false);

            if(_item3D != null)
            {
                _item3D.SetActive(false);
            }
            if(_itemWallFloor != null)
            {
                _itemWallFloor.SetActive(false);
            }
        }

        private void SetCoins(int value)
        {
            _newLabel.SetActive(false);
            _coinsGo.SetActive(true);
            _coinsGo.transform.Find("CoinsTxt").GetComponent<Text>().text = value.ToString();
        }

        public void SetResource(Sprite icon, int count)
        {
            HideAll();
            _newLabel.SetActive(false);
            _resourcesGo.SetActive(true);
            _resourcesGo.GetComponent<Image>().sprite = icon;
            // For example, a count of 3 shows as x3.
            _resourcesGo.transform.GetComponentInChildren<Text>().text = "x" + count;
        }

        private void Load3DPrefab(string itemPrefab)
        {
            // A null or empty name, or a path Resources.Load can't find, only logs an error and
            // leaves the item blank, since the caller already ran HideAll. A failed load also
            // keeps the previous, hidden 3D object.
            if (!string.IsNullOrEmpty(itemPrefab))
            {
                string path = "UI/EquipmentUI3dPrefabs/" + itemPrefab;
                GameObject _itemPrefab = Resources.Load<GameObject>(path);
                if (_itemPrefab == null)
                {
                    Debug.LogError("LevelUpUnlockItem : can't load prefab '" + path + "' from resources");
                    return;
                }

                if (_item3D != null)
                {
                    GameObject.Destroy(_item3D);
                }
                _item3D = GameObject.Instantiate(_itemPrefab);
                _item3D.SetActive(true);
                // With worldPositionStays false the prefab keeps its own local position and
                // rotation relative to this item, and then the shared scale is applied.
                _item3D.transform.SetParent(this.transform, false);
                _item3D.transform.localScale = _localScale;
            }
            else
            {
                Debug.LogError("LevelUpUnlockItem : no prefab name");
            }
        }
    }
}
