/*
 * Builds a small GUI hierarchy in code: a _GUIRoot canvas that holds a HUD, a tooltip and a
 * Windows parent. It fills an InjectionBinder by hand and injects the GUI from it. A single RateUs
 * prefab is served through a temporary Resources root plus an in-memory loader. Each test
 * dispatches a request or a click, then drives the PlayerLoop frame by frame. It then checks the
 * instance under windowsParent, GUIRoot's current window type and the recorded WindowOpened and
 * WindowClosed types. Setup order matters: resources and bindings come first, then injection, then
 * activating the root, and the listeners are attached only after the first frame, so nothing
 * dispatched during setup is recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Configs;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace MyGym.Tests.Presentation
{
    /// <summary>
    /// A window asked for through WindowRequestSignal is found among the "Windows" resources,
    /// instantiated under GUIRoot's windows parent, shown and reported open; hiding it closes and
    /// destroys it and reports it closed. A HUD button's click reaches its window through
    /// WindowWithOptionsRequest, unless the button is disabled.
    /// </summary>
    [Collection("PlayerLoop")]
    public class WindowRequestTests : IDisposable
    {
        private class TestRateUsWindow : Window
        {
            public override WindowType Type => new WindowTypes.RateUs();
            public override void ShowWithOptions(IWindowOptions options) => Show();
        }

        /// <summary>
        /// Answers false and null for every window, so no window counts as being under an A/B test.
        /// </summary>
        private class NoAbTests : IAbTester
        {
            public bool IsWindowTesting(WindowType id) => false;
            public string GetWindowKey(WindowType id) => null;
        }

        /// <summary>
        /// Kept as a field so Dispose can remove this exact delegate from the static
        /// Resources.Loaders list; a new lambda with the same body would not match it.
        /// </summary>
        private readonly System.Func<string, System.Type, Object> loader;
        private readonly InjectionBinder binder = new InjectionBinder();
        private readonly WindowRequestSignal request = new WindowRequestSignal();
        /// <summary>
        /// Hold the types carried by WindowOpened and WindowClosed, in dispatch order, from the end
        /// of setup on.
        /// </summary>
        private readonly List<WindowType> openedTypes = new List<WindowType>();
        private readonly List<WindowType> closedTypes = new List<WindowType>();
        /// <summary>
        /// Every top-level object made in setup, destroyed in Dispose; child objects go with their
        /// roots.
        /// </summary>
        private readonly GameObject[] objects;
        private readonly GUIRoot gui;
        private readonly Transform windowsParent;
        private readonly SimpleHudWindowOpener rateUsButton;

        /// <summary>The GUI as the gameplay context holds it, with a HUD button that opens RateUs.</summary>
        public WindowRequestTests()
        {
            // A fresh temporary directory per test instance serves as the Resources root, so test
            // instances don't share files.
            var resourcesRoot = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(resourcesRoot, "Windows"));
            // The file is empty: it only makes Windows/RateUsWindow exist under the root, while
            // the object returned for that path comes from the loader below.
            File.WriteAllText(Path.Combine(resourcesRoot, "Windows", "RateUsWindow.prefab"), "");
            var prefab = GameObject.CreatePrefab("RateUsWindow");
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<TestRateUsWindow>();
            // Answers only the exact path Windows/RateUsWindow, and only when the requested type
            // can hold a TestRateUsWindow (for example Window, Component or Object); every other
            // request gets null.
            loader = (path, type) =>
                path == "Windows/RateUsWindow" && type.IsAssignableFrom(typeof(TestRateUsWindow)) ? prefab.GetComponent<TestRateUsWindow>() : null;
            Resources.Root = resourcesRoot;
            Resources.Loaders.Add(loader);

            var opened = new WindowOpened();
            var closed = new WindowClosed();
            // The binder binds itself, so anything injected with IInjectionBinder receives this
            // same binder.
            binder.Bind<IInjectionBinder>().ToValue(binder);
            binder.Bind<WindowRequestSignal>().ToValue(request);
            binder.Bind<WindowWithOptionsRequest>().ToValue(new WindowWithOptionsRequest());
            binder.Bind<WindowHideRequest>().ToValue(new WindowHideRequest());
            binder.Bind<WindowOpened>().ToValue(opened);
            binder.Bind<WindowClosed>().ToValue(closed);
            binder.Bind<GameStarted>().ToValue(new GameStarted());
            // As AppContext binds them: the global coroutine runner (AppRoot is a CoroutinerContextView
            // whose Awake would build the whole context) and Game with its signals. Analytics and the
            // profile, whose real services need the network and the save, answer plainly.
            var appRoot = new GameObject("AppRoot", typeof(CoroutinerContextView));
            // Bound under the name Global, so only injection points asking for the Global provider
            // receive this component.
            binder.Bind<ICoroutineProvider>().ToValue(appRoot.GetComponent<CoroutinerContextView>()).ToName("Global");
            // Each of these signal types resolves to one shared instance wherever it is injected.
            foreach (var signal in new[] { typeof(SwitchGameState), typeof(ReloadGym), typeof(ReloadGameCompletely), typeof(ApplicationPausedSignal) })
                binder.Bind(signal).ToSingleton();
            binder.Bind<Game>().ToSingleton();
            binder.Bind<IAnalytics>().ToValue(Fake<IAnalytics>.With((name, args) => null));
            binder.Bind<IPlayerProfileManager>().ToValue(Fake<IPlayerProfileManager>.With((name, args) => null));
            binder.Bind<IAbTester>().ToValue(new NoAbTests());
            // The provider is injected after the bindings above exist and before it is bound, so
            // it is complete by the time GUIRoot receives it.
            var prefabProvider = new WindowPrefabProvider();
            binder.injector.Inject(prefabProvider);
            binder.Bind<IWindowPrefabProvider>().ToValue(prefabProvider);

            var overhead = new GameObject("OverheadUI", typeof(Canvas), typeof(OverheadUIManager));
            var sound = new GameObject("Sound", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(Sound));
            // The camera stays inactive while CameraController is added and its private
            // cameraSetupTransform is set by reflection, so the component's activation callbacks
            // run only once that field is filled.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.SetActive(false);
            var cameraController = camera.AddComponent<CameraController>();
            typeof(CameraController).GetField("cameraSetupTransform", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(cameraController, new GameObject("CameraSetup").transform);
            camera.SetActive(true);

            // The root starts inactive so no child component wakes before the reflected fields and
            // the injections below are in place; it is activated at the end of setup.
            var root = new GameObject("_GUIRoot", typeof(RectTransform), typeof(Canvas));
            root.SetActive(false);
            var hud = new GameObject("HUD", typeof(RectTransform), typeof(UIGenericView));
            hud.transform.SetParent(root.transform);
            // Three named modal background objects, each with an EventTrigger, placed under HUD
            // before the HUD component is added.
            foreach (var part in new[] { "imgModalBkg", "imgModalBkgTutorial", "imgModalBkgConfirm" })
                new GameObject(part, typeof(RectTransform), typeof(EventTrigger)).transform.SetParent(hud.transform);
            var hudView = hud.AddComponent<HUD>();
            new GameObject("Tooltip", typeof(RectTransform), typeof(CanvasGroup), typeof(UIGenericView), typeof(TooltipView)).transform.SetParent(root.transform);
            rateUsButton = new GameObject("rateUs", typeof(RectTransform), typeof(Button), typeof(SimpleHudWindowOpener)).GetComponent<SimpleHudWindowOpener>();
            rateUsButton.transform.SetParent(hud.transform);
            // The button's private windowType holds the full type name of WindowTypes.RateUs, the
            // window this button opens.
            typeof(SimpleHudWindowOpener).GetField("windowType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(rateUsButton, typeof(WindowTypes.RateUs).FullName);
            windowsParent = new GameObject("Windows", typeof(RectTransform)).transform;
            windowsParent.SetParent(root.transform);
            gui = root.AddComponent<GUIRoot>();
            // Windows and popups share one parent, so either path puts the instance under
            // windowsParent, where the tests look for it.
            typeof(GUIRoot).GetField("windowsParent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gui, windowsParent);
            typeof(GUIRoot).GetField("popupsParent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gui, windowsParent);
            // The opening tween type is set to LeanTweenType.notUsed, which the tests rely on to
            // see the window within three frames.
            gui.windowOpeningType = LeanTweenType.notUsed;
            // Injected here as their context would, so they don't register with a context another test left.
            binder.injector.Inject(gui);
            binder.injector.Inject(hudView);
            binder.injector.Inject(rateUsButton);
            gui.registeredWithContext = hudView.registeredWithContext = rateUsButton.registeredWithContext = true;
            root.SetActive(true);
            // One frame lets the activated root and its children run their startup before any test
            // dispatches anything.
            PlayerLoop.RunFrame(0.1f);

            opened.AddListener(openedTypes.Add);
            closed.AddListener(closedTypes.Add);
            objects = new[] { root, overhead, sound, camera, prefab, appRoot };
        }

        [Fact]
        public void RequestedWindowOpensAndClosesThroughSignals()
        {
            // Three frames of 0.1 s give the request time to load, instantiate and show the
            // window.
            request.Dispatch(new WindowTypes.RateUs());
            for (int i = 0; i < 3; i++) PlayerLoop.RunFrame(0.1f);

            // includeInactive is true, so an instance that exists but was never shown is still
            // found, and then fails the activeInHierarchy check rather than the NotNull one.
            var window = windowsParent.GetComponentInChildren<TestRateUsWindow>(true);
            Assert.NotNull(window);
            Assert.True(window.gameObject.activeInHierarchy);
            Assert.Equal(new WindowTypes.RateUs(), gui.windows.GetCurrentType());
            // Exactly one entry: a window reported opened twice would fail here.
            Assert.Equal(new WindowType[] { new WindowTypes.RateUs() }, openedTypes);

            // Hiding from the window itself must destroy the instance, reset the current type to
            // NoWindow and raise WindowClosed exactly once with RateUs.
            window.Hide();
            for (int i = 0; i < 3; i++) PlayerLoop.RunFrame(0.1f);

            Assert.Null(windowsParent.GetComponentInChildren<TestRateUsWindow>(true));
            Assert.Equal(new WindowTypes.NoWindow(), gui.windows.GetCurrentType());
            Assert.Equal(new WindowType[] { new WindowTypes.RateUs() }, closedTypes);
        }

        [Fact]
        public void HudButtonClickReachesItsWindowUnlessDisabled()
        {
            // The click goes to the whole button object. With the opener disabled, nothing may
            // open within three frames.
            rateUsButton.enabled = false;
            ExecuteEvents.Execute(rateUsButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            for (int i = 0; i < 3; i++) PlayerLoop.RunFrame(0.1f);
            Assert.Empty(openedTypes);

            // Re-enabled, the same click must open RateUs and record exactly one opening, which
            // also shows the disabled click left nothing queued.
            rateUsButton.enabled = true;
            ExecuteEvents.Execute(rateUsButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            for (int i = 0; i < 3; i++) PlayerLoop.RunFrame(0.1f);

            Assert.NotNull(windowsParent.GetComponentInChildren<TestRateUsWindow>(true));
            Assert.Equal(new WindowTypes.RateUs(), gui.windows.GetCurrentType());
            Assert.Equal(new WindowType[] { new WindowTypes.RateUs() }, openedTypes);
        }

        public void Dispose()
        {
            // Resources.Root and Loaders are static, so they are reset here or the next test would
            // still resolve paths against this root and this loader.
            Resources.Loaders.Remove(loader);
            Resources.Root = null;
            // DestroyImmediate removes the objects at once rather than at a frame end, so they are
            // gone before the next test's setup.
            foreach (var go in objects)
                Object.DestroyImmediate(go);
        }
    }
}
