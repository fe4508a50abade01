/*
 * Plays sound effects and is reached through the static instance set in Awake. Each effect method
 * hands its clip to PlayOneShot, which rotates over the object's AudioSources. The music and sound
 * flags drive two exposed mixer parameters and are saved in PlayerPrefs. Mute and UnMute silence
 * both groups for a while without changing the saved flags, which UnMute applies again.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;

namespace GalraLio.MyGym.View
{
	
	[RequireComponent(typeof(AudioSource))]
	public class Sound : MonoBehaviour
	{
		/// <summary>
		/// These PlayerPrefs keys hold 1 for enabled and 0 for disabled.
		/// </summary>
		private static readonly string musicSettingsProperty = "MusicEnabled";
		private static readonly string soundSettingsProperty = "SoundEnabled";
		/// <summary>
		/// These are the names of exposed AudioMixer parameters that EnableMixerGroup sets.
		/// </summary>
		private static readonly string mixerGroupSound = "Sound";
		private static readonly string mixerGropuMusic = "Music";
		
		#region Private Fields
		
		[SerializeField]
		protected AudioMixer audioMixer;

		[SerializeField]
		protected AudioClip windowOpen;

		[SerializeField]
		protected AudioClip claim;
		
		[SerializeField]
		protected AudioClip newVisitor;

		[SerializeField]
		protected AudioClip levelUp;

		[SerializeField]
		protected AudioClip visitorSelection;

		[SerializeField]
		protected AudioClip equipSelection;

		private AudioSource[] source;
		
		private int lastSourceIdx;

		private bool isMusicEnabled;
		
		private bool isSoundEnabled;

		/// <summary>
		/// While this is true, flag changes are stored and saved but reach the mixer only on
		/// UnMute.
		/// </summary>
		private bool temporaryMuted;
		#endregion

		#region Public Properties

		public static Sound instance { get; private set; }
		
		public bool MusicOn {
			get { return isMusicEnabled; } 
			set { SetMusicOn(value);}
		}

		public bool SoundOn {
			get { return isSoundEnabled; } 
			set { SetSoundOn(value);}
		}
		
		#endregion
        
        #region Engine Methods
        
		[UsedImplicitly]
		private void Awake()
		{
			instance = this;
			source = GetComponents<AudioSource>();
		}

		[UsedImplicitly]
		private void Start()
		{
			// A missing key reads as 1, so both groups start enabled on the first run. The setters
			// also write the values back.
			SetMusicOn(PlayerPrefs.GetInt(musicSettingsProperty, 1) != 0);
			SetSoundOn(PlayerPrefs.GetInt(soundSettingsProperty, 1) != 0);
		}

		public void Mute()
		{
			EnableMixerGroup(mixerGropuMusic, false);
			EnableMixerGroup(mixerGroupSound, false);
			temporaryMuted = true;
		}

		public void UnMute()
		{
			// Without an earlier Mute this does nothing.
			if (temporaryMuted)
			{
				temporaryMuted = false;
				EnableMixerGroup(mixerGropuMusic, isMusicEnabled);
				EnableMixerGroup(mixerGroupSound, isSoundEnabled);
			}
		}

		#endregion
        
	    public void WindowOpen(float volumeScale = 1f)
        {
            PlayOneShot(windowOpen, volumeScale);
        }

        public void Claim(float volumeScale = 1f)
        {
            PlayOneShot(claim, volumeScale);
        }

        public void NewVisitor(float volumeScale = 1f)
        {
            PlayOneShot(newVisitor, volumeScale);
        }
	    
        public void LevelUp(float volumeScale = 1f)
        {
            PlayOneShot(levelUp, volumeScale);
        }

		public void VisitorSelect(float volumeScale = 1f)
		{
			PlayOneShot(visitorSelection, volumeScale);
        }

		public void EquipmentSelect(float volumeScale = 1f)
		{
			PlayOneShot(equipSelection, volumeScale);
		}

		#region Private Methods

		private void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			// With sound off the clip is not played at all, on top of the mixer group being
			// silenced.
			if (!SoundOn)
				return;
			
			if (clip == null)
			{
				Debug.LogWarning("Trying to play NULL clip");
				return;
			}
			
			// The index cycles through 1, 2, 0, 1 and so on, so overlapping one-shots spread over
			// three sources. The object needs at least three AudioSource components for this
			// indexing to work.
			lastSourceIdx++;
			lastSourceIdx %= 3;
            source[lastSourceIdx].PlayOneShot(clip, volumeScale);
		}
        
		private void Play(AudioClip clip)
		{
			if (!SoundOn)
				return;
			
			if (clip == null)
			{
				Debug.LogWarning("Trying to play NULL clip");
				return;
			}
			
			// This uses the same rotation as PlayOneShot, but assigning the clip and calling Play
			// restarts whatever that source was playing.
			lastSourceIdx++;
			lastSourceIdx %= 3;
            source[lastSourceIdx].clip = clip;
			source[lastSourceIdx].Play();
		}
		
		private void SetMusicOn(bool value)
		{
			if(!temporaryMuted)
				EnableMixerGroup(mixerGropuMusic, value);   

			isMusicEnabled = value;
			
			PlayerPrefs.SetInt(musicSettingsProperty, value ? 1 : 0);
			PlayerPrefs.Save();
		}
		
		private void SetSoundOn(bool value)
		{
			if(!temporaryMuted)
				EnableMixerGroup(mixerGroupSound, value);
			
			isSoundEnabled = value;
			
			PlayerPrefs.SetInt(soundSettingsProperty, value ? 1 : 0);
			PlayerPrefs.Save();
		}

		private void EnableMixerGroup(string groupName, bool value)
		{
			if (audioMixer != null)
			{
				// 0 dB leaves the group at its mixed level, and -80 dB is the mixer's floor, which
				// silences it.
				audioMixer.SetFloat(groupName, value ? 0f : -80f);
			}
			else
			{
				Debug.LogError("audioMixer == null");
			}
		}

		private bool IsEnabledMixerGroup(string groupName)
		{
			float value = 0f;
			
			if (audioMixer != null)
			{
				audioMixer.GetFloat(groupName, out value);
			}
			else
			{
				Debug.LogError("audioMixer == null");
			}

			// A parameter at 0 dB counts as enabled. With no mixer the value stays 0, so this
			// returns true.
			return Mathf.Abs(value) < Mathf.Epsilon;
		}
		
		#endregion
	}

}
