/*
 * Adapts the tutor sequences to the TutorialSequence system. A generic base creates one
 * TTutorSequence lazily, forwards Id and IsNeeded to it, injects it on Init and Start, and starts
 * it. When the sequence reports it has finished, the base destroys it, completes the current
 * tutorial and turns equipment editing back on. Each sealed class at the end binds one concrete
 * sequence type.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Tutorial;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial.PlayMakerTutorial
{
    public abstract class BaseXmasPlayMakerTutorial<TTutorSequence> : TutorialSequence where TTutorSequence : TutorSequenceBase
    {
        private TutorSequenceBase _tutorSequence;
        protected TutorSequenceBase TutorSequence
        {
            // The instance is created on first access through the type's parameterless constructor
            // and then cached, so Id, IsNeeded, Init and Start all work on the same instance.
            get { return _tutorSequence ?? (_tutorSequence = (TutorSequenceBase)System.Activator.CreateInstance(typeof(TTutorSequence))); }
        }

        [Inject] public strange.extensions.injector.api.IInjectionBinder Binder { private get; set; }
        [Inject] public LogicTutorial LogicTutorial { protected get; set; }
        [Inject] public IEquipmentManager EquipmentManager { private get; set; }

        public override string Id
        {
            get { return TutorSequence.ID; }
        }

        public override bool IsNeeded
        {
            get { return TutorSequence.IsNeeded; }
        }

        public override bool Init()
        {
            if (!base.Init())
                return false;

            Binder.injector.Inject(TutorSequence);

            return true;
        }

        protected override void Start()
        {
            base.Start();

            // The sequence is injected again, initialised and given its finish callback before it
            // starts, so the callback is in place before any step can finish.
            Binder.injector.Inject(TutorSequence);
            TutorSequence.Init();

            TutorSequence.OnSequenceFinished = OnSequenceFinished;
            TutorSequence.Start();
        }

        private void OnSequenceFinished(TutorSequenceBase tutorSequenceBase)
        {
            tutorSequenceBase.OnDestroy();
            LogicTutorial.CompleteCurrentTutorial();

            // Equipment editing is turned back on after the tutorial is marked complete.
            EquipmentManager.canEditEquip = true;
        }
    }

    public sealed class PlayMakerTutorSequenceXmasDailyRewards :
        BaseXmasPlayMakerTutorial<TutorSequenceXmasDailyRewards> { }
    public sealed class PlayMakerTutorSequenceXmasFriendsGifts :
        BaseXmasPlayMakerTutorial<TutorSequenceXmasFriendsGifts> { }
    public sealed class PlayMakerTutorSequenceXmasFriendsLinaGifts :
        BaseXmasPlayMakerTutorial<TutorSequenceXmasFriendsLinaGifts> { }
    public sealed class PlayMakerTutorSequenceXmasOpenGifts :
        BaseXmasPlayMakerTutorial<TutorSequenceXmasOpenGifts> { }
    public sealed class PlayMakerTutorSequenceXmasQuestRewards :
        BaseXmasPlayMakerTutorial<TutorSequenceXmasQuestRewards> { }
    public sealed class PlayMakerTutorSequenceXmasTree :
        BaseXmasPlayMakerTutorial<TutorSequenceXmasTree> { }
}
