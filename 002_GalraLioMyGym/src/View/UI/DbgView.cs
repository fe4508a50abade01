/*
 * Runs a draggable debug panel. Awake looks up controls by alias through genericView and wires the
 * buttons, tab toggles, notification sliders and language dropdown. Start fills the camera-tuning
 * fields and the resource dropdown, hides the panel, and only then injects the [Inject] properties
 * through GUIRoot's binder. OnEnable copies LocalDebugData and DebugHacks flags into the toggles
 * and subscribes to them; OnDisable unsubscribes and snaps the panel back to its resting position.
 * Money and save deletion are raised as events for other code to handle, a new day goes out
 * through the injected signal, and StartBenchmark plays the camera timeline while recording FPS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BestHTTP;
using Firebase.InstanceId;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
	
	/// <summary>
	/// The drag interfaces are implemented explicitly, so the panel moves only vertically between
	/// its resting position and a limit set by dragLimitMargin.
	/// </summary>
	public class DbgView : UIGenericMonoBehaviour, IDragHandler, IBeginDragHandler
	{
		//DEBUG SETTINGS
		public event Action onHide;
		/// <summary>
		/// Raised only by OnMoarMoneyClick, with (coins, fitBucks), and only when both fields parse
		/// and at least one value is positive.
		/// </summary>
		public event Action<int, int> onAddMoneyEvent;

		/// <summary>
		/// Raised on the second click of the delete button; the argument is the current state of
		/// the remove-from-server toggle.
		/// </summary>
		public event Action<bool> onPerformSaveGameDelete;

		/// <summary>
		/// Write-only; each assignment hands the callback to the button with this alias, and there
		/// is no getter to read it back.
		/// </summary>
		public Action OnDropAchievementsCallback
		{
			set { genericView.SetButtonCallback("btnDropAchievements", value); }
		}

		public Action OnSyncAchievementsCallback
		{
			set { genericView.SetButtonCallback("btnSyncAchievements", value); }
		}


		//DEBUG SETTINGS CONTROLS
		//MOVE
		[Header("Controls")]
		[Header("Move")]
		[SerializeField,
		 EditorAssigned]
		private InputField _twistThreshold;
		
		[SerializeField,
		 EditorAssigned]private InputField _pinchThreshold;
		
		[SerializeField,
		 EditorAssigned] private InputField _moveMultiplier;
		
		/// <summary>
		/// InitControls sets this slider's range to 1..25 before assigning the camera's smoothness,
		/// so the slider clamps values outside that range.
		/// </summary>
		[SerializeField,
		 EditorAssigned] private Slider _smoothness;
		
		[SerializeField,
		 EditorAssigned]private InputField _moveThreshold;
		
		[SerializeField,
		 EditorAssigned][Header("Zoom")] private InputField _zoomMultiplier;
		
		[SerializeField,
		 EditorAssigned][Header("Rotation")] private InputField _rotationSpeed;

		/// <summary>
		/// OnEnable copies LocalDebugData.ShortSportsmenExercisesMode into this toggle, and its
		/// listener writes changes back.
		/// </summary>
		[SerializeField,
		 EditorAssigned] [Header("Sportsmen")] private Toggle shortSportsmenExercises;

		/// <summary>
		/// These are filled only when Start calls the GUIRoot binder's injector, so they are still
		/// null during Awake.
		/// </summary>
		[Inject] public NewDayStarted NewDayStarted { get; set; }
		[Inject] public DebugSettings DebugSettings { get; set; }
		/// <summary>
		/// The benchmark coroutine runs here instead of on this object because StartBenchmark
		/// deactivates this GameObject, and Unity cannot run coroutines on an inactive
		/// MonoBehaviour.
		/// </summary>
		[Inject] public ICoroutineProvider CoroutineProvider { get; set; }

		/// <summary>
		/// All of these are assigned in Awake. btnZeroMoney, btnAddExpToLevel, btnPushTest,
		/// btnSkipLaneQuest and btnRateUs get no listener in this class and are exposed for other
		/// code to wire.
		/// </summary>
		public Button btnDeleteSave { get; private set; }
		
		public Button btnZeroMoney { get; private set; }
		
		public Button btnNewDay { get; private set; }
		
		public Button btnOneMinuteLeft { get; private set; }
		
		public Button btnAddExpToLevel { get; private set; }
		
		public Button btnPushTest { get; private set; }
		
		public Button btnSkipLaneQuest { get; private set; }
		
		public Button btnRateUs { get; private set; }
		
		public Button btnMoarMoney { get; private set; }
		
		/// <summary>
		/// Both IncDecControls are looked up in Awake but not otherwise used in this class.
		/// </summary>
		public IncDecControl profileLvl { get; private set; }
		
		public IncDecControl resources { get; private set; }
		
		public Toggle toggleSave { get; private set; }
		
		/// <summary>
		/// Read only by OnDeleteClick when the armed delete button is clicked again.
		/// </summary>
		public Toggle toggleDelteFromServer { get; private set; }
		
		public Toggle toggleTutorial { get; private set; }
		
		public Toggle togglePromos { get; private set; }
		
		public Toggle toggleUseAnyEquipment { get; private set; }
		
		public Toggle fastEquipmentBreakage { get; private set; }

		public Dropdown resourceTypeSelector { get; private set; }

		public InputField inputAddCoins { get; private set; }

		public InputField inputAddFitBucks { get; private set; }
		
		public Text adTimerLeft { get; private set; }

		public Text dpiText { get; private set; }

		/// <summary>
		/// Awake sets this to the most recently awakened instance and never clears it.
		/// </summary>
		public static DbgView instance { get; private set; }

		/// <summary>
		/// The lookup by alias runs again on every access; the result is not cached.
		/// </summary>
		public Button resetNotificationsToDefault => genericView.GetComponent<Button>("resetNotificationsToDefaultBtn");


		/// <summary>
		/// Each notification-panel Transform is resolved on every access, including from inside the
		/// slider listeners registered in Awake.
		/// </summary>
		private Transform dailyQuestNotificationTransform =>  genericView.GetTransform("notificationPanel_dailyQuestNotification",false);
		private Transform equipAssemblyNotificationTransform =>  genericView.GetTransform("notificationPanel_equipAssemblyNotification",false);
		private Transform visitorFininshExerciseNotificationTransform =>  genericView.GetTransform("notificationPanel_visitorFininshExerciseNotification",false);
		private Transform resourceCooldownFinishNotificationTransform =>  genericView.GetTransform("notificationPanel_resourceCooldownFinishNotification",false);
		private Transform laneQuestCooldownFinishNotificationTransform =>  genericView.GetTransform("notificationPanel_laneQuestCooldownFinishNotification",false);
		private Transform laneQuestPrepareFinishNotificationTransform =>  genericView.GetTransform("notificationPanel_laneQuestPrepareFinishNotification",false);
		private Transform sportsmanFinishExerciseNotificationTransform =>  genericView.GetTransform("notificationPanel_sportsmanFinishExerciseNotification",false);
		private Transform dailyActiveNotificationTransform =>  genericView.GetTransform("notificationPanel_dailyActiveNotification",false);

		/// <summary>
		/// Tints the delete button after the first click to show that the next click will delete.
		/// </summary>
		public Color deleteSaveEnabledColor = Color.green;
		
		private Color deleteSaveOriginalColor;

		/// <summary>
		/// Arms the two-click delete. OnDeleteClick sets it, and OnEnable clears it and restores
		/// the button colour, so reopening the panel disarms it.
		/// </summary>
		private bool deleteSaveTried;
		
		/// <summary>
		/// The panel's anchored y when a drag begins; OnDrag adds the pointer's vertical offset to
		/// it.
		/// </summary>
		private float dragStartPos;
		
		/// <summary>
		/// How many units of the panel stay on screen at the lowest drag position.
		/// </summary>
		public float dragLimitMargin = 50f;
		
		private RectTransform rectTransform;

		private GUIRoot _gui;

		public GUIRoot gui
		{
			get { return GetGUI(); }
		}

		/// <summary>
		/// Caches the GUIRoot after the first successful find. A failed find leaves _gui null, so
		/// the next call searches again.
		/// </summary>
		private GUIRoot GetGUI()
		{
			if (_gui != null)
				return _gui;
			_gui = GameObjectExtension.FindComponent<GUIRoot>("_GUIRoot");
			return _gui;
		}

		private void Awake()
		{
			instance = this;
			rectTransform = GetComponent<RectTransform>();
			// Deactivating the object triggers OnDisable, which unsubscribes toggles and resets
			// the drag position, before onHide reaches listeners.
			genericView.SetButtonCallback("btnClose", () =>
			{
				gameObject.SetActive(false);
				onHide?.Invoke();
			});
			genericView.SetButtonCallback("startBenchmark", StartBenchmark);

			// Each tab toggle controls the tab whose alias is "tab_" plus the toggle's GameObject
			// name; for example, toggle "Camera" shows or hides "tab_Camera". A missing tab is
			// logged and skipped.
			var tabsToggles = genericView.GetTransform("tabsView", false).GetComponentsInChildren<Toggle>();
			foreach (var toggle in tabsToggles)
			{
				toggle.onValueChanged.AddListener(isOn =>
				{
					var tabName = string.Format("tab_{0}", toggle.gameObject.name);
					var tabTransform = genericView.GetTransform(tabName,false);
					if (tabTransform == null)
					{
						Debug.LogErrorFormat("Can't find dbg tab with generic item alias '{0}', skip dbg tabs switching...", tabName);
						return;
					}
					tabTransform.gameObject.SetActive(isOn);
				});
			}

			// The original colour is read right after the lookup, before any click can recolour
			// the button, so OnEnable can restore it.
			btnDeleteSave = genericView.GetComponent<Button>("BtnDeleteSave");
			
			btnDeleteSave.onClick.AddListener(OnDeleteClick);

			btnAddExpToLevel = genericView.GetComponent<Button>("BtnAddExpToLevel");
			deleteSaveOriginalColor = btnDeleteSave.targetGraphic.color;

			genericView.SetButtonCallback("BtnShowPromo", ()=> GetInstanceIdStuff());
			

			btnMoarMoney = genericView.GetComponent<Button>("BtnMoarMoney");

			btnMoarMoney.onClick.AddListener(OnMoarMoneyClick);

			btnZeroMoney = genericView.GetComponent<Button>("BtnZeroMoney");

			btnNewDay = genericView.GetComponent<Button>("BtnNewDay");

			btnNewDay.onClick.AddListener(OnNewDayClick);

			btnOneMinuteLeft = genericView.GetComponent<Button>("BtnOneMinute");

			btnOneMinuteLeft.onClick.AddListener(OneMinuteLeft);
			
			btnPushTest = genericView.GetComponent<Button>("PushTest");
			
			btnSkipLaneQuest = genericView.GetComponent<Button>("btnSkipLaneQuest");
			
			btnRateUs = genericView.GetComponent<Button>("RateUs");
			
			toggleUseAnyEquipment = transform.GetComponentInChild<Toggle>("ToggleUseAnyEquipment");
			
			fastEquipmentBreakage = transform.GetComponentInChild<Toggle>("ToggleFastEquipmentBreakage");
			
			toggleSave = transform.GetComponentInChild<Toggle>("ToggleNoSave");
			
			toggleDelteFromServer = transform.GetComponentInChild<Toggle>("ToggleRemoveFromServer");
			
			toggleTutorial = transform.GetComponentInChild<Toggle>("ToggleNoTutorial");
			
			togglePromos = transform.GetComponentInChild<Toggle>("TogglePromos");

			profileLvl = genericView.GetComponent<IncDecControl>("ProfileLvl");

			resources = genericView.GetComponent<IncDecControl>("Resources");
			
			resourceTypeSelector = genericView.GetComponent<Dropdown>("ResourceTypeSelector");

			inputAddCoins = genericView.GetComponent<InputField>("AddCoins");

			inputAddFitBucks = genericView.GetComponent<InputField>("AddFitBucks");
			
			adTimerLeft = genericView.GetComponent<Text>("AdTimeLeft");

			dpiText = genericView.GetComponent<Text>("Dpi");

			// Shows the raw screen DPI next to the coefficient TouchHelper derives from it.
			dpiText.text = $"Dpi: {Screen.dpi}, koef: {TouchHelper.GetDpiCoef()}";

			// Each notification slider writes its current value into the "DenominatorValue" Text
			// under the same panel. The Transform is resolved again inside each callback.
			dailyQuestNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((v) =>
			{
				dailyQuestNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString();
			});
			
			equipAssemblyNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((v) =>
			{
				equipAssemblyNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString();
			});
			
			visitorFininshExerciseNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((v) =>
			{
				visitorFininshExerciseNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString();
			});
			
			resourceCooldownFinishNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((v) =>
			{
				resourceCooldownFinishNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString();
			});
			
			laneQuestCooldownFinishNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((v) =>
			{
				laneQuestCooldownFinishNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString();
			});
			
			laneQuestPrepareFinishNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((v) =>
			{
				laneQuestPrepareFinishNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString();
			});

			sportsmanFinishExerciseNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((v) =>
			{
				sportsmanFinishExerciseNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString();
			});

			dailyActiveNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((v) =>
			{
				dailyActiveNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString();
			});

			InitLanguagesPanel();
		}

		/// <summary>
		/// Hides the panel, rewinds the PlayableDirector on the "Main Camera" object and plays it
		/// while sampling frame times. When the director stops, the handler builds a text report,
		/// logs it and posts it.
		/// </summary>
		private void StartBenchmark()
		{
			gameObject.SetActive(false);
			onHide?.Invoke();
			
			// First throws if no PlayableDirector sits on a GameObject named "Main Camera", and
			// the benchmark then never starts.
			var playableDirector = FindObjectsOfType<PlayableDirector>().First(director => director.gameObject.name == "Main Camera");
			playableDirector.time = 0;
			playableDirector.initialTime = 0;
			
			var deltaTimesAll = new List<float>();
			var deltaTimes02 = new List<float>();
			
			var values = new List<(float time, float fps)>();


			// Samples unscaledDeltaTime every frame so timeScale does not affect it. Once more
			// than 0.5 s has accumulated, it averages that window into one FPS point. Example:
			// 0.02 s frames pass 0.5 after 26 frames (0.52), giving 1/0.02 = 50 fps at time 0.5.
			// currentTime steps by a fixed 0.5, not the real 0.52, so the time column is nominal.
			IEnumerator BenchmarkRoutine()
			{
				var timeSinceLastValueWritten = 0f;
				var currentTime = 0f;
				while (true)
				{
					yield return null;
					
					float deltaTime = UnityEngine.Time.unscaledDeltaTime;
					timeSinceLastValueWritten += deltaTime;
					
					deltaTimesAll.Add(deltaTime);
					deltaTimes02.Add(deltaTime);
					if (timeSinceLastValueWritten > 0.5f)
					{
						float currentDeltaTime = deltaTimes02.Average();
						deltaTimes02.Clear();
						
						float fps = 1.0f / currentDeltaTime;
						currentTime += 0.5f;
						
						timeSinceLastValueWritten = 0f;
						values.Add((currentTime, fps));
					}
					
					// Stopping the director at the end of its timeline fires the stopped handler
					// below, which ends this otherwise endless loop.
					if (playableDirector.time >= playableDirector.duration)
					{
						playableDirector.Stop();
					}
				}
			}

			var benchmarkRoutine = BenchmarkRoutine();
			CoroutineProvider.StartCoroutine(benchmarkRoutine);

			// Subscribed before Play so the end of playback is always observed. The coroutine is
			// stopped first so no more samples are added while the report is built.
			playableDirector.stopped += director =>
			{
				CoroutineProvider.StopCoroutine(benchmarkRoutine);
				var report = "Fps benchmark report.\r\n" +
				             SystemInfo.deviceModel + ". " +
				             SystemInfo.operatingSystem + ". " +
				             DateTime.UtcNow.ToLongDateString() + ", " +
				             DateTime.UtcNow.ToLongTimeString() + "\r\n\r\n" +
				             "Seconds from start, avg fps\r\n";
				foreach (var value in values)
				{
					// Commas are replaced with dots so locales that use comma decimals still give
					// two comma-separated columns per line.
					report += value.time.ToString().Replace(',', '.') + ", " + value.fps.ToString().Replace(',', '.') + "\r\n";
				}

				// The overall figure is 1 divided by the mean of every frame delta, so it weights
				// each frame equally rather than averaging the half-second FPS points.
				report += "Average benchmark FPS: " + (1.0f / deltaTimesAll.Average()).ToString().Replace(',', '.');
				Debug.LogError(report);

				// Posts the report as form fields to the paste service's API and logs the response
				// body at error level, the same level as the report itself.
				var url = "https://pastebin.com/api/api_post.php";
				var request = new HTTPRequest(new Uri(url), HTTPMethods.Post)
				{
					Callback = (request1, response) =>
					{
						Debug.LogError(response.DataAsText);
					}
				};
				request.AddField("api_dev_key", "YOUR_PASTEBIN_API_KEY");
				request.AddField("api_paste_code", report);
				request.AddField("api_paste_private", "1");
				request.AddField("api_option", "paste");
				request.AddField("api_paste_name", "Report for " + SystemInfo.deviceModel + ". " + SystemInfo.operatingSystem + ". " + DateTime.UtcNow.ToLongTimeString());
				request.Send();
			};
			
			// Called last, after the coroutine and the stopped handler are both in place.
			playableDirector.Play();
		}

		/// <summary>
		/// Requests the Firebase instance ID token asynchronously. The continuation is scheduled on
		/// the current synchronization context, so its Debug.Log calls run back on Unity's main
		/// thread. Success logs the token; cancellation or failure logs the flags and the
		/// exception.
		/// </summary>
		private void GetInstanceIdStuff()
		{
			Debug.Log("Sending request for instance ID");
			FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWith(task =>
			{
				if (!task.IsCanceled && !task.IsFaulted && task.IsCompleted)
				{
					Debug.Log("Instance ID Token " + task.Result);
				}
				else
				{
					Debug.Log($"Shit's fucked up yo..., canceled: {task.IsCanceled}, failed: {task.IsFaulted}");
					Debug.LogException(task.Exception);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Dropdown index 0 is Russian and is stored as "ru"; any other index is stored as "eng". A
		/// missing key or any saved value other than "ru" selects English. The listener is added
		/// after the initial value is set, so that assignment does not write PlayerPrefs.
		/// </summary>
		private void InitLanguagesPanel()
		{
			var languagesDropdown = genericView.GetComponent<Dropdown>("languageDropdown");
			var languageNames = new List<string>
			{
				"Russian",
				"English"
			};

			languagesDropdown.options = languageNames.Select(i => new Dropdown.OptionData(i)).ToList();
			if (PlayerPrefs.HasKey("LocalizationLanguage"))
			{
				var localizationLanguage = PlayerPrefs.GetString("LocalizationLanguage");
				switch (localizationLanguage) 
				{
					case "ru":
						languagesDropdown.value = 0;
						break;
					default: 
						languagesDropdown.value = 1;
						break;
				}
			}
			else
			{
				languagesDropdown.value = 1;
			}

			languagesDropdown.onValueChanged.AddListener(
				id =>
				{
					switch (id)
					{
						case 0:
							PlayerPrefs.SetString("LocalizationLanguage", "ru");
							PlayerPrefs.Save();
							break;
						default:
							PlayerPrefs.SetString("LocalizationLanguage", "eng");
							PlayerPrefs.Save();
							break;
					}
				});
		}

		/// <summary>
		/// Camera tuning fields are filled only if the main camera has a CameraController. Each
		/// balance-data storage resource becomes a dropdown option showing its Id and icon. The
		/// panel is then hidden, which also runs OnDisable, and dependencies are injected last.
		/// </summary>
		private void Start()
		{
			var camCtrl = Camera.main.GetComponent<CameraController>();
			if (camCtrl != null)
			{
				InitControls(camCtrl);
			}

			var entries = new List<Dropdown.OptionData>();
			resourceTypeSelector.ClearOptions();
			foreach (var storageResourcesEntry in DataTables.instance.balanceData.Storage.Resources)
			{
				entries.Add(new Dropdown.OptionData(storageResourcesEntry.Key.Id, Storable.GetIcon(storageResourcesEntry.Key)));
			}
			resourceTypeSelector.AddOptions(entries);
			resourceTypeSelector.RefreshShownValue();

			gameObject.SetActive(false);
			GetGUI().Binder.injector.Inject(this);
		}

		/// <summary>
		/// Each toggle is set before its listener is attached, so syncing from stored flags does
		/// not call the handlers. The tutorial and promo toggles are inverted: on means the feature
		/// is shown, while the stored flags are the No…Mode values.
		/// </summary>
		private void OnEnable()
		{
			toggleTutorial.isOn = !LocalDebugData.NoTutorialsMode;
			toggleTutorial.onValueChanged.AddListener(OnToggleNoTutorial);

			shortSportsmenExercises.isOn = LocalDebugData.ShortSportsmenExercisesMode;
			shortSportsmenExercises.onValueChanged.AddListener(OnToggleShortSportsmenExercises);
			
			togglePromos.isOn = !LocalDebugData.NoPromoMode;
			togglePromos.onValueChanged.AddListener(OnTogglePromos);
			
			toggleUseAnyEquipment.isOn = DebugHacks.visitorCanUseAnyEquipment;
			toggleUseAnyEquipment.onValueChanged.AddListener(OnToggleUseAnyEquipment);
			
			fastEquipmentBreakage.isOn = DebugHacks.fastEquipmentBreakage;
			fastEquipmentBreakage.onValueChanged.AddListener(OnToggleFastEquipmentBreakage);
			
			if (deleteSaveTried)
			{
				deleteSaveTried = false;
				btnDeleteSave.targetGraphic.color = deleteSaveOriginalColor;
			}

			// Re-enables the money button in case its one-second cooldown coroutine was cut short
			// when the panel was hidden.
			btnMoarMoney.interactable = true;
		}

		/// <summary>
		/// Removes the toggle listeners added in OnEnable so reopening the panel does not attach
		/// another copy, and returns the panel to anchored position zero, the top of its drag
		/// range.
		/// </summary>
		private void OnDisable()
		{
			toggleTutorial.onValueChanged.RemoveListener(OnToggleNoTutorial);
			shortSportsmenExercises.onValueChanged.RemoveListener(OnToggleShortSportsmenExercises);
			toggleUseAnyEquipment.onValueChanged.RemoveListener(OnToggleUseAnyEquipment);
			fastEquipmentBreakage.onValueChanged.RemoveListener(OnToggleFastEquipmentBreakage);
			dragStartPos = 0;
			rectTransform.anchoredPosition3D = Vector3.zero;
		}

		/// <summary>
		/// Each of these camera setters looks up the CameraController on the main camera at call
		/// time and does nothing when it is absent.
		/// </summary>
		[UsedImplicitly]
		public void TwistThrehsholdChanged(float value)
		{
			var camCtrl = Camera.main.GetComponent<CameraController>();
			if (camCtrl != null)
			{
				camCtrl.cameraMove.twistThreshold = value;
			}
		}

		[UsedImplicitly]
		public void CameraSmoothnessChanged(float value)
		{
			var camCtrl = Camera.main.GetComponent<CameraController>();
			if (camCtrl != null)
			{
				camCtrl.cameraMove.smoothness = value;
			}
		}

		[UsedImplicitly]
		public void PinchThrehsholdChanged(float value)
		{
			var camCtrl = Camera.main.GetComponent<CameraController>();
			if (camCtrl != null)
			{
				camCtrl.cameraMove.pinchThreshold = value;
			}
		}

		[UsedImplicitly]
		public void ZoomMultiplierCahnged(float value)
		{
			var camCtrl = Camera.main.GetComponent<CameraController>();
			if (camCtrl != null)
			{
				camCtrl.cameraZoom.zoomMultiplier = value;
			}
		}

		[UsedImplicitly]
		public void MoveMultiplierChanged(float value)
		{
			var camCtrl = Camera.main.GetComponent<CameraController>();
			if (camCtrl != null)
			{
				camCtrl.cameraMove.moveMultiplier = value;
			}
		}

		private void OnToggleUseAnyEquipment(bool value)
		{
			DebugHacks.visitorCanUseAnyEquipment = value;
		}

		private void OnToggleNoTutorial(bool value)
		{
			// The toggle means tutorials are on, so the stored NoTutorialsMode is its inverse.
			LocalDebugData.NoTutorialsMode = !value;
		}

		private void OnToggleShortSportsmenExercises(bool value)
		{
			LocalDebugData.ShortSportsmenExercisesMode = value;
		}

		private void OnTogglePromos(bool value)
		{
			// Same inversion as the tutorial toggle: on means promos are shown, so NoPromoMode is
			// false.
			LocalDebugData.NoPromoMode = !value;
		}

		private void OnToggleFastEquipmentBreakage(bool value)
		{
			DebugHacks.fastEquipmentBreakage = value;
		}

		private void OnNewDayClick()
		{
			// Dispatches the injected NewDayStarted signal with argument 1; injection happens in
			// Start, so this is null until then.
			NewDayStarted.Dispatch(1);
		}

		private void OneMinuteLeft()
		{
		}

		/// <summary>
		/// The first click only arms and recolours the button. A second click while armed raises
		/// onPerformSaveGameDelete with the remove-from-server toggle's state.
		/// </summary>
		private void OnDeleteClick()
		{
			if (deleteSaveTried)
			{
				onPerformSaveGameDelete?.Invoke(toggleDelteFromServer.isOn);
			}
			else
			{
				deleteSaveTried = true;
				btnDeleteSave.targetGraphic.color = deleteSaveEnabledColor;
			}
		}

		/// <summary>
		/// Both fields must parse as Int32. For example, "100" and "0" raise (100, 0), while an
		/// empty or non-numeric field throws inside Convert.ToInt32 and returns early without
		/// starting the cooldown. After valid input the button is disabled for one second, even
		/// when both values are zero or negative.
		/// </summary>
		private void OnMoarMoneyClick()
		{
			var coins = 0;
			var fitBucks = 0;
			try
			{
				coins = Convert.ToInt32(inputAddCoins.text);
				fitBucks = Convert.ToInt32(inputAddFitBucks.text);
			}
			catch (Exception)
			{
				return;
			}
			if (coins > 0 || fitBucks > 0)
			{
				onAddMoneyEvent?.Invoke(coins, fitBucks);
			}

			btnMoarMoney.interactable = false;
			StartCoroutine(ReEnableMoarMoney());
		}

		/// <summary>
		/// Runs on this object, so hiding the panel within that second stops it; OnEnable then
		/// restores interactable.
		/// </summary>
		IEnumerator ReEnableMoarMoney()
		{
			yield return new WaitForSeconds(1f);
			btnMoarMoney.interactable = true;
		}
		void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
		{
			dragStartPos = rectTransform.anchoredPosition3D.y;
		}

		/// <summary>
		/// The offset is the current pointer's screen y minus the press position's y, applied only
		/// when both raycasts are valid. The new y is clamped to [-(height - dragLimitMargin), 0].
		/// Example: height 800 and margin 50 give a minimum of -750, so a start of 0 with a delta
		/// of -900 lands at -750.
		/// </summary>
		void IDragHandler.OnDrag(PointerEventData eventData)
		{
			if (eventData.pointerCurrentRaycast.isValid && eventData.pointerPressRaycast.isValid)
			{
				var newPos = rectTransform.anchoredPosition3D;
				float dragDelta = eventData.pointerCurrentRaycast.screenPosition.y - eventData.pointerPressRaycast.screenPosition.y;
				float newY = dragStartPos + dragDelta;

				float minPos = -(rectTransform.rect.height - dragLimitMargin);
				if (newY < minPos)
				{
					newY = minPos;
				}
				else if(newY > 0f)
				{
					newY = 0f;
				}
				newPos.y = newY;
				rectTransform.anchoredPosition3D = newPos;
			}
		}

		/// <summary>
		/// Shows each camera value with three decimals. On end of edit, a text that parses updates
		/// the controller; otherwise the field is rewritten with the controller's current value.
		/// Every lambda captures the camCtrl passed in from Start.
		/// </summary>
		private void InitControls(CameraController camCtrl)
		{
			_twistThreshold.text = camCtrl.cameraMove.twistThreshold.ToString("F3");
			_pinchThreshold.text = camCtrl.cameraMove.pinchThreshold.ToString("F3");
			_moveMultiplier.text = camCtrl.cameraMove.moveMultiplier.ToString("F3");

			_smoothness.minValue = 1.0f;
			_smoothness.maxValue = 25.0f;
			_smoothness.value = camCtrl.cameraMove.smoothness;

			_moveThreshold.text = camCtrl.cameraMove.moveThreshold.ToString("F3");
			_zoomMultiplier.text = camCtrl.cameraZoom.zoomMultiplier.ToString("F3");
			_rotationSpeed.text = camCtrl.cameraRotation.rotationSpeed.ToString("F3");

			_twistThreshold.onEndEdit.AddListener(value =>
			{
				float newValue;
				if (float.TryParse(value, out newValue))
				{
					camCtrl.cameraMove.twistThreshold = newValue;
				}
				else
				{
					_twistThreshold.text = camCtrl.cameraMove.twistThreshold.ToString("F3");
				}
			});

			_pinchThreshold.onEndEdit.AddListener(value =>
			{
				float newValue;
				if (float.TryParse(value, out newValue))
				{
					camCtrl.cameraMove.pinchThreshold = newValue;
				}
				else
				{
					_pinchThreshold.text = camCtrl.cameraMove.pinchThreshold.ToString("F3");
				}
			});

			_moveMultiplier.onEndEdit.AddListener(value =>
			{
				float newValue;
				if (float.TryParse(value, out newValue))
				{
					camCtrl.cameraMove.moveMultiplier = newValue;
				}
				else
				{
					_moveMultiplier.text = camCtrl.cameraMove.moveMultiplier.ToString("F3");
				}
			});

			// The slider listener is added only after its range and value are set, so that initial
			// assignment does not write back to the camera.
			_smoothness.onValueChanged.AddListener(value =>
			{
				camCtrl.cameraMove.smoothness = value;
			});

			_moveThreshold.onEndEdit.AddListener(value =>
			{
				float newValue;
				if (float.TryParse(value, out newValue))
				{
					camCtrl.cameraMove.moveThreshold = newValue;
				}
				else
				{
					_moveThreshold.text = camCtrl.cameraMove.moveThreshold.ToString("F3");
				}
			});

			_zoomMultiplier.onEndEdit.AddListener(value =>
			{
				float newValue;
				if (float.TryParse(value, out newValue))
				{
					camCtrl.cameraZoom.zoomMultiplier = newValue;
				}
				else
				{
					_zoomMultiplier.text = camCtrl.cameraZoom.zoomMultiplier.ToString("F3");
				}
			});

			_rotationSpeed.onEndEdit.AddListener(value =>
			{
				float newValue;
				if (float.TryParse(value, out newValue))
				{
					camCtrl.cameraRotation.rotationSpeed = newValue;
				}
				else
				{
					_rotationSpeed.text = camCtrl.cameraRotation.rotationSpeed.ToString("F3");
				}
			});
		}
	}
}
