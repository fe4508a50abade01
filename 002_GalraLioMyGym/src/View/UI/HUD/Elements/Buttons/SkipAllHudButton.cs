/*
 * HUD button that offers to skip all visitors for a cost, behind a confirmation window. The cost
 * is cached and recomputed in LateUpdate once a level has loaded, whenever costValid is cleared by
 * enabling, a level up, a level load or a character state change. A non-null cost updates the text
 * and shows the button. A click rechecks CanBeEnabled, opens the confirm window with the current
 * cost, and runs SkipAll on confirm.
 */
using System.Timers;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Persons.Facade;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class SkipAllHudButton : HudButton
    {
        [SerializeField, EditorAssigned]
        protected Text value;
        private Cost cachedCost;
        private bool costValid;
        private bool levelLoaded;

        [Inject]
        public ILogicPersonManager LogicPersonManager { get; set; }
        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }
        [Inject]
        public LevelLoaded LevelLoaded { get; set; }

        /// <summary>
        /// Uses the cached cost while it is valid and otherwise queries the manager directly.
        /// Either way, a null cost disables the button.
        /// </summary>
        protected override bool CanBeEnabled => costValid ? cachedCost != null : LogicPersonManager.SkipCostForAllVisitors != null;

        protected override void OnClick()
        {
            if (!CanBeEnabled)
            {
                return;
            }

            // The price shown is read fresh from the manager, not from the cache.
            Gui.confirmWnd.OnCustom(LogicPersonManager.SkipCostForAllVisitors.ToItemPrice(), Loc.Get("skipAll"), Loc.Get("skipAllConfirmQuestion"));
            Gui.confirmWnd.OnConfirm = () => LogicPersonManager.SkipAll();
        }

        protected override void Start()
        {
            base.Start();

            LevelUpSignal.AddListener(OnLevelUpEvent);
            LevelLoaded.AddListener(OnLevelLoadedEvent);
            LogicPersonManager.CharacterStateChangedEvent += OnCharacterStateChangedEvent;
        }

        /// <summary>
        /// Invalidating the cache here makes the next LateUpdate recompute the cost after
        /// re-enabling.
        /// </summary>
        protected override void OnEnable()
        {
            costValid = false;
        }

        [UsedImplicitly]
        private void LateUpdate()
        {
            // No cost is computed until a LevelLoaded signal has arrived.
            if (!costValid && levelLoaded)
            {
                cachedCost = LogicPersonManager.SkipCostForAllVisitors;
                costValid = true;

                if (cachedCost != null)
                {
                    value.text = cachedCost.ToString();
                    TryShow(true);
                }
            }
        }

        private void OnLevelUpEvent(int level)
        {
            costValid = false;
        }

        private void OnLevelLoadedEvent(int obj)
        {
            costValid = false;
            levelLoaded = true;
        }

        private void OnCharacterStateChangedEvent(int id, PersonState oldState, PersonState newState)
        {
            costValid = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            LevelUpSignal?.RemoveListener(OnLevelUpEvent);
        }
    }
}
