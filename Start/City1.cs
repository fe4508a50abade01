// The start program's part of the engine: the objects of scene "City1" that the game finds by type,
// name or tag (see Scenes.cs for the boot scene). Everything sits under "Game Context", so its views
// are injected by the gameplay context. Art is absent: only the objects and fields the code reads.
using BridgeBinder;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.MyGym.View.Rooms.FixedSizeRoom;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.DailyBonus;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.Trainers;
using GalraLio.MyGym.View.UI.Juice;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Offers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGym.Start
{
    public static partial class Scenes
    {
        public static void BuildCity1()
        {
            new GameObject("Active Scenarios");
            var context = Make<GameModeRoot>("Game Context").gameObject;

            var pivot = new GameObject("Camera Setup");
            pivot.transform.SetParent(context.transform, false);
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.SetActive(false);
            camera.transform.SetParent(pivot.transform, false);
            camera.AddComponent<Camera>();
            var controller = camera.AddComponent<CameraController>();
            Set(controller, "cameraSetupTransform", pivot.transform);
            controller.cameraZoom.zoomDistanceCurve = AnimationCurve.Linear(0, 30, 1, 10);
            controller.cameraZoom.zoomRotationCurve = AnimationCurve.Linear(0, 60, 1, 40);
            camera.SetActive(true);

            Child<Canvas>(context, "OverheadUI").gameObject.AddComponent<OverheadUIManager>();
            BuildRooms(context);
            BuildGui(context);
            Child<PresenterSpawner>(context, "Presenters");
        }

        /// <summary>The rooms the logic makes (RoomFactory: Club, City, SportClub, JuiceBar), Club first as the active one.</summary>
        private static void BuildRooms(GameObject context)
        {
            var root = new GameObject("_Rooms");
            root.transform.SetParent(context.transform, false);
            root.SetActive(false);
            var rooms = new[]
            {
                Room<BlockGridRoomView>(root, RoomType.Club, RoomExpandMode.BlockGrid, 3, 3),
                Room<FixedSizeRoomView>(root, RoomType.City, RoomExpandMode.Fixed, 60, 60),
                Room<FixedSizeRoomView>(root, RoomType.SportClub, RoomExpandMode.Fixed, 20, 20),
                Room<FixedSizeRoomView>(root, RoomType.JuiceBar, RoomExpandMode.Fixed, 10, 10),
            };
            root.AddComponent<GameObjectsArray>().array = rooms;
            root.SetActive(true);
        }

        private static GameObject Room<TView>(GameObject root, RoomType type, RoomExpandMode mode, int sizeX, int sizeY) where TView : RoomView
        {
            var go = new GameObject(type.ToString());
            go.transform.SetParent(root.transform, false);
            var conductor = go.AddComponent<RoomConductor>();
            var setup = new RoomSetupData(type.ToString());
            Set(setup, "roomType", type);
            setup.roomExpandMode = mode;
            Set(setup, "maxSizeX", sizeX);
            Set(setup, "maxSizeY", sizeY);
            Set(conductor, "roomSetupData", setup);
            go.AddComponent<TView>();
            return go;
        }

        private static void BuildGui(GameObject context)
        {
            var g = UiObject(context, "_GUIRoot");
            g.SetActive(false);
            g.AddComponent<Canvas>();
            var windows = UiObject(g, "Windows");
            var popups = UiObject(g, "Popups");
            Ui<HUD>(g, "HUD", "imgModalBkg:EventTrigger", "imgModalBkgConfirm", "imgModalBkgTutorial:EventTrigger", "sportsmenCout:Text");
            var confirm = Ui<ConfirmWnd>(g, "ConfirmWnd", "BucksIcon", "Bucks_Text:Text", "adIcon", "btnCancel:Button", "btnCancelText:Text",
                "btnConfirm:Button", "btnConfirmText:Text", "bucksIcon", "coinsIcon", "customIcon:Image", "description:Text",
                "expandIcon", "genericIcon", "header:Text", "icons", "levelInfo", "levelInfoText:Text", "needResources:UIGenericView",
                "object3d", "sellIcon", "sportsmenCoins", "storageIcon", "wallFloorIcon");
            Ui<ConfirmWithBucks>(g, "ConfirmWithBucks", "btnCancel:Button", "btnConfirm:Button", "btnShop:Button", "bucksPrice:Text",
                "header:Text", "res:Image+Text");
            Ui<DailyBonusView>(g, "DailyBonusView", "btnClose", "timer:ActiveText", "items");
            Ui<VisitorQuestsView>(g, "VisitorQuestsView", "TxtVisitorCount:Text", "items");
            Ui<LevelUpView>(g, "LevelUpView", "items");
            Ui<TutorialMsgView>(g, "TutorialMsgView", "blockRect", "customAvatar:Image", "hintLeft", "hintRight", "hintText:Text",
                "rect", "shadow", "textHint");
            Ui<BuyWithResourcesView>(g, "BuyWithResourcesView", "actionButtonPrefix:Text", "extraPrice", "header:Text", "priceTotal:Text");
            Ui<SportsmenView>(g, "SportsmenView", "count:Text", "items");
            Ui<SportLaneQuestView>(g, "SportLaneQuestView", "btnClose:Button", "buttonsPlaceholder", "characterTextBubble:Text",
                "claimButton:Button+LeanTweenTransform", "completeLabel", "cooldownQuestViewPanel",
                "cooldownResultDescription:Text", "helpButton:Button", "laneQuestTimer:Text", "laneQuestTimerPanel", "laneQuestsHeader:Text",
                "nextObjectivesRoot", "normalQuestViewPanel", "objectivesRoot", "questNamesRoot", "rewardsLabel", "rewardsRoot",
                "selectedQuestName:Text", "sequenceReward:Text", "sequenceRewardImage:Image", "sequenceRewardOn:CanvasGroup",
                "skipCooldownButton:Button", "skipCooldownCost:Text", "sliderProgress:Slider",
                "cooldownCostView:UIGenericView+CostViewSubList", "cooldownCostView/fitbucksCostPanel", "cooldownCostView/fitbucksCostText:Text",
                "cooldownCostView/goalReachedPanel", "cooldownCostView/itemCount:Outline+Text", "cooldownCostView/itemIcon:Image",
                "cooldownCostView/resourcesPanel", "cooldownCostView/timeText:Text", "cooldownCostView/timerPanel");
            Ui<SportsmenAgencyView>(g, "SportsmenAgencyView", "sell:UIGenericView+SportsmenAgencyViewListSell", "sell/itemsSell", "sell/items",
                "buy:UIGenericView+SportsmenAgencyViewListBuy", "buy/items", "buy/time:Text");
            Ui<SportsmanTrainingView>(g, "SportsmanTrainingView", "headerText:Text");
            Ui<RankAchievmentsView>(g, "RankAchievmentsView", "completed:Text", "items:UIGenericView+RankAchievmentsViewList", "rankName:Text");
            Ui<RankLvlUpView>(g, "RankLvlUpView", "claim:Button", "rank:Text", "reward:Text");
            Ui<UpgradeEquipmentView>(g, "UpgradeEquipmentView", "btnUpgrade:Button", "description:Text", "full", "icon:Image", "level:Text",
                "locked", "name:Text", "next", "nextCost:Text", "nextUnlockLevel:Text", "platinum:Text");
            Ui<SportClubLockedWindow>(g, "SportClubLockedWindow");
            Ui<JuiceBarLockedWindow>(g, "JuiceBarLockedWindow");
            Ui<SportAgencyLockedWindow>(g, "SportAgencyLockedWindow");
            Ui<MakeJuiceView>(g, "MakeJuiceView", "EmptyFrame", "Recepies", "btnStorageHud:Button", "flyJuice:Image", "itemsHolder",
                "orders:CanvasGroup", "storageBar:Slider", "storageText:Text",
                "recipe1:UIGenericView+JuiceRecipeItemView", "recipe1/attention", "recipe1/icon:Image+JuiceDragHandler",
                "order1:UIGenericView+MakeJuiceOrderItemView", "order1/btn:Button", "order1/btnSkip:Button", "order1/btnUnlock:Button",
                "order1/bucksIcon", "order1/icon:Image", "order1/orderArrow", "order1/txtSkipCost:Text", "order1/txtTimer:Text",
                "order1/txtUnlockPrice:Text", "details:UIGenericView+JuiceRecipeDetailsView", "details/txtInStorage:Text",
                "details/txtJuiceName:Text", "details/txtTime:Text");
            Ui<TrainersView>(g, "TrainersView", "items:UIGenericView+TrainersViewList", "items/item");
            Ui<ShopWindow>(g, "ShopWindow");
            Ui<SpecialOffersWindow>(g, "SpecialOffersWindow");
            Ui<TooltipView>(g, "TooltipView", "descriptionText:Text", "titleText:Text");
            var root = g.AddComponent<GUIRoot>();
            Set(root, "windowsParent", windows.transform);
            Set(root, "popupsParent", popups.transform);
            g.SetActive(true);
        }

        /// <summary>
        /// A UI view (RectTransforms throughout) with a UIGenericView and its parts, each given as
        /// "path/name:Type+Type"; a path reaches into a part made before (a sub-view's own parts).
        /// </summary>
        private static T Ui<T>(GameObject parent, string name, params string[] parts) where T : Component
        {
            var go = UiObject(parent, name);
            go.SetActive(false);
            go.AddComponent<UIGenericView>();
            foreach (var part in parts)
            {
                var split = part.Split(':');
                var node = go;
                foreach (var step in split[0].Split('/'))
                    node = node.transform.Find(step)?.gameObject ?? UiObject(node, step);
                foreach (var typeName in split.Length > 1 ? split[1].Split('+') : new string[0])
                    node.AddComponent(FindType(typeName));
            }
            var view = go.AddComponent<T>();
            go.SetActive(true);
            return view;
        }

        private static GameObject UiObject(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
