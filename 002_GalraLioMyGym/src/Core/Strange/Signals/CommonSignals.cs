/*
 * Declares the StrangeIoC signal types the game shares between systems. Each is an empty subclass
 * of Signal or Signal<...>, and its type parameters fix the payload that Dispatch passes to
 * listeners. Classes marked [Implements] are picked up by Strange's implicit binding scan; the
 * unmarked ones are left out of that scan. The file also holds two plain data holders used as
 * payloads or requests: GymLikeData and SupportRequest.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.Windows;
using strange.extensions.signal.impl;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements] public class EquipmentSelected : Signal<IEquipmentActor> { }

    [Implements] public class EquipmentDeselected : Signal<IEquipmentActor> { }

    /// <summary>
    /// Carries both the equipment info and the state it changed to, so listeners need no separate
    /// lookup.
    /// </summary>
    [Implements] public class EquipmentStateChanged : Signal<IEquipmentInfo, EquipmentState> { }

    public class ResetAccount : Signal<bool> { }

    [Implements] public class AchievementComplete : Signal { }

    [Implements] public class AchievementClaimed : Signal { }

    [Implements] public class RankUpdated : Signal<int> { }

    [Implements] public class DailyQuestsCountUpdated : Signal<int> { }

    [Implements] public class StyleUpdated : Signal { }

    [Implements] public class StorageUpdatedSignal : Signal { }

    [Implements] public class BackButtonClicked : Signal { }

    public class PerformingLoadingStep : Signal<LoadingStep> { }

    public class ShowSplash : Signal { }

    public class RemoveSplash : Signal { }

    public class InitialStartUpSequence : Signal { }

    public class UsualStartupSequence : Signal { }

    public class InitialTutorialsFinished : Signal { }

    public class SpecialOfferStateChanged : Signal<SpecialOfferBase, SpecialOfferState>
    {
    }

    [Implements] public class ExerciseSkipRequested : Signal<Person> { }
    
    [Implements] public class ExerciseSpeededUp : Signal<IPersonInfo, Equipment> { }

    public class LevelUpSignal : Signal<int> { }

    [Implements] public class LevelLoaded : Signal<int> { }

    [Implements] public class ExperienceChanged : Signal<int, int> { }

    [Implements] public class FitPointsUpdated : Signal<int> { }

    [Implements] public class AccountValueChanged : Signal<AccountChangedArgs> { }

    [Implements] public class VisitorQuestsUpdated : Signal<int, int> { }

    /// <summary>
    /// The constraints tie each quest logic type to its own data type. Every logic/data pair gets
    /// its own closed signal type and therefore its own set of listeners.
    /// </summary>
    public class QuestCompleted<TLogic, TData> : Signal<TLogic>
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData { }

    public class QuestClaimed<TLogic, TData> : Signal<TLogic>
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData { }

    public class QuestTimeRunOut<TLogic, TData> : Signal<TLogic>
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData { }

    public class DailyQuestReplaced : Signal<DailyQuest, DailyQuest> {}

    public class QuestSeen<TLogic, TData> : Signal<TLogic>
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData { }

    [Implements]
    public class TryToBuyDecorOrEquipSignal : Signal<EstateShopItem>
    {
    }

    [Implements]
    public class EquipDecorBought : Signal<Equipment>
    {
    }

    [Implements]
    public class TryToBuySportEquipSignal : Signal<EstateShopItem>
    {
    }

    /// <summary>
    /// The Action travels with the item to whichever listener handles the purchase request.
    /// </summary>
    [Implements]
    public class TryToBuyInAppItem : Signal<InAppItem, Action>
    {
    }

    [Implements]
    public class TryToBuyInGameOffer : Signal<SpecialOffer, Action>
    {
    }

    [Implements]
    public class TryToSkipSportResourceSignal : Signal<SportResourcesShopItemViewModel>
    {
    }

    [Implements]
    public class TryToBuySportResourceSignal : Signal<SportResourcesShopItemViewModel>
    {
    }
    
    [Implements]
    public class ItemBought : Signal<ShopItem>
    {
    }

    [Implements]
    public class NewItemsCountUpdated : Signal<int>
    {
    }

    [Implements]
    public class InAppTransactionSuccessful : Signal<InAppItem>
    {
    }

    public class InAppTransactionFailed : Signal<InAppItem>
    {
    }

    public class IapStoreInitComplete : Signal<bool>
    {
    }

    /// <summary>
    /// Reuses Unity IAP's Product and PurchaseFailureReason types, so the store's failure details
    /// reach listeners unchanged.
    /// </summary>
    public class PurchaseFailed : Signal<Product, PurchaseFailureReason>
    {
    }

    public class SocialNetworkStateChanged : Signal<SocialNetworkType, SocialNetworkState> { }

    public class SocialFriendsUpdated : Signal<List<Player>>{}

    public class FollowerChanged : Signal<Player>{}

    public class GymLiked : Signal<GymLikeData> { }

    public class FriendsExpired : Signal { }

    public class FixHelpRequested : Signal<int> { }

    public class FixHelpRequestShared : Signal { }
    
    public class FixHelpProvided : Signal<int> { }

    /// <summary>
    /// Immutable payload: both fields are readonly and can only be set by the constructor.
    /// </summary>
    public sealed class GymLikeData
    {
        public readonly int LikeCounter;
        public readonly Player LikedProfile;
        
        public GymLikeData(int likeCounter, Player likedProfile)
        {
            LikeCounter = likeCounter;
            LikedProfile = likedProfile;
        }
    }

    public class SupportRequest
    {

        public string Topic { get; set; }
        public string Message { get; set; }
        public Action Action { get; set; }

        /// <summary>
        /// This flag and IncludeApplicationVersion default to true unless an initializer sets them
        /// to false.
        /// </summary>
        public bool IncludeProfileId { get; set; } = true;
        
        public bool IncludeApplicationVersion { get; set; } = true;

        /// <summary>
        /// Each access builds a new instance, so a caller can change Action or the flags without
        /// affecting other users.
        /// </summary>
        public static SupportRequest SaveLoadingFailed => new SupportRequest
        {
            Topic = "Save parsing error",
            Message = "My game stopped at loading stage, please help me as soon as possible"
        };
    }

    public class GameSceneLoaded : Signal { }

    [Implements]
    public class AppStarted : Signal
    {
    }

    public class ReadyForSocialLogin : Signal { }

    /// <summary>
    /// The SaveType argument tells listeners which kind of save is being requested.
    /// </summary>
    public class SaveRequested : Signal<SaveType> { }

    public class TransactionalSaveRequested : Signal<Transaction> { }

    public class SwitchGameState : Signal<GameState> { }

    public class ChangeSaveBehaviour : Signal<SaveBehaviour, SaveBlockingContext>
    {
    }

    /// <summary>
    /// Pairs the built save data with the transaction it belongs to.
    /// </summary>
    public class SaveReady : Signal<SaveData, Transaction> { }

    [Implements]
    public class LogicComponentStartedSignal : Signal<LogicComponent>
    {
    }

    public class GameModeContextRemoved : Signal
    {
    }

    public class NewDayStarted : Signal<int>
    {
    }

    public class SaveLoaded : Signal<SaveData>
    {
    }

    public class GameStarted : Signal<bool>
    {
    }

    public class SwitchToAnotherGym : Signal<Player>
    {
    }

    public class RestoreMyGym : Signal
    {
    }

    public class TimerElapsed : Signal
    {
    }

    public class ReloadGameCompletely : Signal
    {
    }

    public class ReloadGym : Signal
    {
    }
}
