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
            // the shaking overhead icon of a juicer whose order the storage can fill, tapped by button btnShakingIcon
            {
                var c = context.transform.Find("Presenters").GetComponent<PresentationCharacterManagerBase>();
                var icon = Prefab("ShakingIcon", "OverheadUIIcon+SingleActionAnimatedIcon", "btnShakingIcon:Button")
                    .GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionAnimatedIcon>();
                icon.button = Part<Button>(icon, "btnShakingIcon");
                Set(c, "CharacterOverheadAnimatedIconPrefab", icon);
            }
            // the juicer's order bubble: its reward view, which the order fills in
            {
                var c = context.transform.Find("Presenters").GetComponent<PresentationCharacterManagerGame>();
                if (c != null)
                {
                    var holder = (JuicerOrderIcon.Holder)typeof(PresentationCharacterManagerGame)
                        .GetField("juicerOrderIcon", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .GetValue(c);
                    Parts((holder.instance != null ? holder.instance : holder.prefab).gameObject, "reward:UIGenericView+QuestRewardView");
                }
            }
            // the UI's camera: the canvas is centred on its view, a UI unit a pixel; a dragged interior item's point is read
            // through it
            {
                var go = new GameObject("UI Camera");
                go.transform.SetParent(context.transform, false);
                go.transform.position = new Vector3(0, 0, -10);
                var cam = go.AddComponent<Camera>();
                cam.orthographic = true;
                cam.orthographicSize = Screen.height / 2f;
                Set(UnityEngine.Object.FindObjectOfType<CameraController>(), "uiCamera", cam);
                Part<GUIRoot>(context.transform, "_GUIRoot").UICamera = cam;
            }
            // the shop's interior button: paints the gym's floor and walls
            {
                var w = UnityEngine.Object.FindObjectOfType<ShopWindow>();
                Parts(w.gameObject, "btnCustomize:Button+EventBinding");
                var e = Part<UnityWeld.Binding.EventBinding>(w, "btnCustomize");
                Set(e, "viewModelMethodName", "GalraLio.MyGym.View.UI.Windows.ShopWindowViewModel.SwitchToCustomize");
                Set(e, "viewEventName", "UnityEngine.UI.Button.onClick");
            }
            // the sport club's sportsmen button: opens the list of own sportsmen by grade (a tap on item_N selects the next one
            // of that grade, a training one shows its skip panel; the camera centres it at the HUD's focus point a quarter from
            // the right)
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "sportsmen:Button+SimpleHudWindowOpener");
                var b = Part<HudElement>(hud, "sportsmen");
                Set(b, "windowType", typeof(GalraLio.MyGym.View.UI.WindowTypes.SportsmansList).FullName);
                Set(b, "gameModes", GameMode.Main);
                Set(b, "hudModes", HUDMode.SportClub);
                hud.focusPointRight025 = Child<RectTransform>(hud.gameObject, "focusPointRight025");
                Part<SportsmenView>(context.transform, "_GUIRoot/SportsmenView").itemPrefab = Prefab("SportsmenItem",
                    "Button+UIGenericView+SportsmenViewItem", "selected", "txtName:Text", "timeIcon", "icon:Image");
            }
            // the juice bar's stool: placed in the scene, where a juicer sits and orders, and its tray point (named as the
            // stool) where the served drink stands
            {
                var go = new GameObject("JuiceStool_static");
                go.SetActive(false);
                go.transform.SetParent(UnityEngine.Object.FindObjectsOfType<RoomConductor>().First(r => r.name == "JuiceBar").transform, false);
                foreach (var c in new[] { "MeshRenderer", "TransformWorldPositionProvider" })
                {
                    go.AddComponent(FindType(c));
                }
                var a = (EquipmentActor)go.AddComponent(FindType("DefaultEquipmentActor"));
                a.estateType = 301;
                a.editable = false;
                a.size = new RoomCoordinates(1, 1);
                go.SetActive(true);
                var trays = new GameObject("_JuiceTrays");
                trays.transform.SetParent(go.transform.parent, false);
                new GameObject(go.name).transform.SetParent(trays.transform, false);
            }
            // the juice bar's zones where juicers appear (beside the stool), enter, walk and leave, and its fill-up with juicers
            // while a stool is free, as the scene's room setup does
            {
                var room = UnityEngine.Object.FindObjectsOfType<RoomConductor>().First(r => r.name == "JuiceBar");
                Set(room.RoomSetupDataInfo, "autoFillUpRoomLimit", 1);
                RoomZone Zone(string name, float x, float y, float size) =>
                    new RoomZone { name = name, type = RoomZone.ZoneType.Rect, position = new Vector2(x, y), size = new Vector2(size, size) };
                room.zones = (room.zones ?? new RoomZone[0])
                    .Concat(new[] { Zone("juicer_spawn", 1, 1, 1), Zone("juicer_despawn", 1, 1, 1), Zone("juicer_lobby", 1, 1, 1), Zone("_room", 5, 5, 8) })
                    .ToArray();
            }
            // the Club's block-grid parts: the blocks' root, the floor canvas (tiles painted on it) with the floor and wall
            // selection borders, the expand sign on a locked block beside the open ones (a tap asks to expand there), the floor
            // collider of an open block, and the wall piece of a border with one paintable sector, each as big as a block
            // (0.3: 3 cells of 0.1) (art absent)
            {
                var club = UnityEngine.Object.FindObjectsOfType<GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView>().First(r => r.name == "Club");
                new GameObject("_Blocks").transform.SetParent(club.transform, false);
                var canvas = Child<Canvas>(club.gameObject, "FloorCanvas");
                foreach (var border in new[] { "FloorSelectionBorder", "WallSelectionBorder" })
                {
                    var go = new GameObject(border);
                    go.SetActive(false);
                    go.transform.SetParent(canvas.transform, false);
                    Set(go.AddComponent(FindType(border)), "root", go.transform);
                    go.SetActive(true);
                }
                var sign = Prefab("ExpandSign", "BoxCollider+PointerEventsRouter+UnblockableCell", "preview")
                    .GetComponent<GalraLio.MyGym.View.Rooms.BlockGridRoom.UnblockableCell>();
                Set(sign, "squarePrefab", Prefab("ExpandSquare", "MeshRenderer"));
                Set(sign, "arrowPrefab", Prefab("ExpandArrow", "MeshRenderer"));
                Set(sign, "previewRoot", sign.transform.Find("preview").gameObject);
                var wall = Prefab("Wall", "WallPart", "sector:SpriteRenderer+TiledSpriteRenderer+BoxCollider+WallSector")
                    .GetComponent<GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls.WallPart>();
                var floor = Prefab("FloorCollider", "BoxCollider");
                foreach (var box in new[] { sign.gameObject, floor, wall.gameObject })
                {
                    box.GetComponentInChildren<BoxCollider>(true).size = new Vector3(0.3f, box == wall.gameObject ? 0.3f : 0f, 0.3f);
                }
                foreach (var (field, value) in new (string, object)[]
                {
                    ("floorCanvas", canvas),
                    ("floorCollider", floor),
                    ("UnblockableCellPrefab", sign),
                    ("wallParts", new[] { new GalraLio.Shared.Utils.WallPrefab { border = GalraLio.Shared.Utils.BorderType.Full, prefab = wall } }),
                    ("forbiddenBorders", new GalraLio.MyGym.View.Rooms.BlockGridRoom.BorderSectorInfo[0])
                })
                {
                    Set(club, field, value);
                }
            }
            // the buy window's header of a gym expansion: the new size and the style it adds
            Parts(context.transform.Find("_GUIRoot/BuyWithResourcesView").gameObject, "expandGym:UIGenericView", "expandGym/newSize:Text",
                "expandGym/newStyle:Text", "expandGym/expandNewGymSize:Text", "expandGym/expandStyleReward:Text");
            // the icon over equipment a friend has fixed: the helper's avatar, tapped by button btnFixed to confirm the fix
            {
                var icon = Prefab("FixedEquipIcon", "OverheadUIIcon+FixedEquipIcon", "btnFixed:Button", "avatar:Image")
                    .GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.FixedEquipIcon>();
                icon.button = Part<Button>(icon, "btnFixed");
                icon.avatarImage = Part<Image>(icon, "avatar");
                Set(context.transform.Find("Presenters").GetComponent<PresentationEquipmentManagerBase>(), "fixedEquipIconPrefab", icon);
            }
            // the repair progress over a friend's equipment that asked for help, shown while visiting
            Parts(UnityEngine.Object.FindObjectOfType<HUD>().gameObject, "friendRepair:FriendRepairPanelViewModel+FriendRepairPanel");
            // the camera centring on a selected sport machine enters the sport club's zone trigger (physics' part): the sport
            // club becomes the active room
            ((GalraLio.MyGym.Presentation.Providers.IEquipmentInteractionProvider)UnityEngine.Object
                .FindObjectOfType<GalraLio.MyGym.Presentation.Facades.PresentationEquipmentManagerBase>()).onEquipmentSelected += (id, info) =>
            {
                if (info.roomName == RoomType.SportClub)
                {
                    UnityEngine.Object.FindObjectsOfType<RoomView>().First(r => r.name == "SportClub").RoomZoneTriggerEnter();
                }
            };
            // the HUD's focus point at a quarter from the left: the camera centres a selected sport machine there
            {
                var hud = Part<HUD>(context.transform, "_GUIRoot/HUD");
                hud.focusPointLeft025 = Child<RectTransform>(hud.gameObject, "focusPointLeft025");
            }
            // the lane quest board in the sport club (tagged as the presenter looks it up): a tap opens the lane quests
            {
                var b = Child<Button>(context, "sportLaneQuestBoard");
                b.gameObject.tag = "SportLaneQuestBoard";
                b.onClick.AddListener(Part<SportLaneQuestView>(context.transform, "_GUIRoot/SportLaneQuestView").ShowByCityClick);
            }
            // the Club's trainer zones: where a new trainer arrives, leaves and first stands
            {
                var club = UnityEngine.Object.FindObjectsOfType<RoomConductor>().First(r => r.name == "Club");
                club.zones = (club.zones ?? new RoomZone[0])
                    .Concat(new[] { "trainer_spawn", "trainer_despawn", "trainer_lobby" }
                        .Select((n, i) => new RoomZone { name = n, type = RoomZone.ZoneType.Rect,
                            position = new Vector2(i == 2 ? 3 : 0, i == 2 ? 3 : 8), size = new Vector2(1, 1) }))
                    .ToArray();
            }
            // the sport club's sportsman zones: spawn, quick spawn, despawn, lobby, idle
            {
                var room = UnityEngine.Object.FindObjectsOfType<RoomConductor>().First(r => r.name == "SportClub");
                room.zones = (room.zones ?? new RoomZone[0])
                    .Concat(new[] { "sportsman_spawn", "sportsman_spawn_quick", "sportsman_despawn", "sportsman_lobby", "sportsman_idle" }
                        .Select((n, i) => new RoomZone { name = n, type = RoomZone.ZoneType.Rect, position = new Vector2(2 + i, 2), size = new Vector2(1, 1) }))
                    .ToArray();
            }
            // the agency's lists: own sportsmen (tap sends one to a sell slot), sell slots (btnSell, btnClaim, btnUnlock), buy
            // slots (btnBuy)
            {
                var v = Part<SportsmenAgencyView>(context.transform, "_GUIRoot/SportsmenAgencyView");
                v.itemPrefab = Prefab("AgencySportsman", "Button+UIGenericView+SportsmenViewItem", "selected", "txtName:Text", "timeIcon", "icon:Image");
                Part<SportsmenAgencyViewListSell>(v, "sell").itemPrefab = Prefab("AgencySellSlot", "UIGenericView+SportsmenAgencyViewItemSell", "empty",
                    "locked:UIGenericView", "locked/btnUnlock:Button", "locked/price:Text", "sell:UIGenericView", "sell/btnSell:Button",
                    "sell/btnClaim:Button", "sell/price:Text", "sell/imgTimer", "sell/isSold", "sell/icon:Image");
                Parts(v.gameObject, "sell:ScrollRect", "sell/items:GridLayoutGroup");
                Part<SportsmenAgencyViewListBuy>(v, "buy").itemPrefab = Prefab("AgencyBuySlot", "UIGenericView+SportsmenAgencyViewItemBuy", "icon:Image",
                    "name:Text", "count:Text", "buyCoinsIcon", "buyBucksIcon", "price:Text", "sold", "btnBuy:Button");
            }
            // the sport agency building: a tap opens the agency (or its locked window)
            {
                var go = new GameObject("sportAgency");
                go.SetActive(false);
                go.transform.SetParent(context.transform, false);
                go.AddComponent<UnityEngine.EventSystems.EventTrigger>();
                go.AddComponent<GalraLio.MyGym.Presentation.Openers.SportAgencyOpener>();
                go.SetActive(true);
            }
            // the level-up window: its level, reward row, video label, the scroll lock, and the unlock/reward cell (expand,
            // capacity, coins, resources, icon, wall/floor)
            {
                var v = Part<LevelUpView>(context.transform, "_GUIRoot/LevelUpView");
                Parts(v.gameObject, ":ScrollListLocker", "level:Text", "btnDouble/text:Text", "rewards");
                Set(v, "_levelTextfield", Part<Text>(v, "level"));
                Set(v, "_doubleCollectTextfield", Part<Text>(v, "btnDouble/text"));
                Set(v, "_resourceContainer", v.transform.Find("rewards"));
                Set(v, "locker", v.GetComponent<GalraLio.View.UI.Utils.ScrollListLocker>());
                var item = Prefab("LevelUpUnlock", "UIGenericView+LevelUpUnlockItem", "icon:Image", "new", "Expand", "Capacity", "Coins",
                    "Coins/CoinsTxt:Text", "Resources:Image", "Resources/count:Text");
                var u = item.GetComponent<LevelUpUnlockItem>();
                Set(u, "_image", Part<Image>(u, "icon"));
                Set(u, "_newLabel", u.transform.Find("new").gameObject);
                Set(u, "_wallFloorItemPrefab", Prefab("LevelUpWallFloor", "ShopScrollViewItemWallFloor"));
                v.itemPrefab = item;
            }
            // the HUD's style bar: the Club's style level and points
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "style:StyleHudSlider", "style/level:Text", "style/slider:Slider", "style/representation:Text");
                var bar = Part<HudElement>(hud, "style");
                foreach (var part in new[] { "level", "representation" })
                {
                    Set(bar, part, Part<Text>(bar, part));
                }
                Set(bar, "slider", Part<Slider>(bar, "slider"));
            }
            // the juice bar: its fruit trees (blank actors named as in fruitTrees), the spot of its ready-juice cloud, and its
            // presenter placed with its settings after the rooms' one it reads on waking (tree icon tapped by button
            // btnFruitTree, the cloud by btnJuiceCloud; no drink art)
            {
                var presenters = context.transform.Find("Presenters").gameObject;
                var room = UnityEngine.Object.FindObjectsOfType<RoomConductor>().First(r => r.name == "JuiceBar");
                foreach (var name in new[] { "treeApple", "treeBanana", "treeOrange" })
                {
                    Child<FruitTreeActor>(room.gameObject, name);
                }
                Child<GalraLio.MyGym.View.UI.HUD.Elements.Actions.JuiceCloud>(room.gameObject, "JuiceCloud");
                if (presenters.GetComponent<PresentationCharacterManagerGame>() != null)
                {
                    presenters.SetActive(false);
                    presenters.AddComponent<RoomsPresenterGame>().enabled = false;
                    var p = presenters.AddComponent<PresentationJuiceBarGame>();
                    var icon = Prefab("FruitTreeIcon", "OverheadUIIcon+SingleActionIcon", "btnFruitTree:Button")
                        .GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>();
                    icon.button = Part<Button>(icon, "btnFruitTree");
                    Set(p, "fruitTreeOverheadIconPrefab", icon);
                    var cloud = Prefab("JuiceCloudIcon", "OverheadUIIcon+BarJuiceCloudView", "btnJuiceCloud:Button")
                        .GetComponent<GalraLio.MyGym.View.UI.HUD.Elements.Actions.BarJuiceCloudView>();
                    cloud.btn = Part<Button>(cloud, "btnJuiceCloud");
                    Set(p, "juiceCloudView", new GalraLio.MyGym.View.UI.HUD.Elements.Actions.BarJuiceCloudView.Holder { prefab = cloud });
                    var drinks = ScriptableObject.CreateInstance<GalraLio.MyGym.Presentation.JuiceBarDrinkPrefabs>();
                    drinks.array = new GalraLio.MyGym.Presentation.JuiceBarDrinkPrefabs.JuiceDrinkPrefab[0];
                    Set(p, "juiceDrinks", drinks);
                    p.enabled = false;
                    presenters.SetActive(true);
                }
            }
            // the home button of a visit, shown only there (so not in the element list below): back to the own gym
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "back:Button+BackHudButton", "back/usual:Image", "back/home:Image");
                var b = Part<HudElement>(hud, "back");
                Set(b, "usualImage", Part<Image>(b, "usual"));
                Set(b, "homeImage", Part<Image>(b, "home"));
                Set(b, "gameModes", GameMode.Room);
                Set(b, "hudModes", HUDMode.Club);
            }
            // the trainers' HUD button and the roster's slot (hire, info, four client slots)
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "trainers:Button+TrainersHudButton");
                var view = context.transform.Find("_GUIRoot/TrainersView");
                var item = "items/item/";
                var parts = new System.Collections.Generic.List<string>
                {
                    item + "btnHire:Button", item + "hirePrice:Text", item + "hirePriceIcon:Image", item + "info", item + "hire",
                    item + "locked", item + "name:Text", item + "level:Text", item + "expTxt:Text", item + "expProgress:Slider",
                    item + "levelUnlock:Text", item + "btnInfo:Button", item + "btnAssign:Button", item + "btnLvlUp:Button", item + "btnFull",
                    item + "btnSkillTooLow", item + "portraitInfo", item + "portraitHire", item + "clientsHolder"
                };
                for (var i = 0; i < 4; i++)
                {
                    var slot = item + "clientsHolder/TrainerClientSlot_" + i;
                    parts.AddRange(new[]
                    {
                        slot + "/locked", slot + "/empty", slot + "/inProgress", slot + "/done", slot + "/lvlUnlock:Text", slot + "/task1",
                        slot + "/task2", slot + "/task3", slot + "/taskDone1", slot + "/taskDone2", slot + "/taskDone3",
                        slot + ":UIGenericView+TrainerClientInfoView"
                    });
                }
                parts.Add("items/item:UIGenericView+TrainersViewItem");
                Parts(view.gameObject, parts.ToArray());
            }
            // the four shortage slots of the pay-with-bucks dialog
            {
                var c = context.transform.Find("_GUIRoot/ConfirmWithBucks").gameObject;
                for (var i = 0; i < 4; i++)
                {
                    Parts(c, $"res{i}", $"res{i}/res{i}_icon:Image", $"res{i}/res{i}_text:Text");
                }
            }
            // the offerwall HUD button, shown while its placement has content
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "offerWall:Button+OfferWallHudButton");
                Set(Part<HudElement>(hud, "offerWall"), "placement", "offerwall");
            }
            // the sport club's rowing machine: placed in the scene, locked until bought in the shop
            {
                var go = new GameObject("RowingMachine_static");
                go.SetActive(false);
                go.transform.SetParent(UnityEngine.Object.FindObjectsOfType<RoomConductor>().First(r => r.name == "SportClub").transform, false);
                foreach (var c in new[] { "MeshRenderer", "TransformWorldPositionProvider" })
                {
                    go.AddComponent(FindType(c));
                }
                var a = (EquipmentActor)go.AddComponent(FindType("DefaultEquipmentActor"));
                a.estateType = 201;
                a.editable = false;
                a.initiallyLocked = true;
                a.size = new RoomCoordinates(1, 1);
                go.SetActive(true);
            }
            // the shop's decor and sport tabs and their items' buy (and skip) buttons
            {
                var w = UnityEngine.Object.FindObjectOfType<ShopWindow>();
                const string vm = "GalraLio.MyGym.View.UI.Windows.";
                foreach (var (button, method) in new[]
                {
                    ("btnDecor", "ShopWindowViewModel.ShowDecor"),
                    ("btnSportEquipment", "ShopWindowViewModel.ShowSportEquipment"),
                    ("btnSportResources", "ShopWindowViewModel.ShowSportResources"),
                    ("templates/item/btnBuyDecor", "DecorShopItemViewModel.OnBuyClicked"),
                    ("templates/item/btnBuySport", "SportEquipmentShopItemViewModel.OnBuyClicked"),
                    ("templates/item/btnBuyResource", "SportResourcesShopItemViewModel.OnBuyClicked"),
                    ("templates/item/btnSkipResource", "SportResourcesShopItemViewModel.OnSkipClicked")
                })
                {
                    Parts(w.gameObject, button + ":Button+EventBinding");
                    Set(Part<UnityWeld.Binding.EventBinding>(w, button), "viewModelMethodName", vm + method);
                    Set(Part<UnityWeld.Binding.EventBinding>(w, button), "viewEventName", "UnityEngine.UI.Button.onClick");
                }
            }
            // the visited gym owner's panel, shown (and its likes read) only in a visit, so not in the element list below:
            // follow / unfollow, like
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                var go = UiObject(hud.gameObject, "gymOwner");
                go.SetActive(false);
                Parts(go, ":GymOwnerViewModel+GymOwnerHudElement", "btnFollow:Button+EventBinding", "btnUnfollow:Button+EventBinding",
                    "likes:LikesPanelViewModel", "likes/btnLike:Button+EventBinding");
                var o = go.GetComponent<HudElement>();
                Set(o, "gameModes", GameMode.Room);
                Set(o, "hudModes", HUDMode.Club);
                foreach (var (b, m) in new[]
                {
                    ("btnFollow", "GymOwnerViewModel.Follow"),
                    ("btnUnfollow", "GymOwnerViewModel.Unfollow"),
                    ("likes/btnLike", "LikesPanelViewModel.Like")
                })
                {
                    var e = Part<UnityWeld.Binding.EventBinding>(o, b);
                    Set(e, "viewModelMethodName", "GalraLio.MyGym.View.UI.HUD.Elements." + m);
                    Set(e, "viewEventName", "UnityEngine.UI.Button.onClick");
                }
            }
            // the camera's tuning (half zoom, 20 from the ground), the player's gestures on it, and the global view from 25 on
            {
                var c = UnityEngine.Object.FindObjectOfType<CameraController>();
                c.cameraMove.smoothness = 10;
                c.cameraMove.moveMultiplier = 1;
                c.cameraZoom.zoomMultiplier = 2;
                Set(c, "cameraMovementRadius", 40f);
                c.TryUpdateZoom(0.5f, InputOrigin.AutoMove);
                c.gameObject.AddComponent<CameraTouchInput>();
                Set(c.gameObject.AddComponent<GlobalViewSwitcher>(), "distanceToEnableGlobalView", 25f);
            }
            // the gym's sign in the global view, tapped by button gymSign: the camera flies to the gym
            {
                const string gv = "GalraLio.MyGym.View.UI.GlobalView.";
                var sign = Prefab("GymZoneSign", "OverheadUIIcon+ZoneSignViewModel+ZoneSign", "gymSign:Button+EventBinding");
                Set(sign.GetComponent<GalraLio.MyGym.View.UI.GlobalView.ZoneSign>(), "icons",
                    new System.Collections.Generic.List<GalraLio.MyGym.View.UI.GlobalView.ZoneIcon>
                    {
                        new GalraLio.MyGym.View.UI.GlobalView.ZoneIcon { Zone = GalraLio.MyGym.View.UI.GlobalView.GameZone.Gym }
                    });
                var e = Part<UnityWeld.Binding.EventBinding>(sign.transform, "gymSign");
                Set(e, "viewModelMethodName", gv + "ZoneSignViewModel.OnSignClicked");
                Set(e, "viewEventName", "UnityEngine.UI.Button.onClick");
                var go = new GameObject("GymZoneAnchor");
                go.SetActive(false);
                go.transform.SetParent(context.transform, false);
                go.transform.position = new Vector3(5, 0, 5);
                var a = go.AddComponent<GalraLio.MyGym.View.UI.GlobalView.ZoneSignAnchor>();
                Set(a, "signPrefab", sign.GetComponent<GalraLio.MyGym.View.UI.GlobalView.ZoneSign>());
                Set(a, "gameZone", GalraLio.MyGym.View.UI.GlobalView.GameZone.Gym);
                go.SetActive(true);
            }
            // the special offers window's generic offer view: buy and close
            {
                const string vm = "GalraLio.MyGym.View.UI.Windows.Offers.OfferViewModel.";
                var offer = Prefab("GenericOffer", "OfferViewModel", "btnBuy:Button+EventBinding", "btnClose:Button+EventBinding");
                Set(Part<UnityWeld.Binding.EventBinding>(offer.transform, "btnBuy"), "viewModelMethodName", vm + "Buy");
                Set(Part<UnityWeld.Binding.EventBinding>(offer.transform, "btnClose"), "viewModelMethodName", vm + "Close");
                foreach (var e in offer.GetComponentsInChildren<UnityWeld.Binding.EventBinding>(true))
                {
                    Set(e, "viewEventName", "UnityEngine.UI.Button.onClick");
                }
                var window = context.transform.Find("_GUIRoot/SpecialOffersWindow").GetComponent<SpecialOffersViewModel>();
                Set(window, "genericOfferPrefab", offer.GetComponent<OfferViewModel>());
                Set(window, "customOfferPrefabs", new System.Collections.Generic.List<strange.extensions.mediation.impl.View>());
            }
            // the special offers HUD button, shown while a generic offer is active
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "offers:Button+SpecialOfferHudButton", "offers/timer:Text");
                Set(Part<HudElement>(hud, "offers"), "timer", Part<Text>(hud, "offers/timer"));
            }
            // the Club's zones where visitors appear, queue, wait, walk about and leave
            {
                var club = UnityEngine.Object.FindObjectsOfType<RoomConductor>().First(r => r.name == "Club");
                RoomZone Zone(string name, float x, float y, float size) =>
                    new RoomZone { name = name, type = RoomZone.ZoneType.Rect, position = new Vector2(x, y), size = new Vector2(size, size) };
                club.zones = (club.zones ?? new RoomZone[0])
                    .Concat(new[]
                    {
                        Zone("visitor_spawn", 0, 7, 1), Zone("visitor_despawn", 0, 7, 1), Zone("queue_0", 1, 5, 1), Zone("queue_1", 1, 4, 1),
                        Zone("_room", 7, 7, 12)
                    })
                    .Concat(club.zones != null && club.zones.Any(z => z.name == "visitor_lobby") ? new RoomZone[0] : new[] { Zone("visitor_lobby", 2, 2, 2) })
                    .ToArray();
            }
            // the juice bar's locked window text
            {
                var w = Part<JuiceBarLockedWindow>(context.transform, "_GUIRoot/JuiceBarLockedWindow");
                Parts(w.gameObject, "description:Text");
                Set(w, "description", Part<Text>(w, "description"));
            }
            // the HQ building: a tap opens the HQ window; the rank achievements' list item with its claim button, the
            // list's scroll
            {
                var go = new GameObject("hq");
                go.SetActive(false);
                go.transform.SetParent(context.transform, false);
                new GameObject("OverheadPos").transform.SetParent(go.transform, false);
                go.AddComponent<UnityEngine.EventSystems.EventTrigger>();
                var icon = Prefab("HqIcon", "OverheadUIIcon+Button+GenericOverheadIcon", "icon:Image")
                    .GetComponent<GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon>();
                Set(go.AddComponent<GalraLio.MyGym.Presentation.Openers.HqOpener>(), "_iconHolder",
                    new GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon.Holder { prefab = icon });
                go.SetActive(true);
                Part<RankAchievmentsViewList>(context.transform.Find("_GUIRoot"), "RankAchievmentsView/items").itemPrefab = Prefab("RankAchievement",
                    "UIGenericView+RankAchievmentsViewListItem", "hint:UIHintBehaviour", "txtTitle:Text", "txtSubTitle:Text", "txtSteps:Text",
                    "progress:Slider", "icon:Image", "reward:Text", "btnClaim:Button", "bigBtnClaim:Button", "completed", "dbg");
                {
                    var v = context.transform.Find("_GUIRoot/RankAchievmentsView").gameObject;
                    Parts(v, "scroll:ScrollRect");
                    v.GetComponentInChildren<ScrollRect>().content = (RectTransform)v.transform.Find("items");
                }
            }
            // the juice bar in the city: a tap opens the juice window, or its locked window
            {
                var b = Child<Button>(context, "juiceBarCity");
                b.onClick.AddListener(Part<MakeJuiceView>(context.transform, "_GUIRoot/MakeJuiceView").ShowByCityClick);
                b.onClick.AddListener(Part<JuiceBarLockedWindow>(context.transform, "_GUIRoot/JuiceBarLockedWindow").ShowByCityClick);
            }
            // blank character actors (art absent): trainers, and every other person; their overhead icons, tapped by button
            // btnVisitorIcon/btnClientIcon, their hints and the selection cursor
            {
                var characters = context.transform.Find("Presenters").GetComponent<PresentationCharacterManagerBase>();
                var set = ScriptableObject.CreateInstance<CharactersSetupDataSet>();
                set.charactersSetupData = new[]
                {
                    new CharacterSetupData
                    {
                        characterTypeKey = new CharacterTypeKey { typeName = "PersonTrainer" },
                        characterPrefab = Prefab("Trainer", "NavMeshAgent+Animator+NavigationController+CharacterTrainerActor")
                    },
                    new CharacterSetupData { characterPrefab = Prefab("Character", "NavMeshAgent+Animator+NavigationController+CharacterVisitorActor") }
                };
                Set(characters, "CharactersSetupDataSet", set);
                Set(characters, "runtimeCharacterSetupData", CharacterSetupDataExctractor.ToRuntimeFrom(set.charactersSetupData));
                characters.ActorSettings = ScriptableObject.CreateInstance<GalraLio.MyGym.View.Actors.Settings.CharacterActorSettings>();
                foreach (var (field, name, type) in new[]
                {
                    ("CharacterOverheadIconPrefab", "VisitorIcon", "SingleActionIcon"),
                    ("CharTrainClientOverheadIconPrefab", "ClientIcon", "SingleActionIcon"),
                    ("CharacterOverheadFadingIconPrefab", "FadingIcon", "AnimatedActionIcon")
                })
                {
                    var icon = Prefab(name, "OverheadUIIcon+" + type, "btn" + name + ":Button")
                        .GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>();
                    icon.button = Part<Button>(icon, "btn" + name);
                    if (icon is GalraLio.MyGym.View.UI.OverheadUI.Components.AnimatedActionIcon a)
                    {
                        a.content = icon.GetComponent<RectTransform>();
                    }
                    Set(characters, field, icon);
                }
                {
                    var hint = Prefab("HintIcon", "OverheadUIIcon+HintTextIcon", "txtHint:Text")
                        .GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.HintTextIcon>();
                    hint.txtHint = Part<Text>(hint, "txtHint");
                    Set(characters, "HintTextIconPrefab", hint);
                }
                if (characters is PresentationCharacterManagerGame)
                {
                    var cursor = new GameObject("SelectionCursor");
                    cursor.SetActive(false);
                    cursor.transform.SetParent(characters.transform, false);
                    cursor.AddComponent<RememberParent>();
                    Set(characters, "instancedCursors", new[] { cursor });
                }
            }
            // the icon over a trainer that refuses (no free equipment for its client), tapped by button btnTrainerIcon to try
            // again
            {
                var icon = Prefab("TrainerIcon", "OverheadUIIcon+SingleActionIcon", "btnTrainerIcon:Button")
                    .GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>();
                icon.button = Part<Button>(icon, "btnTrainerIcon");
                context.transform.Find("Presenters").gameObject.AddComponent<TrainersPresenterIcon>().icon = icon;
            }
            // the exercise selector's stat icons (shown when equipment is selected)
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                for (var i = 1; i <= 3; i++)
                {
                    foreach (var stat in new[] { "Stat1", "Stat2" })
                    {
                        Parts(hud.gameObject, $"exerciseSelector/Exercise{i}/StatsGrid:UIGenericView",
                            $"exerciseSelector/Exercise{i}/StatsGrid/{stat}:UIGenericView+StatIcon",
                            $"exerciseSelector/Exercise{i}/StatsGrid/{stat}/StatIcon:Image", $"exerciseSelector/Exercise{i}/StatsGrid/{stat}/StatAmount:Text");
                    }
                }
            }
            // the running scenarios' root sits in the gameplay context, which injects the tutorials run under it
            GameObject.Find("Active Scenarios").transform.SetParent(context.transform, false);
            // the rooms' zones: the Club's visitor lobby, where careerists are spawned
            foreach (var c in UnityEngine.Object.FindObjectsOfType<RoomConductor>())
            {
                c.zones = c.zones ?? (c.name == "Club"
                    ? new[] { new RoomZone { name = "visitor_lobby", type = RoomZone.ZoneType.Rect, position = new Vector2(2, 2), size = new Vector2(2, 2) } }
                    : new RoomZone[0]);
            }
            // the mailbox city object: a tap opens the news
            {
                var go = new GameObject("mailbox");
                go.SetActive(false);
                go.transform.SetParent(context.transform, false);
                new GameObject("OverheadPos").transform.SetParent(go.transform, false);
                go.AddComponent<Animator>();
                go.AddComponent<UnityEngine.EventSystems.EventTrigger>();
                var icon = Prefab("MailboxIcon", "OverheadUIIcon+Button+GenericOverheadIcon", "icon:Image")
                    .GetComponent<GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon>();
                Set(go.AddComponent<GalraLio.MyGym.View.News.MailboxCityObject>(), "iconHolder",
                    new GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon.Holder { prefab = icon });
                go.AddComponent<GalraLio.MyGym.Presentation.Openers.NewsOpener>();
                go.SetActive(true);
            }
            // the rewards' view (the scene has it before the context wakes, so the rewarder finds it): no fly goals (art
            // absent), so rewards land at once
            {
                var v = UiObject(context, "VisualRewarder").AddComponent<GalraLio.MyGym.View.Rewards.VisualRewarderView>();
                Set(v, "rewards", new System.Collections.Generic.List<GalraLio.MyGym.View.Rewards.RewardOptionsItem>());
                Set(v, "currencies", new System.Collections.Generic.List<GalraLio.MyGym.View.Rewards.CurrencyOptionsItem>());
                Set(v, "explosionPrefab", Prefab("Explosion", "ParticleSystem+MeshRenderer").GetComponent<ParticleSystem>());
                var p = Prefab("RewardsPopUp", "CanvasGroup+RewardsPopUp", "element:Image", "element/amount:Text")
                    .GetComponent<GalraLio.MyGym.View.Rewards.RewardsPopUp>();
                Set(p, "element", p.transform.Find("element").gameObject);
                Set(p, "alphaCurve", AnimationCurve.Linear(0, 1, 1, 0));
                Set(v, "popUpPrefab", p);
                Set(((MVCSContext)context.GetComponent<GameModeRoot>().context).injectionBinder
                    .GetInstance<GalraLio.MyGym.Logic.Rewards.IVisualRewarder>(), "view", v);
            }
            // the Club fills itself with visitors, as the scene's room setup does
            {
                var setup = UnityEngine.Object.FindObjectsOfType<RoomConductor>().First(r => r.name == "Club").RoomSetupDataInfo;
                Set(setup, "autoFillUpRoomLimit", 2);
                Set(setup, "autoFillUpQueueLimit", 2);
            }
            // the equipment's overhead icons: the action icon (assembly complete, broken, help) with its one button, and the hint
            // text
            {
                var presenter = context.transform.Find("Presenters").GetComponent<PresentationEquipmentManagerBase>();
                var icon = Prefab("EquipmentOverheadIcon", "OverheadUIIcon+SingleActionIcon", "btnAction:Button")
                    .GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>();
                icon.button = Part<Button>(icon, "btnAction");
                presenter.equipmentOverheadIconPrefab = icon;
                var hint = Prefab("HintTextIcon", "OverheadUIIcon+HintTextIcon", "txtHint:Text")
                    .GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.HintTextIcon>();
                hint.txtHint = Part<Text>(hint, "txtHint");
                presenter.hintTextIconPrefab = presenter.hintStyleTextIconPrefab = hint;
            }
            // the daily bonus calendar's day tile and its HUD button
            Part<DailyBonusView>(context.transform.Find("_GUIRoot"), "DailyBonusView").itemPrefab = Prefab("DailyBonusDay",
                "Button+UIGenericView+DailyBonusViewItem", "bonusIcon:Image", "bonusCount:Text", "collected", "ok", "current", "superBonus",
                "gray", "grayDayCount:Text", "superDayCount:Text", "collectedDay:Text");
            Parts(UnityEngine.Object.FindObjectOfType<HUD>().gameObject, "dailyBonus:Button+DailyBonusHudButton");
            // one blank actor for each bought equipment or decor (art absent), and the placement icon's confirm/cancel
            {
                var list = ScriptableObject.CreateInstance<GameObjectsList>();
                var actor = Prefab("Equipment", "MeshRenderer+DefaultEquipmentActor+TransformWorldPositionProvider");
                actor.GetComponent<EquipmentActor>().size = new RoomCoordinates(1, 1);
                list.array = Enumerable.Repeat(actor, 256).ToArray();
                var presenter = context.transform.Find("Presenters").GetComponent<PresentationEquipmentManagerBase>();
                presenter.prefabsList = Enumerable.Repeat(list, 7).ToArray();
                var icon = Prefab("EquipmentPlacementIcon", "OverheadUIIcon+EquipmentPlacementIcon", "placementConfirm:Button", "placementCancel:Button")
                    .GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon>();
                icon.rightConfirmButton = Part<Button>(icon, "placementConfirm");
                icon.rightCancelButton = Part<Button>(icon, "placementCancel");
                if (presenter is PresentationEquipmentManagerGame game)
                {
                    game.equipmentPlacementIcon = new GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon.Holder { prefab = icon };
                }
            }
            // the placement icon's sell button (edited equipment that may be sold), the long press's spinner, and the camera's
            // raycaster that finds equipment under the pointer
            if (context.transform.Find("Presenters").GetComponent<PresentationEquipmentManagerGame>() is PresentationEquipmentManagerGame gamePresenter)
            {
                var icon = gamePresenter.equipmentPlacementIcon.prefab;
                Parts(icon.gameObject, "placementSell:Button");
                icon.leftSellButton = Part<Button>(icon, "placementSell");
                gamePresenter.spinningWheelOverheadIcon.prefab = Prefab("SpinningWheel", "OverheadUIIcon").transform;
                context.transform.Find("Camera Setup/Main Camera").gameObject.AddComponent<UnityEngine.EventSystems.PhysicsRaycaster>();
            }
            // the camera starts in the Club's zone trigger (physics' part): the shop's purchases transfer to the active Club
            ((MVCSContext)context.GetComponent<GameModeRoot>().context).injectionBinder.GetInstance<GalraLio.MyGym.Core.Strange.Signals.GameStarted>()
                .AddOnce(_ => UnityEngine.Object.FindObjectsOfType<RoomView>().First(r => r.name == "Club").RoomZoneTriggerEnter());
            // the shop's equipment tab and item list
            {
                var w = UnityEngine.Object.FindObjectOfType<ShopWindow>();
                const string vm = "GalraLio.MyGym.View.UI.Windows.";
                Parts(w.gameObject, "btnEquipment:Button+EventBinding", "items:CollectionBinding", "templates/item:Template",
                    "templates/item/btnBuy:Button+EventBinding");
                Set(Part<UnityWeld.Binding.EventBinding>(w, "btnEquipment"), "viewModelMethodName", vm + "ShopWindowViewModel.ShowEquipment");
                Set(Part<UnityWeld.Binding.EventBinding>(w, "templates/item/btnBuy"), "viewModelMethodName",
                    vm + "EquipmentShopItemViewModel.OnBuyClicked");
                foreach (var e in w.GetComponentsInChildren<UnityWeld.Binding.EventBinding>(true))
                {
                    Set(e, "viewEventName", "UnityEngine.UI.Button.onClick");
                }
                var c = Part<UnityWeld.Binding.CollectionBinding>(w, "items");
                Set(c, "viewModelPropertyName", vm + "ShopWindowViewModel.CurrentItems");
                Set(c, "templatesRoot", w.transform.Find("templates").gameObject);
                w.transform.Find("templates").gameObject.SetActive(false);
            }
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "bank:Button+CurrencyHudButton");
                Set(Part<HudElement>(hud, "bank"), "currency", GalraLio.MyGym.Logic.Currencies.CurrencyType.FitBucks);
            }
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "shop:Button+ShopHudButton", "shop/newItems");
                var b = Part<HudElement>(hud, "shop");
                Set(b, "newItemsObject", b.transform.Find("newItems").gameObject);
            }
            // opens Settings
            Set(Child<Button>(UnityEngine.Object.FindObjectOfType<HUD>().gameObject, "settings").gameObject
                    .AddComponent<GalraLio.MyGym.View.UI.HUD.Elements.Buttons.SimpleHudWindowOpener>(),
                "windowType", typeof(GalraLio.MyGym.View.UI.WindowTypes.Settings).FullName);
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "dailyQuests:Button+DailyQuestsHudButton", "dailyQuests/badge/count:Text");
                var b = Part<HudElement>(hud, "dailyQuests");
                Set(b, "questsCount", Part<Text>(b, "badge/count"));
            }
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "storage:Button+StorageHudButton", "storage/count:Text", "storage/slider:Slider");
                var b = Part<HudElement>(hud, "storage");
                Set(b, "count", Part<Text>(b, "count"));
                Set(b, "slider", Part<Slider>(b, "slider"));
            }
            // The presenters stand first in the scene, so a reload for a visit or a return destroys them while the GUI
            // they unhook from in OnDestroy is still there
            context.transform.Find("Presenters").SetAsFirstSibling();
            // The HUD's skip and exercise panels hide through their onHide event, as the scene has it; the game
            // presenters clear that event when a visit unloads the gym
            foreach (var panel in new SlidingPanel[]
                { UnityEngine.Object.FindObjectOfType<HUD>().skipPanel, UnityEngine.Object.FindObjectOfType<HUD>().exerciseSelectorPanel })
            {
                panel.onHide = new UnityEngine.Events.UnityEvent();
                panel.onHide.AddListener(() => panel.gameObject.SetActive(false));
            }
            // the placement icon's left cancel, shown while a new purchase is previewed: a tap drops the preview
            if (context.transform.Find("Presenters").GetComponent<PresentationEquipmentManagerGame>() is PresentationEquipmentManagerGame placing)
            {
                var icon = placing.equipmentPlacementIcon.prefab;
                Parts(icon.gameObject, "left/placementCancel:Button");
                icon.leftCancelButton = Part<Button>(icon, "left/placementCancel");
            }
            // the upgrade button's stars: their view, which shows one star for each tier the equipment has
            Parts(UnityEngine.Object.FindObjectOfType<HUD>().gameObject, "exerciseSelector/UpgradeButton/Stars:UIGenericView",
                "exerciseSelector/UpgradeButton/Stars/Star1", "exerciseSelector/UpgradeButton/Stars/Star2", "exerciseSelector/UpgradeButton/Stars/Star3");
            // the sport agency's locked window text
            {
                var w = Part<SportAgencyLockedWindow>(context.transform, "_GUIRoot/SportAgencyLockedWindow");
                Parts(w.gameObject, "description:Text");
                Set(w, "description", Part<Text>(w, "description"));
            }
            // the visitor quests' HUD button with its count: it opens their list, whose style prompt opens the style window
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "visitorQuests:Button+VisitorQuestsHudButton", "visitorQuests/count:Text");
                var b = Part<HudElement>(hud, "visitorQuests");
                Set(b, "count", Part<Text>(b, "count"));
                Parts(Part<VisitorQuestsView>(context.transform, "_GUIRoot/VisitorQuestsView").itemPrefab, ":Image",
                    "NormalTask1BgIcon:Image", "NormalTask2BgIcon:Image", "NormalTask3BgIcon:Image", "NormalTask1Icon", "NormalTask2Icon", "NormalTask3Icon");
            }
            // the camera's rotation speed: a two-finger twist turns it by as many degrees
            UnityEngine.Object.FindObjectOfType<CameraController>().cameraRotation.rotationSpeed = 1;
            // The Xmas tree and Santa in the city, shown while the event's timeline has them
            BuildXmas(context);
            // The buy window's header of the sportsmen capacity step: the capacity it gives and its description
            Parts(context.transform.Find("_GUIRoot/BuyWithResourcesView").gameObject, "expandSportsmenLimit:UIGenericView",
                "expandSportsmenLimit/newSize:Text", "expandSportsmenLimit/sportsmansDescription:Text");
            // The lane quest window's hide event, serialized (empty) in the scene: a claim that buys the missing sportsmen
            // shows the window again through it
            Part<SportLaneQuestView>(context.transform, "_GUIRoot/SportLaneQuestView").OnHideHandler = new UnityEngine.Events.UnityEvent();
            // The skip-all HUD button and its cost: skips the exercises of all visitors for bucks
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                Parts(hud.gameObject, "skipAll:Button+SkipAllHudButton", "skipAll/value:Text");
                var b = Part<HudElement>(hud, "skipAll");
                Set(b, "value", Part<Text>(b, "value"));
            }
            // The juice bar's block above sets the presenters' object inactive a moment, which stops the job the characters'
            // presenter starts on waking: it shows the tappable timer icon over a visitor whose exercise can be skipped
            {
                var characters = context.transform.Find("Presenters").GetComponent<PresentationCharacterManagerGame>();
                if (characters != null)
                {
                    var job = typeof(PresentationCharacterManagerGame)
                        .GetMethod("ReadyToSkipProcessingJob", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    characters.StartCoroutine((System.Collections.IEnumerator)job.Invoke(characters, null));
                }
            }
            // In the scene these buttons stand in the HUD before it wakes, shown in the own gym's club view; the HUD's
            // element list is collected again to hold them. Daily quests open from level 3 (DailyQuestSettings.startLevel).
            {
                var hud = UnityEngine.Object.FindObjectOfType<HUD>();
                foreach (var (name, minLevel) in new[]
                {
                    ("bank", 0), ("settings", 0), ("storage", 0), ("dailyQuests", 3), ("shop", 0), ("trainers", 0), ("dailyBonus", 0),
                    ("friends", 5), ("sportClub", 0), ("style", 0), ("offers", 0), ("offerWall", 0),
                    ("juiceBar", 0), ("visitorQuests", 0), ("skipAll", 0)
                })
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
        /// The Xmas tree and Santa, each with its tappable overhead icon over an anchor. The tree's gift
        /// spawner keeps a gift collected from the tree (saved at its place) and shows one given to a friend; its
        /// restorer holds the places of the collected gifts (XmasConfig.GiftsLimit of them).
        /// </summary>
        private static void BuildXmas(GameObject context)
        {
            var tree = new GameObject("xmasTree");
            tree.SetActive(false);
            tree.transform.SetParent(context.transform, false);
            var anchor = new GameObject("OverheadPos");
            anchor.transform.SetParent(tree.transform, false);
            var spawner = Child<PlayMakerFSM>(tree, "giftSpawner");
            foreach (var state in new[] { "Idle", "Collect", "Give" })
            {
                var actions = new HutongGames.PlayMaker.FsmStateAction[0];
                if (state == "Collect")
                {
                    actions = new HutongGames.PlayMaker.FsmStateAction[]
                    {
                        new GalraLio.MyGym.Modules.Xmas.Tree.SaveCollectedGift { viewId = new HutongGames.PlayMaker.FsmInt { Value = 0 } }
                    };
                }
                spawner.Fsm.AddState(new HutongGames.PlayMaker.FsmState(state, actions))
                    .AddTransition("ADD N GIFTS", "Collect")
                    .AddTransition("ADD GIFT", "Give");
            }
            var restorer = Child<PlayMakerFSM>(tree, "giftRestorer");
            foreach (var array in new[] { "GiftPosV3Array", "GiftRotV3Array", "GiftType" })
            {
                restorer.FsmVariables.GetFsmArray(array).Resize(40);
            }
            var treeIcon = Prefab("XmasTreeIcon", "OverheadUIIcon+Button").GetComponent<OverheadUIIcon>();
            var treeView = tree.AddComponent<GalraLio.MyGym.Modules.Xmas.Tree.TreeView>();
            treeView.iconAnchor = anchor.transform;
            Set(treeView, "giftSpawner", spawner);
            Set(treeView, "giftRestorer", restorer);
            Set(treeView, "treeAnimator", tree.AddComponent<Animator>());
            Set(treeView, "overheadIcons", Enum.GetValues(typeof(GalraLio.MyGym.Modules.Xmas.Tree.XmasTreeIcon))
                .Cast<GalraLio.MyGym.Modules.Xmas.Tree.XmasTreeIcon>()
                .Select(state => new GalraLio.MyGym.Modules.Xmas.Tree.TreeStateOverheadIcon { State = state, Prefab = treeIcon })
                .ToList());
            tree.SetActive(true);

            var santa = new GameObject("santa");
            santa.SetActive(false);
            santa.transform.SetParent(context.transform, false);
            var santaView = santa.AddComponent<GalraLio.MyGym.Modules.Xmas.Santa.SantaView>();
            santaView.iconAnchor = santa.transform;
            Set(santaView, "iconPrefab", Prefab("SantaIcon", "OverheadUIIcon+Button").GetComponent<OverheadUIIcon>());
            santa.SetActive(true);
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
            // the tutorials' arrows: one over a UI element, one over a place in the world (blank)
            var tutorial = go.AddComponent<PresentationTutorial>();
            Set(tutorial, "tutorialArrowPrefab", Prefab("TutorialArrow", "Image"));
            Set(tutorial, "overheadIconArrowPrefab", Prefab("TutorialOverheadArrow", "OverheadUIIcon"));
            characters.enabled = equipment.enabled = tutorial.enabled = false;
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
                // the gym, built of blocks: 3x3 blocks of 3x3 cells (a floor tile a block), the cells spanning the whole grid;
                // its view closes the locked blocks (its parts below the marker)
                new Func<GameObject, GameObject>(club =>
                {
                    foreach (var (field, value) in new[] { ("expandStepOrBlockSize", 3), ("initialSizeX", 3), ("initialSizeY", 3), ("floorTilesCount", 1) })
                    {
                        Set(club.GetComponent<RoomConductor>().RoomSetupDataInfo, field, value);
                    }
                    return club;
                })(Room<GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView>(root, RoomType.Club, RoomExpandMode.BlockGrid, 3, 3)),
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
            var levelUp = Ui<LevelUpView>(g, "LevelUpView", "scroll:ScrollRect", "scroll/items:GridLayoutGroup", "btnDouble:Image+Button",
                "btnCollect:Button", "btnClosed:Button");
            foreach (var button in new[] { "Double", "Collect", "Closed" })
                Set(levelUp, "_btn" + button, Part<Button>(levelUp, "btn" + button));
            Ui<TutorialMsgView>(g, "TutorialMsgView", "blockRect", "customAvatar:Image", "hintLeft", "hintRight", "hintText:Text",
                "rect", "shadow", "textHint");
            visitorQuests.itemPrefab = Prefab("VisitorQuest", "UIGenericView+VisitorQuestsViewItem", "NextVisitorState", "NextVisitorStyleText:Text",
                "NormalReward:UIGenericView+QuestRewardView", "NormalSelected", "NormalState", "NormalTask:Image", "NormalVisitorNameText:Text",
                "TimeSkipButton:Button", "TimeSkipButtonAmountText:Text", "TimeSkipButtonIcon", "TimeState", "TimeTimerText:Text");
            Ui<BuyWithResourcesView>(g, "BuyWithResourcesView", "actionButtonPrefix:Text", "extraPrice", "header:Text", "priceTotal:Text",
                "btnBuy:Button", "expandStorage:UIGenericView", "expandStorage/from:Text", "expandStorage/to:Text", "expandStorage/diff:Text",
                "expandStorage/description:Text", "costView:UIGenericView+CostViewSubList", "costView/timerPanel", "costView/timeText:Text",
                "costView/resourcesPanel", "costView/resourcesPanel/item:UIGenericView+CostViewSubListItem",
                "costView/resourcesPanel/item/itemIcon:Image", "costView/resourcesPanel/item/itemCount:Outline+Text",
                "costView/resourcesPanel/item/goalReachedPanel", "costView/resourcesPanel/item/fitbucksCostPanel",
                "costView/resourcesPanel/item/fitbucksCostText:Text");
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
            Ui<SportsmanTrainingView>(g, "SportsmanTrainingView", "headerText:Text", "exercise1/sportName:Text", "exercise1/durationText:Text",
                "exercise1/resultSportsman:Image", "exercise1/needResourceIcon:Image", "exercise1/neededSportsmanIcon:Image",
                "exercise1/neededResourceText:Text", "exercise1/neededSportsmanText:Text", "exercise1/buyButton:Image+Button",
                "exercise1:UIGenericView+SportsmanTrainingExerciceView", "exercise2/sportName:Text", "exercise2/durationText:Text",
                "exercise2/resultSportsman:Image", "exercise2/needResourceIcon:Image", "exercise2/neededSportsmanIcon:Image",
                "exercise2/neededResourceText:Text", "exercise2/neededSportsmanText:Text", "exercise2/buyButton:Image+Button",
                "exercise2:UIGenericView+SportsmanTrainingExerciceView");
            Ui<RankAchievmentsView>(g, "RankAchievmentsView", "completed:Text", "items:UIGenericView+RankAchievmentsViewList", "rankName:Text");
            Ui<RankLvlUpView>(g, "RankLvlUpView", "claim:Button", "rank:Text", "reward:Text");
            Ui<UpgradeEquipmentView>(g, "UpgradeEquipmentView", "btnUpgrade:Button", "description:Text", "full", "icon:Image", "level:Text",
                "locked", "name:Text", "next", "nextCost:Text", "nextUnlockLevel:Text", "platinum:Text");
            Ui<SportClubLockedWindow>(g, "SportClubLockedWindow");
            Ui<JuiceBarLockedWindow>(g, "JuiceBarLockedWindow");
            Ui<SportAgencyLockedWindow>(g, "SportAgencyLockedWindow");
            Ui<MakeJuiceView>(g, "MakeJuiceView", "EmptyFrame", "Recepies", "btnStorageHud:Button", "flyJuice:Image", "itemsHolder",
                "orders:CanvasGroup", "storageBar:Slider", "storageText:Text",
                "recipe1:UIGenericView+JuiceRecipeItemView", "recipe1/attention", "recipe1/icon:Image+JuiceDragHandler+CanvasGroup",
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

    /// <summary>
    /// Gives the trainers' presenter the icon its scene settings hold (the one over a trainer that refuses) once the
    /// presenter spawner has added it: it can't be placed beforehand, as its Awake reads the GUI's windows, which
    /// stand only after the GUI has started.
    /// </summary>
    public sealed class TrainersPresenterIcon : MonoBehaviour
    {
        public GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon icon;

        private void Update()
        {
            var presenter = GetComponent<PresentationTrainers>();
            if (presenter == null) return;
            Scenes.Set(presenter, "characterOverheadIconPrefab", icon);
            Destroy(this);
        }
    }
}
