/*
 * Runs the lootbox opening window. Init takes the tapped view, hooks its animation events, and
 * after 0.2 s moves, rotates and scales it onto the anchor over one second while starting the open
 * animation. When the back opens, rewards with positive amounts become icon view models in the
 * bound list, and 1.5 s later the claim text appears and collection is allowed. A background click
 * then claims the lootbox once through the injected rewarder, slides the view and glow off, clears
 * the list and fades the back, closing the window when the slide ends.
 */
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows
{
    [Binding]
    public class LootboxOpeningWindowViewModel : WindowViewModel
    {
        private const string GlowTrigger = "isGlowActive";


        [SerializeField, EditorAssigned] private CanvasGroup back;


        [SerializeField, EditorAssigned] private Transform lootboxAnchor;
        [SerializeField, EditorAssigned] private Animator glow;

        [SerializeField, EditorAssigned] private CanvasGroup claimText;

        [Inject] public IRewarder Rewarder { get; set; }

        private LootboxView view;
        private bool isReadyToCollect;
        private bool isCollected;
        private bool fadeBackOnStart;

        [Binding]
        public ObservableList<IconWithAmountViewModel> Rewards
        {
            get => rewards;
            private set
            {
                if (Equals(rewards, value))
                {
                    return;
                }

                rewards = value;
                OnPropertyChanged();
            }
        }

        public bool FadeBackOnStart
        {
            get => fadeBackOnStart;
            set
            {
                if (fadeBackOnStart == value)
                {
                    return;
                }

                fadeBackOnStart = value;
                OnPropertyChanged();
            }
        }

        protected override void Start()
        {
            base.Start();
            // The anchor is hidden; it serves only as the target position, rotation and scale used
            // in Init.
            lootboxAnchor.gameObject.SetActive(false);

            if (FadeBackOnStart)
            {
                back.FadeIn(0.3f);
            }
        }

        private void OpeningStarted()
        {
            glow.gameObject.SetActive(true);
            glow.SetBool(GlowTrigger, true);
        }

        private void OnBackOpened()
        {
            foreach (var reward in view.Lootbox.Rewards)
            {
                // Rewards with zero or negative amounts are skipped, and rewards that give no view
                // model are left out.
                if (reward.Amount <= 0)
                {
                    continue;
                }

                var rewardViewModel = reward.ToViewModel();
                if (rewardViewModel != null)
                {
                    Rewards.Add(rewardViewModel);
                }
            }


            // Collection opens 1.5 s after the back opens, so clicks made before then are ignored
            // by BackgroundClick.
            DOVirtual.DelayedCall(1.5f, () =>
            {
                isReadyToCollect = true;
                claimText.gameObject.SetActive(true);
                claimText.FadeIn(0.2f);
            });
        }

        public void Init(LootboxView lootboxView)
        {
            view = lootboxView;
            // Turns off the view's idle animation before it moves into the window.
            view.SetIsReadyToCollect(false);

            // The router must exist among the view's children; its callbacks are what trigger
            // OpeningStarted and OnBackOpened.
            var animationEventsRouter = view.GetComponentInChildren<BackpackAnimationEventsRouter>();
            animationEventsRouter.OnBackOpened = OnBackOpened;
            animationEventsRouter.OpeningStarted = OpeningStarted;


            DOVirtual.DelayedCall(0.2f, () =>
            {
                // Reparenting under this window before the tweens makes the view follow the
                // window's hierarchy.
                view.transform.SetParent(transform);
                const float duration = 1f;
                view.transform.DOMove(lootboxAnchor.transform.position, duration);
                view.transform.DORotate(lootboxAnchor.transform.rotation.eulerAngles, duration);
                view.transform.DOScale(lootboxAnchor.transform.localScale, duration);
                view.RotateAndOpen();
            });
        }

        [Binding]
        public void BackgroundClick()
        {
            var lootbox = view.Lootbox;
            // These checks allow one claim: none before the delay ends, none after an earlier
            // click here, and none if the lootbox was already claimed elsewhere.
            if (!isReadyToCollect || isCollected || lootbox.Claimed)
            {
                return;
            }

            UnityEngine.Debug.Log("collect!");
            isCollected = true;
            lootbox.Claim(Rewarder);

            glow.SetBool(GlowTrigger, false);
            glow.transform.DOScale(Vector3.zero, 0.3f);

            // Only the view's slide calls OnAnimationOver, so the window closes once that
            // one-second slide ends.
            view.transform.DOLocalMoveX(1300, 1f).OnComplete(OnAnimationOver);
            glow.transform.DOLocalMoveX(1300, 1f);

            claimText.gameObject.SetActive(false);

            Rewards.Clear();
            back.FadeOut(0.3f);
        }

        private void OnAnimationOver()
        {
            ReadyToClose();
        }

        private ObservableList<IconWithAmountViewModel> rewards = new ObservableList<IconWithAmountViewModel>();
    }
}
