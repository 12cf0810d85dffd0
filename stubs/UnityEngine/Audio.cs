// Stand-in for UnityEngine audio (AudioSource, AudioClip, AudioListener, FFTWindow): play state and timing, no sound output.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples;
		public int frequency;
		public int channels;

		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		// Unity 3.5's AudioClip.Create; the host makes blank clips with it.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D = false, bool stream = false)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public float time;
		float _volume = 1f;
		bool playing;
		bool paused;
		int lastFrame;
		List<AudioClip> shots = new List<AudioClip>();
		List<float> shotTimes = new List<float>();

		public float volume
		{
			get { return _volume; }
			set { _volume = Mathf.Clamp01(value); }
		}

		// True while the clip or a one-shot is sounding; a paused, disabled or inactive source is not playing.
		public bool isPlaying { get { return (playing || shots.Count > 0) && enabled && gameObject.live; } }

		// The one-shots still sounding (the host shows them; isPlaying counts them).
		public AudioClip[] oneShotClips { get { return shots.ToArray(); } }

		// Play after Pause resumes where it stopped; otherwise it starts from the beginning.
		public void Play()
		{
			if(clip == null)
				return;
			if(!paused)
				time = 0f;
			paused = false;
			playing = true;
			lastFrame = Time.frameCount;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			time = 0f;
			shots.Clear();
			shotTimes.Clear();
		}

		public void Pause()
		{
			if(playing)
				paused = true;
			playing = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if(clip == null)
				return;
			shots.Add(clip);
			shotTimes.Add(0f);
			lastFrame = Time.frameCount;
		}

		protected internal override void EngineUpdate()
		{
			// Switching the source off, or its object (no update here for a frame), stops it, as in the engine.
			if(!enabled || Time.frameCount - lastFrame > 1)
				Stop();
			lastFrame = Time.frameCount;
			if(AudioListener.pause)
				return;
			float step = Time.deltaTime * Mathf.Abs(pitch);
			if(playing)
			{
				if(clip == null)
					playing = false;
				else
				{
					time += step;
					if(time >= clip.length)
					{
						if(loop && clip.length > 0f)
							time %= clip.length;
						else if(!loop)
						{
							playing = false;
							time = 0f;
						}
					}
				}
			}
			for(int i = shots.Count - 1; i >= 0; i--)
			{
				shotTimes[i] += step;
				if(shotTimes[i] >= shots[i].length)
				{
					shots.RemoveAt(i);
					shotTimes.RemoveAt(i);
				}
			}
		}
	}

	public class AudioListener : Behaviour
	{
		static float _volume = 1f;
		public static bool pause;

		public static float volume
		{
			get { return _volume; }
			set { _volume = Mathf.Clamp01(value); }
		}

		// Nothing is mixed here, so the spectrum is silence.
		public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			System.Array.Clear(samples, 0, samples.Length);
		}
	}

	public enum FFTWindow
	{
		Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris
	}
}
