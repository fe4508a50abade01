/*
 * Quest presenter. Subscribing to the quests logic builds three child presenters, for visitor
 * quests, juice quests and the daily bonus. Each child gets dependency injection, and then each
 * logic part is pointed back at its presenter. Awake caches the main camera's CameraController,
 * which visitor selection uses to move the view so the chosen character sits at the HUD's
 * right-hand focus point. The interface methods look up a character's visitor or juice quest in
 * the logic. On destroy, the juice and visitor presenters are torn down if Subscribe created them.
 */
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.Presentation.Quests;
using GalraLio.MyGym.Presentation.Base;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Quests")]
    [DisallowMultipleComponent]
    public class PresentationQuests : BasePresenter<PresentationQuests, LogicQuests>, IQuestsInteractionProvider
    {
        private CameraController camControl;

        public PresentationQuestsVisitor visitorQuests { get; private set; }
        public PresentationQuestsJuicer juiceQuests { get; private set; }
        public PresentationDailyBonus dailyBonus { get; private set; }

        public override void Subscribe(LogicQuests questsLogic)
        {
            // The logic is stored before the children are built, because their constructors read
            // its sub-parts.
            logic = questsLogic;

            visitorQuests = new PresentationQuestsVisitor(logic.visitorQuests, this);
            // Visitor selection requested by the visitor quest presenter is handled by
            // SelectVisitorById below.
            visitorQuests.SelectVisitorById += SelectVisitorById;

            dailyBonus = new PresentationDailyBonus(logic.DailyBonus, this);
            juiceQuests = new PresentationQuestsJuicer(logic.juiceQuests, this);

            Binder.injector.Inject(dailyBonus);
            Binder.injector.Inject(juiceQuests);
            Binder.injector.Inject(visitorQuests);

            // The presenters are handed to the logic only after injection, so the logic is given
            // presenters whose dependencies are already filled.
            logic.visitorQuests.presenter = visitorQuests;
            logic.juiceQuests.presenter = juiceQuests;
            logic.DailyBonus.presenter = dailyBonus;
        }

        protected override void Awake()
        {
            base.Awake();
            // Needs a main camera with a CameraController at Awake; SelectVisitorById uses this
            // cached reference.
            camControl = Camera.main.GetComponent<CameraController>();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            // These are null if Subscribe never ran, hence the checks.
            if (juiceQuests != null)
            {
                juiceQuests.OnDestroy();
            }

            if (visitorQuests != null)
            {
                visitorQuests.OnDestroy();
            }

            base.OnDestroy();
        }

        public IRoomView GetClubView()
        {
            return clubInteractionProvider.GetRoomOfType(Data.Room.RoomType.Club);
        }

        private void SelectVisitorById(int id)
        {
            characterInteractionProvider.SelectCharacter(id);
            var characterActor = characterInteractionProvider.GetCharacterActorBy(id);
            // Without an actor for the id the character is still selected, but the camera does not
            // move.
            if (characterActor != null)
            {
                // The offset moves the target from screen center to the HUD focus point's
                // normalized anchor, so the character lands at that spot.
                var offset = camControl.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointRight025.anchorMin);
                camControl.CenterCameraOn(characterActor.position + offset);
            }
        }

        VisitorQuestLogic IQuestsInteractionProvider.GetVisitorQuest(int characterId)
        {
            return logic.visitorQuests.GetVisitorQuest(characterId);
        }

        JuiceQuestLogic IQuestsInteractionProvider.GetJuiceQuest(int charactedId)
        {
            return logic.juiceQuests.GetQuest(charactedId);
        }
    }
}
