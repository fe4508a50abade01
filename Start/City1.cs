// The start program's part of the engine: the objects of scene "City1" that the game finds by type,
// name or tag (see Scenes.cs for the boot scene). Everything but the scene roots found by name sits
// under "Game Context", so its views are injected by the gameplay context. Art is absent: only the
// objects and fields the code reads, with blank prefabs where it instantiates one.
using System;
using System.Linq;
using BridgeBinder;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.Rooms.FixedSizeRoom;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.DailyBonus;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.MyGym.View.UI.HUD.ExerciseSelector;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;
using GalraLio.MyGym.View.UI.HUD.Skip;
using GalraLio.MyGym.View.UI.Juice;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components.Juice;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.Trainers;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Offers;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace MyGym.Start
{
    public static partial class Scenes
    {
        public static void BuildCity1()
        {
            new GameObject("Active Scenarios");
            var globalUi = UiObject(null, "Global UI"); // windows shown on the global UI go to "Global UI/Windows"
            globalUi.AddComponent<Canvas>();
            UiObject(globalUi, "Windows");
            var context = Make<GameModeRoot>("Game Context").gameObject;
            Child<GalraLio.MyGym.View.Actions.KeyListener>(context, "KeyListener"); // the back button and hot keys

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

            Child<Advertisements>(context, "Advertisements");
            var sound = new GameObject("Sound");
            sound.SetActive(false);
            sound.transform.SetParent(context.transform, false);
            for (var i = 0; i < 3; i++) sound.AddComponent<AudioSource>(); // Sound plays effects on three sources in turn
            Set(sound.AddComponent<Sound>(), "audioMixer", new AudioMixer());
            sound.SetActive(true);
            Child<Canvas>(context, "OverheadUI").gameObject.AddComponent<OverheadUIManager>();
            BuildRooms(context);
            BuildGui(context);
            BuildPresenters(context);
            Child<GalraLio.MyGym.View.UI.Utils.CancelButtonHandler>(context, "CancelButtonHandler"); // after GUIRoot, whose windows it reads
            // HUD buttons of the window jobs:
            { var list = ScriptableObject.CreateInstance<GameObjectsList>(); var actor = Prefab("Equipment", "MeshRenderer+DefaultEquipmentActor+TransformWorldPositionProvider"); actor.GetComponent<EquipmentActor>().size = new RoomCoordinates(1, 1); list.array = Enumerable.Repeat(actor, 256).ToArray(); var presenter = context.transform.Find("Presenters").GetComponent<PresentationEquipmentManagerBase>(); presenter.prefabsList = Enumerable.Repeat(list, 7).ToArray(); var icon = Prefab("EquipmentPlacementIcon", "OverheadUIIcon+EquipmentPlacementIcon", "placementConfirm:Button", "placementCancel:Button").GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon>(); icon.rightConfirmButton = Part<Button>(icon, "placementConfirm"); icon.rightCancelButton = Part<Button>(icon, "placementCancel"); if (presenter is PresentationEquipmentManagerGame game) game.equipmentPlacementIcon = new GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon.Holder { prefab = icon }; } // one blank actor for each bought equipment or decor (art absent), and the placement icon's confirm/cancel
            ((MVCSContext)context.GetComponent<GameModeRoot>().context).injectionBinder.GetInstance<GalraLio.MyGym.Core.Strange.Signals.GameStarted>().AddOnce(_ => UnityEngine.Object.FindObjectsOfType<RoomView>().First(r => r.name == "Club").RoomZoneTriggerEnter()); // the camera starts in the Club's zone trigger (physics' part): the shop's purchases transfer to the active Club
            { var w = UnityEngine.Object.FindObjectOfType<ShopWindow>(); const string vm = "GalraLio.MyGym.View.UI.Windows."; Parts(w.gameObject, "btnEquipment:Button+EventBinding", "items:CollectionBinding", "templates/item:Template", "templates/item/btnBuy:Button+EventBinding"); Set(Part<UnityWeld.Binding.EventBinding>(w, "btnEquipment"), "viewModelMethodName", vm + "ShopWindowViewModel.ShowEquipment"); Set(Part<UnityWeld.Binding.EventBinding>(w, "templates/item/btnBuy"), "viewModelMethodName", vm + "EquipmentShopItemViewModel.OnBuyClicked"); foreach (var e in w.GetComponentsInChildren<UnityWeld.Binding.EventBinding>(true)) Set(e, "viewEventName", "UnityEngine.UI.Button.onClick"); var c = Part<UnityWeld.Binding.CollectionBinding>(w, "items"); Set(c, "viewModelPropertyName", vm + "ShopWindowViewModel.CurrentItems"); Set(c, "templatesRoot", w.transform.Find("templates").gameObject); w.transform.Find("templates").gameObject.SetActive(false); } // the shop's equipment tab and item list
            { var hud = UnityEngine.Object.FindObjectOfType<HUD>(); Parts(hud.gameObject, "bank:Button+CurrencyHudButton"); Set(Part<HudElement>(hud, "bank"), "currency", GalraLio.MyGym.Logic.Currencies.CurrencyType.FitBucks); }
            { var hud = UnityEngine.Object.FindObjectOfType<HUD>(); Parts(hud.gameObject, "shop:Button+ShopHudButton", "shop/newItems"); var b = Part<HudElement>(hud, "shop"); Set(b, "newItemsObject", b.transform.Find("newItems").gameObject); }
            Set(Child<Button>(UnityEngine.Object.FindObjectOfType<HUD>().gameObject, "settings").gameObject.AddComponent<GalraLio.MyGym.View.UI.HUD.Elements.Buttons.SimpleHudWindowOpener>(), "windowType", typeof(GalraLio.MyGym.View.UI.WindowTypes.Settings).FullName); // opens Settings
            { var hud = UnityEngine.Object.FindObjectOfType<HUD>(); Parts(hud.gameObject, "dailyQuests:Button+DailyQuestsHudButton", "dailyQuests/badge/count:Text"); var b = Part<HudElement>(hud, "dailyQuests"); Set(b, "questsCount", Part<Text>(b, "badge/count")); }
            { var hud = UnityEngine.Object.FindObjectOfType<HUD>(); Parts(hud.gameObject, "storage:Button+StorageHudButton", "storage/count:Text", "storage/slider:Slider"); var b = Part<HudElement>(hud, "storage"); Set(b, "count", Part<Text>(b, "count")); Set(b, "slider", Part<Slider>(b, "slider")); }
            // In the scene these buttons stand in the HUD before it wakes, shown in the own gym's club view; the HUD's
            // element list is collected again to hold them. Daily quests open from level 3 (DailyQuestSettings.startLevel).
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                foreach (var (name, minLevel) in new[] { ("bank", 0), ("settings", 0), ("storage", 0), ("dailyQuests", 3), ("shop", 0) })
                {
                    var element = Part<HudElement>(hud, name);
                    Set(element, "gameModes", GameMode.Main);
                    Set(element, "hudModes", HUDMode.Club);
                    Set(element, "minLevel", minLevel);
                }
                Set(hud, "elements", hud.GetComponentsInChildren<HudElement>(true).ToList());
            }
        }

        /// <summary>
        /// The presenters' object. Presenters whose serialized settings the code reads are placed here with them,
        /// disabled, so they start when the spawner adds the others (after the logic guard listens); the spawner
        /// adds the rest.
        /// </summary>
        private static void BuildPresenters(GameObject context)
        {
            var go = new GameObject("Presenters");
            go.transform.SetParent(context.transform, false);
            go.SetActive(false);
            var main = ((MVCSContext)Context.firstContext).injectionBinder.GetInstance<Game>().IsInMainMode;
            var characters = main
                ? go.AddComponent<PresentationCharacterManagerGame>()
                : (PresentationCharacterManagerBase)go.AddComponent<PresentationCharacterManagerDemo>();
            Set(characters, "CharactersSetupDataSet", ScriptableObject.CreateInstance<CharactersSetupDataSet>());
            if (characters is PresentationCharacterManagerGame)
            {
                var icon = Prefab("JuicerOrderIcon", "OverheadUIIcon+JuicerOrderIcon", "drop:JuiceDropHandler", "drag:JuiceOrderDragHandler")
                    .GetComponent<JuicerOrderIcon>();
                icon.dropHandler = Part<JuiceDropHandler>(icon, "drop");
                icon.dragHandler = Part<JuiceOrderDragHandler>(icon, "drag");
                Set(characters, "juicerOrderIcon", new JuicerOrderIcon.Holder { prefab = icon });
            }
            var equipment = main
                ? go.AddComponent<PresentationEquipmentManagerGame>()
                : (PresentationEquipmentManagerBase)go.AddComponent<PresentationEquipmentManagerDemo>();
            equipment.repairPrefabs = new RepairPrefab[0];
            equipment.deliveryPrefabs = new DeliveryPrefab[0];
            equipment.prefabsList = new GameObjectsList[0];
            characters.enabled = equipment.enabled = false;
            go.AddComponent<PresenterSpawner>();
            go.SetActive(true);
        }

        /// <summary>The rooms the logic makes (RoomFactory: Club, City, SportClub, JuiceBar), Club first as the active one.</summary>
        private static void BuildRooms(GameObject context)
        {
            var root = new GameObject("_Rooms");
            root.transform.SetParent(context.transform, false);
            root.SetActive(false);
            var rooms = new[]
            {
                Room<FixedSizeRoomView>(root, RoomType.Club, RoomExpandMode.BlockGrid, 3, 3),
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
            if (type == RoomType.Club) StaticEquipment(go, "Plant_static", 101);
            go.AddComponent<TView>();
            return go;
        }

        /// <summary>
        /// A static (scene-placed, not editable) equipment actor: the equipment logic needs at least one in the
        /// rooms. Equipment actors are of a concrete EquipmentActor subclass, the first one found.
        /// </summary>
        private static void StaticEquipment(GameObject room, string name, int estateType)
        {
            var actorType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.IsSubclassOf(typeof(EquipmentActor)) && !t.IsAbstract);
            if (actorType == null)
            {
                Debug.LogWarning("[Start] no concrete EquipmentActor type: the rooms get no static equipment");
                return;
            }
            var go = new GameObject(name);
            go.transform.SetParent(room.transform, false);
            var actor = (EquipmentActor)go.AddComponent(actorType);
            actor.estateType = estateType;
            actor.editable = false;
        }

        private static void BuildGui(GameObject context)
        {
            var g = UiObject(context, "_GUIRoot");
            g.SetActive(false);
            g.AddComponent<Canvas>();
            var windows = UiObject(g, "Windows");
            var popups = UiObject(g, "Popups");
            BuildHud(g);
            var confirm = Ui<ConfirmWnd>(g, "ConfirmWnd", "BucksIcon", "Bucks_Text:Text", "adIcon", "btnCancel:Button", "btnCancelText:Text",
                "btnConfirm:Button", "btnConfirmText:Text", "bucksIcon", "coinsIcon", "customIcon:Image", "description:Text",
                "expandIcon", "genericIcon", "header:Text", "icons", "levelInfo", "levelInfoText:Text", "needResources:UIGenericView",
                "object3d", "sellIcon", "sportsmenCoins", "storageIcon", "wallFloorIcon", "currencies:CurrenciesListView");
            Set(confirm, "currencies", Part<GalraLio.MyGym.View.UI.Components.CurrenciesListView>(confirm, "currencies"));
            confirm.wallFloorPrefab = Prefab("WallFloor", "ShopScrollViewItemWallFloor");
            Ui<ConfirmWithBucks>(g, "ConfirmWithBucks", "btnCancel:Button", "btnConfirm:Button", "btnShop:Button", "bucksPrice:Text",
                "header:Text", "res:Image+Text");
            Ui<DailyBonusView>(g, "DailyBonusView", "btnClose", "timer:ActiveText", "scroll:ScrollRect", "scroll/items:GridLayoutGroup");
            var visitorQuests = Ui<VisitorQuestsView>(g, "VisitorQuestsView", "TxtVisitorCount:Text", "scroll:ScrollRect", "scroll/items:GridLayoutGroup");
            var levelUp = Ui<LevelUpView>(g, "LevelUpView", "scroll:ScrollRect", "scroll/items:GridLayoutGroup", "btnDouble:Image+Button", "btnCollect:Button", "btnClosed:Button");
            foreach (var button in new[] { "Double", "Collect", "Closed" })
                Set(levelUp, "_btn" + button, Part<Button>(levelUp, "btn" + button));
            Ui<TutorialMsgView>(g, "TutorialMsgView", "blockRect", "customAvatar:Image", "hintLeft", "hintRight", "hintText:Text",
                "rect", "shadow", "textHint");
            visitorQuests.itemPrefab = Prefab("VisitorQuest", "UIGenericView+VisitorQuestsViewItem", "NextVisitorState", "NextVisitorStyleText:Text",
                "NormalReward:UIGenericView+QuestRewardView", "NormalSelected", "NormalState", "NormalTask:Image", "NormalVisitorNameText:Text",
                "TimeSkipButton:Button", "TimeSkipButtonAmountText:Text", "TimeSkipButtonIcon", "TimeState", "TimeTimerText:Text");
            Ui<BuyWithResourcesView>(g, "BuyWithResourcesView", "actionButtonPrefix:Text", "extraPrice", "header:Text", "priceTotal:Text", "btnBuy:Button", "expandStorage:UIGenericView", "expandStorage/from:Text", "expandStorage/to:Text", "expandStorage/diff:Text", "expandStorage/description:Text", "costView:UIGenericView+CostViewSubList", "costView/timerPanel", "costView/timeText:Text", "costView/resourcesPanel", "costView/resourcesPanel/item:UIGenericView+CostViewSubListItem", "costView/resourcesPanel/item/itemIcon:Image", "costView/resourcesPanel/item/itemCount:Outline+Text", "costView/resourcesPanel/item/goalReachedPanel", "costView/resourcesPanel/item/fitbucksCostPanel", "costView/resourcesPanel/item/fitbucksCostText:Text");
            Ui<SportsmenView>(g, "SportsmenView", "count:Text", "btnIncCapacity:Button", "btnSell:Button", "scroll:ScrollRect", "scroll/items:GridLayoutGroup");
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
                "buy:UIGenericView+SportsmenAgencyViewListBuy", "buy/items", "buy/time:Text", "tabBtn_sell:Button", "tabBtn_buy:Button");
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
                "details/txtJuiceName:Text", "details/txtTime:Text", "details/bg/Ingredient/Icon:Image", "details/bg/Ingredient/count:Text",
                "orders/drop:JuiceDropHandler");
            Ui<TrainersView>(g, "TrainersView", "items:UIGenericView+TrainersViewList", "items/item");
            Ui<ShopWindow>(g, "ShopWindow", ":ShopWindowViewModel");
            Ui<SpecialOffersWindow>(g, "SpecialOffersWindow", ":SpecialOffersViewModel");
            Ui<TooltipView>(g, "TooltipView", "descriptionText:Text", "titleText:Text");
            var root = g.AddComponent<GUIRoot>();
            Set(root, "windowsParent", windows.transform);
            Set(root, "popupsParent", popups.transform);
            g.SetActive(true);
        }

        /// <summary>
        /// A UI view (RectTransforms throughout) with a UIGenericView and its parts, each given as
        /// "path/name:Type+Type"; a path reaches into a part made before (a sub-view's own parts), and
        /// ":Type" puts components on the view's object itself.
        /// </summary>
        private static T Ui<T>(GameObject parent, string name, params string[] parts) where T : Component
        {
            var go = UiObject(parent, name);
            go.SetActive(false);
            go.AddComponent<UIGenericView>();
            Parts(go, parts);
            var view = go.AddComponent<T>();
            go.SetActive(true);
            return view;
        }

        /// <summary>The HUD with its panels (set as its serialized fields) and the HUD elements the code gets by type.</summary>
        private static void BuildHud(GameObject g)
        {
            var hud = Ui<HUD>(g, "HUD", "imgModalBkg:EventTrigger", "imgModalBkgConfirm", "imgModalBkgTutorial:EventTrigger", "sportsmenCout:Text",
                "btnBack:Button",
                "personPanel:UIGenericView+HUDPersonPanel", "personPanel/visitor:Image+UIGenericView+HUDVisitorPanel",
                "personPanel/visitor/Task1:UIGenericView+HUDVisitorPanelIcon", "personPanel/visitor/Task2:UIGenericView+HUDVisitorPanelIcon",
                "personPanel/visitor/Task3:UIGenericView+HUDVisitorPanelIcon", "personPanel/visitor/btnAssignTrainer:Button",
                "personPanel/visitor/btnClaim:Button", "personPanel/visitor/btnKick:Button", "personPanel/visitor/btnNotTrainerWithSkill:Button",
                "personPanel/visitor/btnTrainerNotAvailable:Button", "personPanel/visitor/personName:Text", "personPanel/visitor/portrait",
                "personPanel/visitor/reward:UIGenericView+QuestRewardView", "personPanel/visitor/workingWithTrainer",
                "personPanel/trainer:Image+UIGenericView+HUDTrainerPanel", "personPanel/trainer/btnInfo:Button", "personPanel/trainer/btnLvlUp:Button",
                "personPanel/trainer/btnTrainers:Button", "personPanel/trainer/clientsHolder", "personPanel/trainer/expProgress:Slider",
                "personPanel/trainer/expTxt:Text", "personPanel/trainer/level:LeanTweenTransform+Text", "personPanel/trainer/personName:Text",
                "personPanel/trainer/portrait", "personPanel/trainer/clientsHolder/TrainerClientSlot_0:UIGenericView+TrainerClientInfoView",
                "personPanel/trainer/clientsHolder/TrainerClientSlot_1:UIGenericView+TrainerClientInfoView",
                "personPanel/trainer/clientsHolder/TrainerClientSlot_2:UIGenericView+TrainerClientInfoView",
                "personPanel/trainer/clientsHolder/TrainerClientSlot_3:UIGenericView+TrainerClientInfoView",
                "sportsmanPanel:UIGenericView+SportsmanPanel", "sportsmanPanel/icon:Image", "sportsmanPanel/txtName:Text",
                "exerciseSelector:UIGenericView+ExerciseSelectorPanel", "exerciseSelector/SelectClientMessage:Text",
                "exerciseSelector/WorkstationName:Text", "exerciseSelector/UpgradeButton:UIGenericView+UpgradeEquipmentIcon",
                "exerciseSelector/UpgradeButton/Button:Button+UIGenericViewItem", "exerciseSelector/UpgradeButton/LevelRequired:Text",
                "exerciseSelector/UpgradeButton/Stars:StarsIcon", "exerciseSelector/UpgradeButton/UpgradeAvailable",
                "exerciseSelector/UpgradeButton/UpgradeFull", "exerciseSelector/UpgradeButton/UpgradeLocked",
                "skipPanel:UIGenericView+SkipIcon+SkipPanel", "skipPanel/SkipBtn:Button+LeanTweenTransform", "skipPanel/FitBucksIcon:Image",
                "skipPanel/AdvertisementIcon:Image", "skipPanel/Duration:Slider", "skipPanel/ActivityName:Text",
                "friends:Button+FriendsHudButton", "sportClub:Button+SportClubHudButton", "sportClub/badge", "sportClub/time:Text+ActiveText",
                "juiceBar:Button+JuiceBarHudButton", "juiceBar/badge", "juiceBar/time:Text+ActiveText",
                "achievements:Button+AchievementsHudButton", "achievements/counterObject", "achievements/counterObject/counter:Text");
            for (var i = 1; i <= 3; i++)
            {
                var e = "exerciseSelector/Exercise" + i;
                Parts(hud.gameObject, e + ":UIGenericView+ExerciseSelectorIcon", e + "/Button:Button+UIGenericViewItem", e + "/Duration:Text",
                    e + "/ExerciseIcon:Image", e + "/ExerciseLevelIcon:Image", e + "/HideButton:Button+UIGenericViewItem", e + "/Stars:StarsIcon",
                    e + "/StatsGrid:StatsGrid");
            }
            foreach (var button in new[] { "sportClub", "juiceBar" })
            {
                var element = Part<HudElement>(hud, button);
                Set(element, "badge", element.transform.Find("badge").gameObject);
                Set(element, button == "sportClub" ? "time" : "activeText", Part<ActiveText>(element, "time"));
            }
            var achievements = Part<HudElement>(hud, "achievements");
            Set(achievements, "counterObject", achievements.transform.Find("counterObject").gameObject);
            Set(achievements, "counter", Part<Text>(achievements, "counterObject/counter"));
            hud.btnBack = Part<Button>(hud, "btnBack");
            hud.personPanel = Part<HUDPersonPanel>(hud, "personPanel");
            hud.sportsmanPanel = Part<SportsmanPanel>(hud, "sportsmanPanel");
            hud.exerciseSelectorPanel = Part<ExerciseSelectorPanel>(hud, "exerciseSelector");
            hud.skipPanel = Part<SkipPanel>(hud, "skipPanel");
        }

        private static T Part<T>(Component view, string path) where T : Component => view.transform.Find(path).GetComponent<T>();

        /// <summary>
        /// A prefab (kept out of the scene) with a RectTransform and components given by short name; further
        /// arguments are its parts as in Ui.
        /// </summary>
        private static GameObject Prefab(string name, string components, params string[] parts)
        {
            var go = GameObject.CreatePrefab(name);
            go.AddComponent<RectTransform>();
            foreach (var typeName in components.Split('+')) go.AddComponent(FindType(typeName));
            Parts(go, parts);
            return go;
        }

        private static void Parts(GameObject go, params string[] parts)
        {
            foreach (var part in parts)
            {
                var split = part.Split(':');
                var node = go;
                if (split[0].Length > 0) // an empty name: components of the object itself
                    foreach (var step in split[0].Split('/'))
                        node = node.transform.Find(step)?.gameObject ?? UiObject(node, step);
                foreach (var typeName in split.Length > 1 ? split[1].Split('+') : new string[0])
                    node.AddComponent(FindType(typeName));
            }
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
