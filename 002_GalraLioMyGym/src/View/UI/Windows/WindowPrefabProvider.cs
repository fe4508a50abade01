/*
 * Picks which window prefab to open for a window type, choosing among A/B test variants. Prepare
 * runs after injection and loads every Window under the Resources "Windows" folder once, recording
 * each one's name, type, variant key and default flag. It then unloads unused assets, so later
 * lookups match against these records and load only the chosen prefab by name. When the A/B tester
 * reports a test for the type, the variant with the tester's key is used. Otherwise, or when no
 * variant matches, the default variant is used, then any window of that type, and finally
 * NoSuchWindowFoundException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Configs;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
	public class WindowPrefabProvider : IWindowPrefabProvider
	{
		[Inject]
		public IAbTester AbTester { get; set; }

		private string pathPrefix = "Windows";

		private List<WindowExtract> windowExtracts; 

		[PostConstruct]
		public void Prepare()
		{
			var all = UnityEngine.Resources.LoadAll<Window>(pathPrefix);
			windowExtracts = new List<WindowExtract>(all.Length);
			for (int i = 0; i < all.Length; i++)
			{
				windowExtracts.Add(WindowExtract.FromResource(all[i]));
			}
			// Lets Unity release prefab assets that are no longer referenced, since only the
			// extracted records are kept.
			UnityEngine.Resources.UnloadUnusedAssets();
		}

		public Window GetWindowById(WindowType id)
		{
			if (!AbTester.IsWindowTesting(id))
				return DefaultWindow(id);
			
			var key = AbTester.GetWindowKey(id);
			// A default variant's Key reads "default", so a test key of "default" also matches it.
			var windowsByType = windowExtracts.FirstOrDefault(extract => extract.Type.Equals(id) && extract.Key == key);
			if (windowsByType != null)
				return UnityEngine.Resources.Load<Window>(pathPrefix + "/" + windowsByType.PrefabName);

			Debug.LogWarning($"Can not find {id} window with key {key}, returning default");
			return DefaultWindow(id);
		}

		private Window DefaultWindow(WindowType id)
		{
			var defaultVariant = windowExtracts.FirstOrDefault(extract => extract.Type.Equals(id) && extract.IsDefaultVariant);

			if (defaultVariant != null)
				return UnityEngine.Resources.Load<Window>(pathPrefix + "/" + defaultVariant.PrefabName);

			Debug.LogWarning($"Can not find default variant for window {id}, result is undeterminated");
			// With no default flagged, the first record of the type in load order is used.
			var windowsByType = windowExtracts.FirstOrDefault(extract => extract.Type.Equals(id));

			if (windowsByType != null)
				return UnityEngine.Resources.Load<Window>(pathPrefix + "/" + windowsByType.PrefabName);

			throw new NoSuchWindowFoundException($"Cannot find any window widh type {id}");
		}

		private class WindowExtract
		{
			public string PrefabName { get; set; }
			public WindowType Type { get; set; }
			public string Key { get; set; }
			public bool IsDefaultVariant { get; set; }

			public static WindowExtract FromResource(Window windowObject)
			{
				return new WindowExtract()
				{
					PrefabName = windowObject.name,
					Type = windowObject.Type,
					Key = windowObject.GetComponent<AbTestingVariant>()?.Key,
					IsDefaultVariant = windowObject.GetComponent<AbTestingVariant>() == null ||
					                   windowObject.GetComponent<AbTestingVariant>().IsDefault
				};
			}
		}
	}

	[Serializable]
	public class NoSuchWindowFoundException : Exception
	{
		public NoSuchWindowFoundException()
		{
		}

		public NoSuchWindowFoundException(string message) : base(message)
		{
		}

		public NoSuchWindowFoundException(string message, Exception inner) : base(message, inner)
		{
		}

		protected NoSuchWindowFoundException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
