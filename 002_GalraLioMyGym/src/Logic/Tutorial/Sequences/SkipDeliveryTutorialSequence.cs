/*
 * A tutorial sequence that starts when the player newly places equipment of estate type 3, and
 * that gives that piece a tutorial-specific set of skip settings. Init hooks the static equipment
 * birth and death events and registers CleanUp on the game-mode context removal signal, which
 * detaches them again. A birth that passes every check stores the equipment and asks Logic to
 * start needed sequences. IsNeeded stays true until that same equipment's death event clears it.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
    public class SkipDeliveryTutorialSequence : TutorialSequence
    {
        [Inject]
        public LogicTutorial Logic { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public GameModeContextRemoved GameModeContextRemoved { get; set; }

        private Equipment equipment;

        /// <summary>
        /// This is true from the moment a qualifying piece is tracked until its death event
        /// arrives.
        /// </summary>
        public override bool IsNeeded
        {
            get
            {
                return equipment != null;
            }
        }

        public override string Id
        {
            get
            {
                return "TutorSkipLegExtension";
            }
        }

        /// <summary>
        /// When the base initialisation fails, this returns false without subscribing to anything.
        /// </summary>
        public override bool Init()
        {
            if (!base.Init())
                return false;

            EquipmentBirthEvent.Event += OnEquipmentBirth;
            EquipmentDeathEvent.Event += OnEquipmentDeath;

            // The equipment events are static and outlive this object, so CleanUp must run when
            // the game-mode context goes away, or the handlers stay attached.
            GameModeContextRemoved.AddListener(CleanUp);

            return true;
        }

        private void CleanUp()
        {
            GameModeContextRemoved?.RemoveListener(CleanUp);

            EquipmentBirthEvent.Event -= OnEquipmentBirth;
            EquipmentDeathEvent.Event -= OnEquipmentDeath;
        }

        private void OnEquipmentBirth(Equipment equipment, bool restored)
        {
            // Restored equipment, such as equipment loaded from a save, and other estate types are
            // ignored, so only newly placed equipment of type 3 starts the tutorial; once the
            // tutorial is over or while tutorials are off, nothing is changed.
            if (restored || equipment.estateType.id != 3 || !Logic.TutorialsEnabled || Logic.IsTutorialFinished<SkipDeliveryTutorialSequence>())
                return;

            // Keeps the manager's free-skip threshold and ratio, but turns off skipping for an
            // advertisement and uses its own per-minute cost.
            CustomSkipSettings customSkipSettings = new CustomSkipSettings();
            ISkipSettings originalSkipSettings = EquipmentManager.AssemblySkipSettings;
            customSkipSettings.FreeSkipThreshold = originalSkipSettings.FreeSkipThreshold;
            customSkipSettings.SkipRatio = originalSkipSettings.SkipRatio;
            customSkipSettings.AdvertisementSkipThreshold = 0f;
            customSkipSettings.AllowSkipForAdvertisement = false;
            customSkipSettings.SkipCostPerMinute = 0.5f;

            equipment.SkipSettings = customSkipSettings;

            // This is stored before StartNeededSequences, so IsNeeded already returns true if it
            // is queried during that call.
            this.equipment = equipment;
            Logic.StartNeededSequences();
        }

        private void OnEquipmentDeath(int id)
        {
            // Deaths of any other equipment are ignored.
            if (equipment != null && equipment.id == id)
            {
                equipment = null;
            }
        }
    }
}
