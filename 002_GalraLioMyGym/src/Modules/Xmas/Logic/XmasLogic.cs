/*
 * Keeps the Christmas gift state and its save data. AvailableGifts holds received gifts not yet
 * placed, filled by the daily check at game start and by friends' gifts. Gifts holds placed boxes
 * with their scene position. OnGiftPlaced moves the first available gift into Gifts.
 * GiveGiftReward opens the topmost placed box, raises GiftRemoved so the view can drop it, and
 * grants a reward chosen by the running opened count; every change schedules a same-frame save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Tutorial.PlayMakerTutorial;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
	public class XmasLogic : LogicComponent, IPersistent<XmasSaveModel>, IXmasLogic
	{
		private readonly GiftRewardGenerator rewardGenerator = new GiftRewardGenerator();
		/// <summary>
		/// Replaced wholesale by Deserialize; Serialize hands out this same object, not a copy.
		/// </summary>
		private XmasSaveModel data = new XmasSaveModel();

		[Inject] public IRewarder Rewarder { get; set; }
		[Inject] public IDateTime DateTime { get; set; }
		[Inject] public XmasConfig XmasConfig { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public GiftRemoved GiftRemovedSignal { get; set; }
		[Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }
		[Inject] public LogicTutorial LogicTutorial { get; set; }
		[Inject] public Game Game { get; set; }
		[Inject] public GiftAdded GiftAdded { get; set; }

	    public bool PlayerHasSomeGiftsToUnpack => GiftsToUnpackRemaining > 0;

	    /// <summary>
	    /// Counts placed boxes only; received but unplaced gifts are not included.
	    /// </summary>
	    public int GiftsToUnpackRemaining => data.Gifts.Count;

	    #region PersistentData

	    public Priority LoadPriority => Priority.Simple;

	    public void OnPreLoad()
	    {
	    }

	    public void OnLoaded(bool success)
	    {
	    }

	    public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
	    {
	    }

	    public void OnLoadSkipped()
	    {
	    }

	    public void InitDefaultData()
	    {
	    }

	    public XmasSaveModel Serialize()
	    {
	        return data;
	    }

	    public bool Deserialize(XmasSaveModel obj)
	    {
            // Takes the loaded model as it is and always reports success.
            data = obj;
	        return true;
	    }

        #endregion

	    #region LogicComponent

		public override void OnGameStarted(global::Logic.FacadesBase.GameStartedData startedData)
		{
			CheckDailyGift();

			if (!Game.IsInMainMode)
				return;

			// Read a frame later: LogicTutorial starts after this component and loads its pending
			// tutorials in its own OnGameStarted; until then it counts every tutorial as finished.
			DelayedInvoke(RestoreFriendsGiftsTutorialStage);
		}

		private void RestoreFriendsGiftsTutorialStage()
		{
			// Only adjusts the stage while it still reads BeforeCreateGift. Both checks run in
			// order, so when both tutorials are finished the later DemoModePartComplete wins.
			if (XMasTutorialSharedState.FriendsGiftsTutorialStage != FriendsGiftsTutorialStage.BeforeCreateGift)
				return;

			if (LogicTutorial.IsTutorialFinished<PlayMakerTutorSequenceXmasFriendsGifts>())
				XMasTutorialSharedState.FriendsGiftsTutorialStage = FriendsGiftsTutorialStage.InitialPartComplete;

			if (LogicTutorial.IsTutorialFinished<PlayMakerTutorSequenceXmasFriendsLinaGifts>())
				XMasTutorialSharedState.FriendsGiftsTutorialStage =
						FriendsGiftsTutorialStage.DemoModePartComplete;
		}

		private void CheckDailyGift()
		{
            // Compares day-of-year only. LastFreeGiftTime is stamped when the daily gift is
            // placed, not when it is granted, so until placement the check below is what stops a
            // second one.
            if (data.LastFreeGiftTime.DayOfYear == DateTime.Now.DayOfYear)
				return;

			var alreadyHasDailyGift = data.AvailableGifts.Any(gift => gift.IsDailyGift);
			if (alreadyHasDailyGift)
				return;

			// The limit counts placed boxes, not available gifts; with GiftsLimit 5 and 5 boxes
			// placed, no daily gift is granted.
			var activeGifts = data.Gifts.Count;
			if (activeGifts >= XmasConfig.GiftsLimit)
				return;

			var dailyGift = new Gift() {IsDailyGift = true};
            data.AvailableGifts.Add(dailyGift);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
		}

		#endregion

	    #region IXmasLogic

	    public void GiveGiftReward()
	    {
	        if (!data.Gifts.Any())
	            return;

	        // Incremented before lookup, so the first opened gift maps to reward key 1.
	        data.GiftsOpened++;

	        // The highest box is opened first; the 0.0001 tolerance finds it again despite float
	        // comparison, and ties go to the earliest in the list.
	        float topGiftPosition = data.Gifts.Max(box => box.Position.y);
	        var openedGift = data.Gifts.First(box => Math.Abs(box.Position.y - topGiftPosition) < 0.0001f);
	        data.Gifts.Remove(openedGift);
	        // Listeners such as GiftRemover destroy the view at this box's position.
	        GiftRemovedSignal.Dispatch(openedGift);

	        ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            // The reward goes out after the state change and save are scheduled.
            Rewarder.GiveReward(rewardGenerator.GetReward(data.GiftsOpened, PlayerProfile.level));
	    }

        public void OnGiftPlaced(GiftPlacingOptions options)
	    {
	        // Placing requires a received gift and a free slot; the options' IsDailyGift flag is
	        // ignored, and the gift taken decides.
	        if( !this.data.AvailableGifts.Any() || this.data.Gifts.Count >= this.XmasConfig.GiftsLimit )
	            return;
            Gift giftToGive = this.data.AvailableGifts.First();

            this.data.Gifts.Add(new GiftBox
            {
                Position = options.Position,
                Rotation = options.Rotation,
                ViewId = options.ViewId
            });
			// Removes by Id rather than by reference, dropping every entry sharing that Id.
			data.AvailableGifts = data.AvailableGifts.Where(gift => gift.Id != giftToGive.Id).ToList();

            // Starts the daily cooldown that CheckDailyGift reads.
            if (giftToGive.IsDailyGift)
				data.LastFreeGiftTime = DateTime.Now;
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
	    }

	    public void OnFriendsGiftArrived(Gift gift)
	    {
	        // Only placed boxes count toward the limit, so available gifts can pile up beyond it.
	        if (data.Gifts.Count >= this.XmasConfig.GiftsLimit)
	            return;
			data.AvailableGifts.Add(gift);
			this.GiftAdded.Dispatch();
			ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

        }

	    /// <summary>
	    /// Gets gifts which can be collected with their view
	    /// </summary>
	    public List<GiftPlacingOptions> GetAllCollectedGifts()
	    {
	        // Builds fresh option objects, so callers get copies of the placed boxes' position,
	        // rotation and view id.
	        return this.data.Gifts.Select(gift => new GiftPlacingOptions(gift)).ToList();
	    }

	    public List<Gift> GetAvailableGifts()
	    {
	        return this.data.AvailableGifts.ToList();
	    }

	    #endregion
	}

	public class GiftRemoved : strange.extensions.signal.impl.Signal<GiftBox>
	{
	}

	public class GiftAdded : strange.extensions.signal.impl.Signal
	{
	}

    [SaveComponent("Xmas")]
    public class XmasSaveModel : IComponentSave
    {
        [JsonProperty("opened")] public int GiftsOpened { get; set; }
        [JsonProperty("last_gift")] public DateTime LastFreeGiftTime { get; set; }
        [JsonProperty("gifts_collected")] public List<GiftBox> Gifts { get; set; } = new List<GiftBox>();
        [JsonProperty("gifts_not_collected")] public List<Gift> AvailableGifts { get; set; } = new List<Gift>();

        /// <summary>
        /// Runs once, on first use of the type, registering the model with the save system.
        /// </summary>
        static XmasSaveModel()
        {
            GalraLio.MyGym.Logic.Core.Saves.SaveInjector.Register<XmasSaveModel>();
        }
    }

	public class GiftBox
	{
        [JsonProperty("view")] public int ViewId { get; set; }
        [JsonProperty("position")] public Vector3 Position { get; set; }
        [JsonProperty("rotation")] public Vector3 Rotation { get; set; }
	}

	public class Gift
	{
        [JsonProperty("is_daily_gift")] public bool IsDailyGift { get; set; }
        [JsonProperty("gift_time")] public DateTime GiftTime { get; set; }

        [JsonProperty("sender_name")] public string SenderName { get; set; }
        [JsonProperty("sender_id")] public string SenderId { get; set; }
        [JsonProperty("sender_network"),
         JsonConverter(typeof(StringEnumConverter))]
        public SocialNetworkType SocialNetwork { get; set; }

        /// <summary>
        /// Each new Gift gets a fresh Id; a deserialized one takes the saved value when present.
        /// </summary>
        [JsonProperty("id")] public Guid Id { get; set; } = Guid.NewGuid();
	}
}
