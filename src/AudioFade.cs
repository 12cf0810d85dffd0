using UnityEngine;

namespace Cyderia
{
	/// <summary>
	/// Lowers source's volume by fadeSpeed per second; at zero it stops the source, puts the volume
	/// back to what it was when the fade began and removes itself.
	/// </summary>
	public class AudioFade : MonoBehaviour
	{
		public AudioSource source;
		public float fadeSpeed = 0.5f;
		public int audioIndex;
		
		private float startVolume;
		
		void Start()
		{
			if(source != null)
				startVolume = source.volume;
		}
		
		void Update()
		{
			if(source == null)
			{
				Destroy(this);
				return;
			}
			
			float volume = source.volume - fadeSpeed * Time.deltaTime;
			if(volume > 0)
			{
				source.volume = volume;
				return;
			}
			
			NDebug.Log("Fade done on channel " + audioIndex);
			source.Stop();
			source.volume = startVolume;
			Destroy(this);
		}
	}
}
