/*
 * Plays the serialized tracks as background music in shuffled order, starting in Awake. A
 * coroutine starts a track, waits for that clip's length and repeats while isPlaying holds. Stop
 * ends the loop and fades the AudioSource out, and Play(AudioClip) plays one clip directly.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;


namespace GalraLio.MyGym.View
{
	
	[RequireComponent(typeof(AudioSource))]
	public class Music : MonoBehaviour
	{
		[SerializeField, EditorAssigned]
		private AudioClip[] tracks;

		private AudioSource source;
		
		private bool isPlaying;
		private Coroutine playRoutine;
        private List<AudioClip> randomized;

		private void Awake()
		{
			source = GetComponent<AudioSource>();
			ShufflePlay();
		}

		public void ShufflePlay()
		{
			isPlaying = true;
            playRoutine = StartCoroutine(Play());
		}
        
		private System.Collections.IEnumerator Play() {
			while (isPlaying)
			{
				PlayNextTrack();
				yield return new WaitForSeconds(source.clip.length);
			}
		}

		public void Stop()
		{
			if (playRoutine != null)
			{
				StopCoroutine(playRoutine);
				playRoutine = null;
			}
			isPlaying = false;
			source.DOFade(0f, 0.3f);
		}

		public void Play(AudioClip clip)
		{
			source.clip = clip;
			source.volume = 1f;
			source.Play();
		}

		private void PlayNextTrack()
		{
            // Takes one clip from the front of a shuffled copy of tracks on each call and rebuilds
            // the copy once it is empty, so each entry of tracks comes up once per copy. An empty
            // tracks array leaves nothing at index 0 to take.
            if (randomized == null || randomized.Count == 0)
            {
                randomized = tracks.ToList();
                randomized.Shuffle();
            }
			
			var clip = randomized[0];
		    randomized.RemoveAt(0);
		    
			// Volume is set back to 1 because Stop fades it to 0.
			source.volume = 1f;
			source.clip = clip;
			source.Play();
		}
	}
}
