/*
 * A UnityWeld-bound draggable for an interior shop item. Each bindable property raises
 * PropertyChanged only when its value actually changes. Init accepts only options typed for
 * InteriorShopItem. It builds the item's view model, copies the new flag, reports the item as seen
 * and starts an asynchronous sprite load while a loading sprite shows. Material is null for
 * enabled items and DisabledMaterial otherwise.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Shop.Items;
using static GalraLio.MyGym.View.UI.Icons;
using GalraLio.MyGym.View.UI.Windows;
using UnityWeld.Binding;
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
    [Binding]
    public class InteriorDraggable : TypedDraggable, INotifyPropertyChanged
    {
        [Binding]
        public InteriorShopItemViewModel ItemViewModel
        {
            get { return itemViewModel; }
            set
            {
                if (Equals(itemViewModel, value)) return;
                itemViewModel = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public Sprite Sprite
        {
            get { return currentSprite; }
            set
            {
                if (Equals(currentSprite, value)) return;
                currentSprite = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public Material Material
        {
            get { return currentMaterial; }
            set
            {
                if (Equals(currentMaterial, value)) return;
                currentMaterial = value;
                OnPropertyChanged();
            }
        }
        [Binding]
        public bool IsNew
        {
            get { return isNew; }
            set
            {
                if (isNew == value) return;
                isNew = value;
                OnPropertyChanged();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Sprite = General.LoadingFloor;
        }

        public override void Init(TypedDraggableOptions options)
        {
            // Options of any other type are logged and ignored, which leaves the previous bindings
            // in place.
            var prizerOptions = options as TypedDraggableOptions<InteriorShopItem>;
            if (prizerOptions == null)
            {
                Debug.LogError($"{nameof(TypedDraggableOptions)} expected, but {options.GetType()} arrived");
                return;
            }

            var prize = prizerOptions.Thing;
            ItemViewModel = prize.PrepareViewModel();

            // Stored as the latest requested loader so LoadSprite can tell whether a newer Init
            // replaced it.
            currentSpriteLoading = options.Sprite;

            IsNew = options.IsNew;
            // Invoked as soon as the item is bound to this slot.
            options.OnItemSeen?.Invoke();

            LoadSprite();

            Material = options.Enabled ? null : DisabledMaterial;
        }

        private async void LoadSprite()
        {
            Sprite = General.LoadingFloor;
            var loading = currentSpriteLoading;
            var loadedSprite = await loading();

            // A later Init may start another load while this one awaits. Only the result for the
            // loader still current is shown, so a recycled slot does not keep an outdated sprite.
            if(loading == currentSpriteLoading)
                Sprite = loadedSprite;
        }

        /// <summary>
        /// Only swaps the bound material; the draggable flags stay unchanged.
        /// </summary>
        public override void Disable(Material material)
        {
            Material = material;
        }

        /// <summary>
        /// Kept out of Unity serialization; UnityWeld subscribes here through
        /// INotifyPropertyChanged.
        /// </summary>
        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        private Sprite currentSprite;
        private Material currentMaterial;
        /// <summary>
        /// Starts non-null so bindings have a view model to read before Init.
        /// </summary>
        private InteriorShopItemViewModel itemViewModel = new InteriorShopItemViewModel();
        private bool isNew;
        private System.Func<Task<Sprite>> currentSpriteLoading;
    }

}
