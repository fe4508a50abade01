/*
 * Sends the game's analytics calls to Firebase Analytics. The constructor subscribes one handler
 * per controller event, and each handler maps its call to a Firebase event. Names and string
 * values are cleaned to lowercase words joined by single underscores. Multi-parameter events are
 * matched on their raw names to standard Firebase events such as unlock-achievement,
 * select-content, sign-up and present-offer. Any other event falls back to a generic conversion of
 * its parameters. DataTables must be injected before a "Watch VideoAd" event arrives, since that
 * case reads a technical setting.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Firebase.Analytics;
using Firebase.InstanceId;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.SpecialOffers;
using UnityEngine;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Core.Analytics.Platforms {
	/// <summary>
	/// https://developers.google.com/analytics/devguides/collection/firebase/
	/// </summary>
	public sealed class FirebasePlatform : IAnalyticsPlatform {

		private IAnalyticsPlatformController controller;
		
		[Inject]
		public DataTables DataTables { get; set; }

		public FirebasePlatform(IAnalyticsPlatformController controller) {
			this.controller = controller;
			controller.onSetCustomerId += OnSetCustomerId;
			controller.onProgressionEvent += OnProgressionEvent;

			controller.onGameEvent += OnGameEvent;
			controller.onDoubleParameterGameEvent += OnDoubleParameterGameEvent;
			controller.onIntParameterGameEvent += OnIntParameterGameEvent;
			controller.onLongParameterGameEvent += OnLongParameterGameEvent;
			controller.onStringParameterGameEvent += OnStringParameterGameEvent;
			controller.onMultiParameterGameEvent += OnMultiParameterGameEvent;

			controller.onSpendMoneyEvent += OnSpendMoneyEvent;
			controller.onAddMoneyEvent += OnAddMoneyEvent;
			
			controller.onTutorialStartEvent += OnTutorialStartEvent;
			controller.onTutorialFinishEvent += OnTutorialFinishEvent;
		}

		/// <summary>
		/// Sets a numeric build-version user property and logs app-open, then completes
		/// synchronously with true.
		/// </summary>
		System.Threading.Tasks.Task<bool> IAnalyticsPlatform.InitAsync() {
			long buildNumeric = new GalraLio.Utils.ExtendedVersion(Application.version).ToNumeric();
			Debug.Log($"Build numeric value is {buildNumeric}");
			FirebaseAnalytics.SetUserProperty("NumericVersion", buildNumeric.ToString());
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
			return System.Threading.Tasks.Task.FromResult(true);
		}

		[System.Diagnostics.Conditional("UNITY_ANDROID"), System.Diagnostics.Conditional("UNITY_IOS")]
		static void CheckInstanceId() {
			FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWith(task => {
				if (!task.IsCanceled && !task.IsFaulted && task.IsCompleted) {
					Debug.Log("Firebase Instance ID Token -> " + task.Result);
				}
			});
		}

		private void OnSetCustomerId(string id) {
			FirebaseAnalytics.SetUserId(id);
		}

		/// <summary>
		/// Each single-parameter overload cleans both the event and parameter names; only the
		/// string overload also cleans the value.
		/// </summary>
		private void OnGameEvent(string eventName) {
			FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName));
		}

		private void OnDoubleParameterGameEvent(string eventName, string paramName, double value) {
			FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName), ConvertToStandardStringFormat(paramName), value);
		}

		private void OnIntParameterGameEvent(string eventName, string paramName, int value) {
			FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName), ConvertToStandardStringFormat(paramName), value);
		}

		private void OnLongParameterGameEvent(string eventName, string paramName, long value) {
			FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName), ConvertToStandardStringFormat(paramName), value);
		}

		private void OnStringParameterGameEvent(string eventName, string paramName, string value) {
			FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName), ConvertToStandardStringFormat(paramName), ConvertToStandardStringFormat(value));
		}

		private void OnMultiParameterGameEvent(string eventName, GameEventParam[] parameters) {
			string foundedEventName = ConvertToStandardStringFormat(eventName);
			// The switch uses the raw name, so the cases must match the caller's spelling exactly,
			// while foundedEventName holds the cleaned form.
			switch (eventName) {
				case "Watch VideoAd": {
					// eCpm is a price per thousand impressions, so dividing by 1000 gives the
					// value of this one view, e.g. 4.2 becomes 0.0042.
					double ecpm = (double) parameters.FirstOrDefault(param => param.paramName.Equals("eCpm")).value / 1000d;
					var customParameters = new List<Parameter>() {
						new Parameter("placement", GetParameterValue(parameters, "Ad Source"))
					};
					// Value and currency are attached only when the technical setting allows it;
					// the placement is always sent.
					if (DataTables.TechnicalSettings.SendAdEcpmToFirebase) {
						customParameters.Add(new Parameter(FirebaseAnalytics.ParameterValue, ecpm));
						customParameters.Add(new Parameter(FirebaseAnalytics.ParameterCurrency, "USD"));
					}
					FirebaseAnalytics.LogEvent(foundedEventName, customParameters.ToArray());
					break;
				}
				
				case "Achievement Completed":
					FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventUnlockAchievement,
						new Parameter(FirebaseAnalytics.ParameterAchievementId, GetParameterValue(parameters, "Achievement id")));
					break;				
				
				case "Application Quit":
					FirebaseAnalytics.SetSessionTimeoutDuration(
						TimeSpan.FromSeconds((float) parameters.FirstOrDefault(p => p.paramName == "Time").value));
					break;
				
				case "Equipment Select":
					FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSelectContent,
						new Parameter(FirebaseAnalytics.ParameterItemId, GetParameterValue(parameters, "Equipment Name")),
						new Parameter(FirebaseAnalytics.ParameterContentType, "Equipment"));
					break;
				
				case "Connect to Facebook":
					FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSignUp,
						new Parameter(FirebaseAnalytics.ParameterSignUpMethod, "Facebook"));
					break;
				
				case "In-app Purchase":
					// The purchase is logged only when "Purchase source" parses as an OfferType;
					// any other source logs nothing.
					if (Enum.TryParse<OfferType>(GetParameterValue(parameters, "Purchase source"), out OfferType offerType)) {
						FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventPresentOffer,
							new Parameter(FirebaseAnalytics.ParameterItemId, GetParameterValue(parameters, "Purchase Id")),
							new Parameter(FirebaseAnalytics.ParameterItemCategory, offerType.ToString()));
					}
					break;
				
				default:
					FirebaseAnalytics.LogEvent(foundedEventName, GetDefaultParameters(parameters).ToArray());
					break;
			}
		}

		private string GetParameterValue(GameEventParam[] parameters, string paramName) {
			// Falls back to "<empty>" when the matched parameter's value is null.
			return parameters.FirstOrDefault(p => p.paramName == paramName).value?.ToString() ?? "<empty>";
		}

		private void OnProgressionEvent(int level) {
			// Levels 5, 10, 20 and 30 also log a milestone event such as "Level_20_reach", before
			// the standard level-up event that every level logs.
			switch (level) {
				case 5:
				case 10:
				case 20:
				case 30:
					FirebaseAnalytics.LogEvent($"Level_{level}_reach");
					break;
			}
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp,
				new Parameter(FirebaseAnalytics.ParameterLevel, level));
		}

		/// <summary>
		/// Only the currency name and amount reach Firebase; the spending info is not sent.
		/// </summary>
		private void OnSpendMoneyEvent(string currency, int amount, SpendingInfo info) {
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency,
				new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, currency),
				new Parameter(FirebaseAnalytics.ParameterValue, amount));
		}

		private void OnAddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp) {
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEarnVirtualCurrency,
				new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, currency),
				new Parameter(FirebaseAnalytics.ParameterValue, amount));
		}

		private void OnTutorialStartEvent() {
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialBegin);
		}
		
		private void OnTutorialFinishEvent() {
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialComplete);
		}
		
		/// <summary>
		/// A null array gives an empty list. Floating values become doubles, integer types up to 32
		/// bits become Int32, and long and ulong become Int64. Anything else, null included, is
		/// sent as a cleaned string, so text values are lowercased too.
		/// </summary>
		private List<Parameter> GetDefaultParameters(GameEventParam[] parameters) {
			var firebaseParameters = new List<Parameter>();
			if (parameters == null) {
				return firebaseParameters;
			}
			
			foreach (GameEventParam param in parameters) {
				var name = ConvertToStandardStringFormat(param.paramName);
				switch (param.value) {
					case float _:
					case double _:
						firebaseParameters.Add(new Parameter(name, Convert.ToDouble(param.value)));
						break;

					case int _:
					case uint _:
					case sbyte _:
					case byte _:
					case short _:
					case ushort _:
						firebaseParameters.Add(new Parameter(name, Convert.ToInt32(param.value)));
						break;

					case long _:
					case ulong _:
						firebaseParameters.Add(new Parameter(name, Convert.ToInt64(param.value)));
						break;
					
					default:
						firebaseParameters.Add(new Parameter(name, ConvertToStandardStringFormat(param.value?.ToString())));
						break;
				}
			}

			return firebaseParameters;
		}

		/// <summary>
		/// Null or empty input gives an empty string. For example, "Fix Help - Shared" becomes
		/// "Fix_Help___Shared", then "Fix_Help_Shared", then "fix_help_shared".
		/// </summary>
		private string ConvertToStandardStringFormat([CanBeNull] string value) {
			if (string.IsNullOrEmpty(value)) {
				return string.Empty;
			}

			// exact only letters, numbers and underscore in event name
			string clearName = Regex.Replace(value, @"[\W]", "_");

			// don't allow double (or more) underscore in event name
			clearName = Regex.Replace(clearName, @"[_]{2,}", "_");
			
			return clearName.ToLower();
		}
	}
}
