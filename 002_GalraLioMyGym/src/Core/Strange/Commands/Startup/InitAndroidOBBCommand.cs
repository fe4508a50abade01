/*
 * On Android, makes sure the game's resources in the main OBB expansion file can be loaded before
 * startup goes on. Execute loops over checks, and each pass either ends the loop or changes some
 * state and checks again. Pause state arrives through ApplicationPausedSignal into isPausedNow,
 * which the awaits poll. Success releases the command. Fatal cases leave it retained until the
 * user confirms the error window, which fails the command and quits.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public class InitAndroidOBBCommand : Command
	{
		private static readonly string resNameToCheckAvailability = "res_check";

		private static readonly string[] neededPermissions =
			new[] {"android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE"};

		private static readonly string dummyActivityClassName = "com.galralio.reloadobbplugin.DummyActivity";

		[Inject]
		public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

		[Inject]
		public IStoreOpener StoreOpener { get; set; }

		[Inject]
		public QuitFromApp QuitFromApp { get; set; }

		[Inject]
		public IModalConfirmWindow ModalConfirmWindow { get; set; }

		bool isPausedNow = false;

		public override async void Execute()
		{
			// Other platforms return before Retain, so the command completes at once and no
			// listener is added.
			if (Application.platform != RuntimePlatform.Android) 
				return;
			ApplicationPausedSignal.AddListener(OnApplicationPausedSignal);
			
			int androidAPILevel = GetAndroidSDKLevel();
			Retain();
			while (true)
			{
				Debug.Log(
					$"OS: {SystemInfo.operatingSystem} (API level: {androidAPILevel}). Current application data path: '{Application.dataPath}'.");
				if (IsResourcesAvailable)
				{
					Debug.Log("Resources are seems to be available...");
					Release();
					break;
				}
				// A dataPath ending in ".obb" is taken as the mounted state; mounted yet without
				// the check asset leaves only reinstalling as a way out.
				if (IsOBBFileMounted)
				{
					// still nothing present, but OBB is mounted - something wrong with OBB, app must be reinstalled
					Debug.LogError("OBB file is mounted but resources are not available (cannot find mandatory resource named '" +
					                 resNameToCheckAvailability + "'). Application must be reinstalled.");
					NotifyUserAboutError("CannotContinue", true);
					break;
				}
				var obbDirectory = ObbDirectory;
				// Null here means no expansion path could be resolved, so the user is told without
				// a store redirect.
				if (obbDirectory == null)
				{
					Debug.LogError("Android external storage directory is not mounted. Cannot continue, it must be mounted first!");
					NotifyUserAboutError("ExternalDirNotMounted", false);
					break;
				}
				var obbFilePath = GetOBBFilePath(obbDirectory, OBBFileType.Main);
				// A null path means the main OBB is not on disk yet, which leads to the download
				// branch below.
				if (obbFilePath != null)
				{
					if (IsOBBFileAccessible(obbFilePath))
					{
						// If the game is already paused, the loop waits for the resume and checks
						// again instead of launching DummyActivity.
						if (isPausedNow)
						{
							// wait until user comes back to app
							while (isPausedNow)
								await Task.Delay(50);
							Debug.Log("OBB Main file seems to be available and accessible (but not mounted): '" + obbFilePath
								+ "'.\nAlready paused, will check for resources again...");
						}
						else
						{
							Debug.Log("OBB Main file seems to be available and accessible (but not mounted): '" + obbFilePath
								+ "'.\nWill invoke DummyActivity, so Unity mounts it...");
							// Launching the activity pauses the game; the do-while always sleeps 2
							// seconds at least once, then keeps polling until the pause signal
							// reports resume, and the loop re-checks resources.
							RunDummyActivity();
							// wait for it to finish
							do
								await Task.Delay(2000);
							while (isPausedNow);
							Debug.Log("Dummy Activity finished, trying to check for resources again...");
						}
					}
					else
					{
						// Runtime permission requests exist only from API level 23; below that, or
						// when GetAndroidSDKLevel fell back to 0, an unreadable file goes straight
						// to the reinstall error.
						if (androidAPILevel >= 23)
						{
							var permissionsInfo = AndroidPermissionsRequester.GetPermissionsState(neededPermissions);
							
							if (permissionsInfo.Count(pi => !pi.granted) > 0)
							{
								Debug.Log("OBB file exists but is not accessible (permissions problem): '" + obbFilePath +
										  "'.\nwill request missing permissions: " + String.Join(",",
											  permissionsInfo.Where(pi => !pi.granted).Select(pi => pi.name).ToArray()) + ".");
							
								await ModalConfirmWindow.QueueModalConfirmMessageAsync(Loc.Get("AndroidOBB.RequestExternalStoragePermissions.Header"),
										Loc.Get("AndroidOBB.RequestExternalStoragePermissions.Message"),
										false,
										Loc.Get("idContinue"),
										"Cancel",
										GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
								
								// Permissions are requested after the explanation window is
								// dismissed; if all end up granted, continue restarts the loop so
								// the file is opened again.
								permissionsInfo = await AndroidPermissionsRequester.RequestPermissionsAsync(permissionsInfo, 100);
								if (permissionsInfo.Any(pi => !pi.granted))
								{
									Debug.LogError("User denied some requested permissions (" +
										String.Join(",", permissionsInfo.Where(pi => !pi.granted).Select(pi => pi.name).ToArray()) +
										"). Cannot continue, permissions must be granted first.");
									NotifyUserAboutError("PermissionsDenied", false);
									break;
								}
								continue;
							}
						}
						Debug.LogError("OBB file exists but is inaccessible (though permissions are granted) and cannot be mounted: '" +
										obbFilePath + "'.\nApplication must be reinstalled.");
						NotifyUserAboutError("CannotContinue", true);
						break;
					}
				}
				else
				{
					Debug.Log("Will download Main OBB file: " + obbFilePath + "...");
					// Starts the download and polls every 100 ms until the main OBB path resolves,
					// then the loop checks mounting and resources again.
					GooglePlayDownloader.FetchOBB();
					do
						await Task.Delay(100);
					while (GetOBBFilePath(obbDirectory, OBBFileType.Main) == null);
					Debug.Log("Main OBB file downloaded, will check if it's mounted...");
				}
			}
			
			ApplicationPausedSignal.RemoveListener(OnApplicationPausedSignal);
		}
		
		private bool IsOBBFileMounted
		{
			get { return Application.dataPath.EndsWith(".obb"); }
		}

		private bool IsResourcesAvailable
		{
			get
			{
				// Resources count as available when the TextAsset named res_check loads and has
				// text.
				var asset = Resources.Load<TextAsset>(resNameToCheckAvailability);
				return asset != null && asset.text != null;
			}
		}

		private string ObbDirectory => GooglePlayDownloader.GetExpansionFilePath();

		private void OnApplicationPausedSignal(bool paused)
		{
			isPausedNow = paused;
		}

		/// <summary>
		/// Builds localization keys from the tag, e.g. "CannotContinue" gives
		/// "AndroidOBBFailed.CannotContinue.Header" and "AndroidOBBFailed.CannotContinue.Message".
		/// The confirm button opens the store page when reinstallNeeded is true, then fails the
		/// retained command and dispatches the quit signal.
		/// </summary>
		private void NotifyUserAboutError(String messageTag, bool reinstallNeeded)
		{
			var header = Loc.Get($"AndroidOBBFailed.{messageTag}.Header");
			var message = Loc.Get($"AndroidOBBFailed.{messageTag}.Message");
			string secondButtonText = Loc.Get("idQuitGame");
			string secondButtonLoc = "Cancel";
			ModalConfirmWindow.QueueModalConfirmMessage(header, message, () =>
			{
				if (reinstallNeeded)
					StoreOpener.OpenStore();
				Fail();
				QuitFromApp.Dispatch(false);
			}, secondButtonText, null, secondButtonLoc, GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
		}

		enum OBBFileType
		{
			Main,
			Patch
		}

		private string GetOBBFilePath(string obbDirectory, OBBFileType obbType)
		{
			if (obbDirectory == null)
				return null;
			switch (obbType)
			{
				case OBBFileType.Main:
					return GooglePlayDownloader.GetMainOBBPath(obbDirectory);
				case OBBFileType.Patch:
					return GooglePlayDownloader.GetPatchOBBPath(obbDirectory);
			}
			return null;
		}

		/// <summary>
		/// A file counts as accessible when it can be opened for reading; any exception, including
		/// a permission error, gives false, and an opened stream is closed at once.
		/// </summary>
		private bool IsOBBFileAccessible(string obbFilePath)
		{
			if (obbFilePath == null) return false;
			bool fileExists = false;
			try
			{
				var obbStream = System.IO.File.OpenRead(obbFilePath);
				if (obbStream != null)
				{
					fileExists = true;
					obbStream.Close();
				}
			}
			catch (Exception)
			{
			}

			return fileExists;
		}

		/// <summary>
		/// Reads android.os.Build.VERSION.SDK_INT through JNI; any exception is logged and 0 is
		/// returned.
		/// </summary>
		public int GetAndroidSDKLevel()
		{
			try
			{
				var clazz = AndroidJNI.FindClass("android/os/Build$VERSION");
				var fieldID = AndroidJNI.GetStaticFieldID(clazz, "SDK_INT", "I");
				var sdkLevel = AndroidJNI.GetStaticIntField(clazz, fieldID);
				return sdkLevel;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return 0;
			}
		}

		/// <summary>
		/// Calls the static Launch method of the Java DummyActivity with the current Unity
		/// activity. A pending JNI exception after the call is logged, described and cleared so it
		/// does not stay pending for later JNI calls.
		/// </summary>
		private static void RunDummyActivity()
		{
			using (var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				var activity = up.GetStatic<AndroidJavaObject>("currentActivity");
				var jc = new AndroidJavaClass(dummyActivityClassName);
				if (jc != null)
				{
					jc.CallStatic("Launch", activity);
					if (AndroidJNI.ExceptionOccurred() != IntPtr.Zero)
					{
						Debug.LogError("Exception occurred while attempting to start activity '" + dummyActivityClassName + "' - is the AndroidManifest.xml incorrect?");
						AndroidJNI.ExceptionDescribe();
						AndroidJNI.ExceptionClear();
					}
				}
				else
				{
					Debug.LogError("Cannot instantiate Java class: '" + dummyActivityClassName + "'!");
				}
			}
		}
	}
}
