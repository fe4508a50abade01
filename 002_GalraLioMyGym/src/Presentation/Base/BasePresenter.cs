/*
 * Base presenter for Strange views. It receives a window request signal, analytics and the
 * injection binder by injection, and exposes the cached GUIRoot. It also hands out interaction
 * providers found as components on the same GameObject. Each provider is looked up on first access
 * and stored in its own field for later reads.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using UnityEngine;

using IBinder = strange.extensions.injector.api.IInjectionBinder;

namespace GalraLio.MyGym.Presentation.Base
{
    public class BasePresenter : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// A mutable struct field: the GUIRoot lookup it caches persists because the property is
        /// called on this stored field rather than on a copy.
        /// </summary>
        private BasePresentationCommon basePresentationCommon;

        private IClubInteractionProvider _clubInteractionProvider;

        private ICharacterInteractionProvider _characterInteractionProvider;

        private IEquipmentInteractionProvider _equipmentInteractionProvider;

        private IQuestsInteractionProvider _questsInteractionProvider;

        private IAdsInteractionProvider _adsInteractionProvider;

        private IPlayerProfileInteractionProvider _playerProfileInteractionProvider;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public IAnalytics Analytics { get; set; }

        [Inject]
        public IBinder Binder { get; set; }

        protected GUIRoot gui => basePresentationCommon.gui;

        #region Interaction providers
        public IClubInteractionProvider clubInteractionProvider => this.LazyGet(ref this._clubInteractionProvider);

        public ICharacterInteractionProvider characterInteractionProvider => this.LazyGet(ref this._characterInteractionProvider);

        public IEquipmentInteractionProvider equipmentInteractionProvider => this.LazyGet(ref this._equipmentInteractionProvider);

        public IQuestsInteractionProvider questsInteractionProvider => this.LazyGet(ref this._questsInteractionProvider);

        public IAdsInteractionProvider AdsInteractionProvider => this.LazyGet(ref this._adsInteractionProvider);

        /// <summary>
        /// The method and property forms of the player-profile provider share one backing field, so
        /// either call fills the cache for the other.
        /// </summary>
        public IPlayerProfileInteractionProvider GetPlayerProfileInteractionProvider() => this.LazyGet(ref this._playerProfileInteractionProvider);

        public IPlayerProfileInteractionProvider playerProfileInteractionProvider => this.LazyGet(ref this._playerProfileInteractionProvider);
        #endregion
        #region Private
        /// <summary>
        /// Returns the cached reference when it is set. Otherwise it asks this GameObject for a
        /// component of type T and stores whatever GetComponent returns, so later calls reuse it.
        /// </summary>
        private T LazyGet<T>(ref T link) where T : class
        {
            if (link != null)
            {
                return link;
            }
            link = base.gameObject.GetComponent<T>();
            return link;
        }
        #endregion
    }
}
