/*
 * Defines a ScriptableObject asset that holds link strings, the main scene name, a remote-config
 * switch and two async texture upload time slices, one for startup and one for in-game.
 * InspectorSettings exposes the asset, typed on this data class.
 */
using UnityEngine;
using GalraLio.MyGym.Core.Strange.Entities;

namespace GalraLio.MyGym.Core
{
	[CreateAssetMenu]
	public class AppSettingsData : ScriptableObject
	{
		[Header("Links")]
		public string SupportEmail;
		public string GalraLioSite;
		public string FacebookId;
		public string InstagramId;
		public string PrivacyPolicy;
		public string TermsOfUse;

		[Header("Scenes")]
		public string MainSceneName;

		[Tooltip("Using Remote Configs")]
		public bool UseRemoteConfig;

		[Header("System settings")]
		[Tooltip(
			"Async Texture upload time when starting game, until splash screen. See QualitySettings.asyncUploadTimeSlice documentation for details."
		)]
		[SerializeField]
		public int AsyncUploadTimeSliceStartup = 33;

		[Tooltip(
			"Async Texture upload time when starting game, until splash screen. See QualitySettings.asyncUploadTimeSlice documentation for details."
		)]
		[SerializeField]
		public int AsyncUploadTimeSliceInGame = 4;
	}

	/// <summary>
	/// Binds AppSettingsData to the generic InspectorSettings base and adds no members of its own.
	/// </summary>
	public class AppSettings : InspectorSettings<AppSettingsData>
	{
	}
}
