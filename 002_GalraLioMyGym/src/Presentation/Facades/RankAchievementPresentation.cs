/*
 * Turns rank achievement tasks into list rows and keeps the achievements window filled.
 * `RankAchievementTaskFormatter` wraps one task and, on every property read, derives its title,
 * subtitle, step text, progress fraction, hint and icon from the task's current data.
 * `PresentationRankAchievements` resolves the sport club room in Start, because the formatter
 * needs it for room icons. When the view is shown, `ShowUpdateView` builds a formatter per task,
 * copies its values into the matching list item, and then scrolls to the first completed but
 * unclaimed item after the frame ends. The first refresh also advances the rank and syncs
 * achievements before reading tasks.
 */
using System;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Achievements.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms.LinearExpandRoom;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using UnityEngine;
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Presentation.Openers;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Presentation.Facades
{
    public class RankAchievementTaskFormatter
    {
        /// <summary>
        /// Read on every property access, so the strings and progress always reflect the task's
        /// state at the moment of reading.
        /// </summary>
        private Logic.Achievements.LogicRankAchievementsTask task;
        /// <summary>
        /// Supplies `expandAvailableIcons` for `OpenSportRoom` tasks in `GetIcon`.
        /// </summary>
        LinearExpandRoomView sportRoom;

        public string title
        {
            get { return GetTitle(); }
        }

        public string subTitle
        {
            get { return GetSubTitle(); }
        }

        public string steps
        {
            get { return GetSteps(); }
        }

        public float progress
        {
            get { return GetProgress(); }
        }

        /// <summary>
        /// Reuses the title, so the hint header and the row header come from the same "Header" key.
        /// </summary>
        public string hintTitle
        {
            get { return title; }
        }

        public string hintDesc
        {
            get { return GetHint(); }
        }

        public Sprite icon
        {
            get { return GetIcon(); }
        }

        public RankAchievementTaskFormatter(Logic.Achievements.LogicRankAchievementsTask task, LinearExpandRoomView sportRoom)
        {
            this.task = task; 
            this.sportRoom = sportRoom;
        }

        /// <summary>
        /// Builds "current/goal" text. For example, an Iteration task with goal 5 and 3 steps done
        /// gives "3/5". A completed task gives "5/5" whatever its counter says. `OpenSportRoom` and
        /// a goal of 0 give empty text.
        /// </summary>
        string GetSteps()
        {
            if (task.type == RankAchievementType.OpenSportRoom)
                return "";
            
            int current = 0;
            int goal = task.data.task.goal;
            if (goal == 0)
                return string.Empty;

            if (task.completed)
                return goal + "/" + goal;

            // Iteration tasks count the steps stored in the task data; every other type asks the
            // task for its current level.
            if (task.data.type == RankAchievementsTaskData.TaskType.Iteration)
            {
                current = task.data.stepsCompleted;
            }
            else
            {
                current = task.GetCurrentLevel();
            }

            return current + "/" + goal;
        }

        /// <summary>
        /// Completed tasks report 1 before the `OpenSportRoom` check, so a finished room task shows
        /// a full bar. An unfinished room task shows 0. Other tasks use current/goal, so 3 of 5
        /// gives 0.6.
        /// </summary>
        float GetProgress()
        {
            if (task.completed)
                return 1f;

            if (task.type == RankAchievementType.OpenSportRoom)
                return 0f;

            if (task.data.type == RankAchievementsTaskData.TaskType.Iteration)
            {
               return  (float)task.data.stepsCompleted / (float)task.data.task.goal;
            }
            else
            {
                return (float)task.GetCurrentLevel() / (float)task.data.task.goal ;
            }
        }

        /// <summary>
        /// For `OpenSportRoom` the goal holds the room number. Only rooms 2 and 3 have localization
        /// keys; any other number logs an error and falls back to "Room #n".
        /// </summary>
        string LocalizedRoomName()
        {
            if (task.data.task.goal == 2)
                return Data.Loc.Get("unlockSportClubRoom2Header");

            if (task.data.task.goal == 3)
                return Data.Loc.Get("unlockSportClubRoom3Header");

            Debug.LogError("No localization name for sport room " + task.data.task.goal);
            return "Room #" + task.data.task.goal;
        }

        public string GetTitle()
        {
            // The key is the enum name plus "Header", so `BuyEquip` looks up "BuyEquipHeader".
            return Data.Loc.Get(task.type + "Header");
        }

        /// <summary>
        /// Loads the "&lt;type&gt;Message" template and fills its placeholders in a way chosen by
        /// the task type. If anything inside the try throws, the unformatted template is returned
        /// instead.
        /// </summary>
        public string GetSubTitle()
        {
            var localization = task.type + "Message";
            var result = Data.Loc.Get(localization);

            try
            {
                switch (task.type)
                {
                    case RankAchievementType.OpenSportRoom:
                        return string.Format( result, LocalizedRoomName());
                    case RankAchievementType.BuyEquip:
                        // `{0}` is the goal count and `{1}` is the equipment name, found by using
                        // the task id as an estate type key.
                        return string.Format(result, task.data.task.goal, LocalizedEquipName(task.id));
                    case RankAchievementType.MakeJuice:
                        // The task parameter is converted to a storable type, and that type's
                        // display name fills `{1}`.
                        return string.Format(result, task.data.task.goal, Logic.Storables.Storable.Name(Logic.Storables.Storable.AsStorableType(task.parameter)));
                    case RankAchievementType.HarvestFruits:
                        return string.Format(result, task.data.task.goal, Logic.Storables.Storable.Name(Logic.Storables.Storable.AsStorableType(task.parameter)));
                    case RankAchievementType.BuyTree:
                        // The task id indexes `fruitTrees`, and the tree's name completes the
                        // "JuiceBarFruitTree_" key.
                        return string.Format(result, Data.Loc.Get("JuiceBarFruitTree_" + Data.DataTables.instance.fruitTrees[task.id].name));
                }
                // Other types are formatted only when the template contains a brace, with the goal
                // as `{0}`. Plain text templates pass through untouched.
                if (result.Contains("{"))
                {
                    return string.Format(result, task.data.task.goal);
                }
                else
                {
                    return result;
                }

            }
            catch (Exception)
            {
                // Any exception from the lookups or from `string.Format` (for example, a template
                // whose placeholders don't match the arguments) lands here, so the row still gets
                // readable text.
                return result;
            }
        }

        /// <summary>
        /// Looks up the estate type by id. An unknown id logs an error and returns the id as text.
        /// </summary>
        public string LocalizedEquipName(int id)
        {
            var equips = Data.DataTables.instance.estateTypes;
            if (equips.ContainsKey(id))
            {
                return Data.Loc.Get(equips[id].locNameId);
            }
            else
            {
                Debug.LogError("LocalizedEquipName wrong id " + id);
                return id.ToString();
            }
        }

        /// <summary>
        /// Returns the recipe's localized name when `idx` is below the array length, and "WRONG
        /// IDX" otherwise.
        /// </summary>
        string LocalizedJuiceName(int idx)
        {
            if (Data.DataTables.instance.juiceRecipes.Length > idx)
            {
                return Data.Loc.Get(Data.DataTables.instance.juiceRecipes[idx].loc_id);
            }
            return "WRONG IDX";

        }


        /// <summary>
        /// Reads the type from `task.data.task.type`. Five types have their own hint key; every
        /// other type shares "GeneralAchievementHint".
        /// </summary>
        private string  GetHint()
        {
            if (task.data.task.type == RankAchievementType.OpenSportClub)
                return Data.Loc.Get("OpenSportClubHint");
            if (task.data.task.type == RankAchievementType.BuySportsmen)
                return Data.Loc.Get("BuySportsmenHint");
            if (task.data.task.type == RankAchievementType.SellSportsmen)
                return Data.Loc.Get("SellSportsmenHint");
            if (task.data.task.type == RankAchievementType.ReachStyle)
                return Data.Loc.Get("ReachStyleHint");
            if (task.data.task.type == RankAchievementType.WatchAd)
                return Data.Loc.Get("WatchAdHint");
            return Data.Loc.Get("GeneralAchievementHint");
        }

        /// <summary>
        /// Room tasks take an icon from the sport room, and storable-based tasks take the icon of
        /// their parameter's storable type. `CompleteJuiceQuest` uses the apple juice icon. Every
        /// other type indexes the GUI icon list by the enum's integer value and gets null past the
        /// end of the list.
        /// </summary>
        private Sprite GetIcon()
        {
            switch (task.type)
            {
                case RankAchievementType.OpenSportRoom:
                {
                    var icons = sportRoom.expandAvailableIcons;
                    // The goal is a room number counted from 1, so goal 2 picks `icons[1]`.
                    int idx = task.data.task.goal - 1;
                    if (idx < icons.Length)
                    {
                        return icons[idx];
                    }
                    return null;
                }
                case RankAchievementType.BuyEquip:
                case RankAchievementType.MakeJuice:
                case RankAchievementType.HarvestFruits:
                    return Storable.GetIcon(Storable.AsStorableType(task.parameter));
                case RankAchievementType.CompleteJuiceQuest:
                    return Storable.GetIcon(Storable.OfType<Logic.JuiceBar.AppleJuice>());
            }
            var items = SingletonResource<GUICollections>.instance.rankAchievementIconList.items;
            if ((int) task.type < items.Length)
                return items[((int)task.type)].sprite;
            return null;

        }
    }

    public class PresentationRankAchievements : BasePresenter<PresentationRankAchievements, LogicRankAchievements>
    {
        [Inject]
        public Logic.Tutorial.LogicTutorial LogicTutorial { get; set; }

        /// <summary>
        /// Makes the rank advance, layout pass and achievement sync run only on the first
        /// `UpdateView`.
        /// </summary>
        private bool firstLaunch = true;

        private RankAchievmentsView view;

        public override void Subscribe(LogicRankAchievements logic)
        {
            base.Subscribe(logic);
            // The level-up popup's claim button calls straight into the logic.
            gui.rankLvlUp.OnClaim = logic.OnClaimLevelUp;
        }

        protected override void Awake()
        {
            base.Awake();
            
            // The HUD button only moves the camera to the HQ here; filling the list happens
            // through the view's show callback.
            gui.hud.Get<AchievementsHudButton>().Clicked += MoveToHQandShowView;
            view = gui.rankAchievements;
            // The view calls back when it fills content on show, which triggers the refresh and
            // the scroll.
            view.OnUpdateContentOnShow_Callback = ShowUpdateView;
        }

        private LinearExpandRoomView sportRoom;

        protected override void Start()
        {
            base.Start();
            // Expects a `RoomsPresenterGame` on the same GameObject. The sport club room's view
            // must be found before any formatter is built in `UpdateView`.
            var roomsPresenter = GetComponent<RoomsPresenterGame>();
            sportRoom = roomsPresenter.GetRoom(Rooms.ID.SportClub).RoomConductor.gameObject
                    .GetComponent<LinearExpandRoomView>();
        }

        /// <summary>
        /// Lets other code push changes only while the window is open; a hidden window is refreshed
        /// on its next show.
        /// </summary>
        public void UpdateIfVisible()
        {
            if (view.isVisible)
            {
                UpdateView();
            }
        }

        private void MoveToHQandShowView( )
        {
            
            // Finds the first active `HqOpener` in the scene and centres the camera on its
            // position.
            var hqOpener = UnityEngine.Object.FindObjectOfType<HqOpener>();
            var cameraControlelr = CameraController.instance;
            // Starts a non-interruptible move to the HQ at zoom 0.75, then calls `CenterCameraOn`
            // with the same position.
            cameraControlelr.Animate(new CameraMovement{Position = hqOpener.transform.position, 
                Interruptable = false,
                Zoom = 0.75f}, false);
            cameraControlelr.CenterCameraOn(hqOpener.transform.position);

            // A missing `view.hq` is only logged; the camera move has already been issued.
            if (view.hq == null)
            {
                Debug.LogError("PresentationRankAchievements view.hq = null");
            }
        }

        /// <summary>
        /// The refresh must come first because it sets `firstUnclaimedItem`, which the coroutine
        /// reads.
        /// </summary>
        void ShowUpdateView()
        {
            UpdateView();
            StartCoroutine(CenterOnUnclaimed());
        }

        System.Collections.IEnumerator CenterOnUnclaimed()
        {
            // Waits until the end of the frame, so the scroll runs after the list was updated this
            // frame.
            yield return new WaitForEndOfFrame();
            if (firstUnclaimedItem != null)
            {
                view.CenterScrollToItem(firstUnclaimedItem);
            }
        }

        /// <summary>
        /// Item of the first completed, unclaimed task in list order, or null when there is none.
        /// It is rebuilt by every `UpdateView`.
        /// </summary>
        private RectTransform firstUnclaimedItem;

        private void UpdateView()
        {
            if (firstLaunch)
            {
                firstLaunch = false;
                // Advancing the rank and syncing come before `logic.tasks` is read, so the list
                // shows the rank's current tasks.
                logic.GoNextRunkIfNecessary();
                StartCoroutine(UglyHackFixLayout());
                logic.SyncAllAchievements();
            }
            var tasks = logic.tasks;
            // Resizes the list to the task count, so `listItems[i]` exists for every index in the
            // loop.
            view.list.UpdateItemsCount(tasks.Count);
            var listItems = view.list.items;
            view.completedRatio = logic.completedRatio;
            view.rankName = logic.rankName;

            firstUnclaimedItem = null;
            
            for (int i = 0; i < tasks.Count; i++)
            {
                LogicRankAchievementsTask task = tasks[i];
                RankAchievmentsViewListItem item = listItems[i];

                // A new formatter per task on each refresh; it holds no state beyond the task and
                // the room.
                var formatter = new RankAchievementTaskFormatter(task, sportRoom);

                item.idx = i;
                item.title = formatter.title;
                item.subTitle = formatter.subTitle;
                item.hint.title = formatter.hintTitle;
                item.hint.desc = formatter.hintDesc;
                item.icon = formatter.icon;
                item.reward = task.reward;

                if (!task.claimed)
                {
                    // `claimOn` is cleared here and then set to `task.completed`, so the claim
                    // button appears only for finished, unclaimed tasks.
                    item.claimOn = false;
                    item.progressOn = true;
                    item.completedOn = false;
                    item.steps = formatter.steps;
                    item.progress = formatter.progress;
                    item.claimOn = task.completed;
                    item.OnClaim_Callback = logic.OnClaim;
                    // Only the first match is kept, which makes the scroll target the topmost
                    // claimable row.
                    if (firstUnclaimedItem == null && task.completed)
                    {
                        firstUnclaimedItem = item.transform as RectTransform;
                    }
                } else
                {
                    // Claimed rows always show the completed state. A claimed task that isn't
                    // completed is logged but displayed the same way.
                    if (task.completedAndClaimed)
                    {
                        item.claimOn = false;
                        item.progressOn = false;
                        item.completedOn = true;
                    }
                    else
                    {
                        Debug.LogError("IMPOSIBRU: Achievement item claimed but not completed");
                        item.claimOn = false;
                        item.progressOn = false;
                        item.completedOn = true;
                    }
                }
            }
        }

        /// <summary>
        /// Defers the view's layout pass until the end of the first refresh's frame.
        /// </summary>
        System.Collections.IEnumerator UglyHackFixLayout()
        {
            yield return new WaitForEndOfFrame();
            view.UglyHackFixLayout();
        }

        /// <summary>
        /// Opens the level-up popup, then sets the reward and rank it displays.
        /// </summary>
        public void RankLevelUp(int reward, int rank)
        {
            gui.rankLvlUp.Show();
            gui.rankLvlUp.reward = reward;
            gui.rankLvlUp.rank = rank;
        }
    }
}
