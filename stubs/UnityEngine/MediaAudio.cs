// Stand-in for Unity (UnityEngine audio): AudioClip, AudioSource, AudioListener; no audio device, sources keep their settings and play state.
namespace UnityEngine
{
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
	public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

	public sealed class AudioClip : Object
	{
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public int samples { get; private set; }
		public int channels { get; private set; } = 2;
		public int frequency { get; private set; } = 44100;
		public bool preloadAudioData { get; set; } = true;
		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

		public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
		public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }
		public bool bypassReverbZones { get; set; }
		// Playback does not advance (no device): time stays where it was set.
		public float time { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; time = 0f; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = clip != null; }
		/// <summary>
		/// Does nothing here, leaving clip and isPlaying as they were; Unity plays the given clip
		/// once on this source.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
		public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
	}
}
