// The game's own sound player: SE and BGM on AudioSources of one lasting object, each sound known by the id that play returns; honours the option switches ApplicationData.IsSE / IsBGM.
using System.Collections.Generic;
using UnityEngine;

public class BriterenSoundManager : MonoBehaviour
{
	/// <summary>
	/// Init makes 16 SE channels followed by 2 BGM channels, 18 AudioSources in all.
	/// </summary>
	const int SeChannelMax = 16;
	const int BgmChannelMax = 2;

	class Channel
	{
		public AudioSource source;
		public bool isBgm;
		/// <summary>
		/// The id of the last sound started here; it stays after the sound ends, and Init sets it
		/// to 0.
		/// </summary>
		public int id;
		/// <summary>
		/// Real time at the start; it ends clips that don't loop and picks the oldest channel to
		/// reuse.
		/// </summary>
		public float startTime;
		/// <summary>
		/// Volume change per real second: above 0 fades in toward targetVolume, below 0 fades out,
		/// 0 holds.
		/// </summary>
		public float fadeRate;
		public float targetVolume;
	}

	private static BriterenSoundManager self = null;
	/// <summary>
	/// Shared by all channels and raised before each use, so ids start at 1 and 0 means nothing
	/// played.
	/// </summary>
	private static int lastId = 0;

	private readonly List<Channel> channels = new List<Channel>();
	private float lastUpdateTime;

	public static BriterenSoundManager Instance
	{
		get
		{
			if (self == null)
			{
				// The first use of Instance makes the object, which then outlives scene loads.
				GameObject obj = new GameObject("BriterenSoundManager");
				DontDestroyOnLoad(obj);
				self = obj.AddComponent<BriterenSoundManager>();
			}
			return self;
		}
	}

	void OnDestroy()
	{
		if (self == this)
		{
			self = null;
		}
	}

	// Makes the channels (once) and silences them all.
	public void Init()
	{
		// Channels are made only once; a later Init just silences them and clears their ids.
		if (channels.Count == 0)
		{
			for (int i = 0; i < SeChannelMax + BgmChannelMax; i++)
			{
				Channel channel = new Channel();
				channel.source = gameObject.AddComponent<AudioSource>();
				channel.source.playOnAwake = false;
				channel.isBgm = i >= SeChannelMax;
				channels.Add(channel);
			}
		}
		foreach (Channel channel in channels)
		{
			channel.source.Stop();
			channel.id = 0;
			channel.fadeRate = 0f;
		}
		// Without this, the first Update step would count the time since before Init.
		lastUpdateTime = Time.realtimeSinceStartup;
	}

	public static int playSe(AudioClip clip, float volume = 1f, float pitch = 1f, bool loop = false, int bus = 1)
	{
		if (clip == null || !ApplicationDataManager.AppData.IsSE)
		{
			// 0 matches no channel, so stop and IsPlaySe ignore it.
			return 0;
		}
		Channel channel = Instance.FreeChannel(false);
		Play(channel, clip, volume, pitch, loop, 0f);
		return channel.id;
	}

	public static int playBgm(AudioClip clip, float volume = 1f, float fadeTime = 0f)
	{
		if (clip == null || !ApplicationDataManager.AppData.IsBGM)
		{
			return 0;
		}
		// Playing BGM stops at once, so the new track has a silent channel.
		stopAllBgm(0f);
		Channel channel = Instance.FreeChannel(true);
		Play(channel, clip, volume, 1f, true, fadeTime);
		return channel.id;
	}

	public static void stop(int id, float fadeTime)
	{
		Channel channel = Instance.Find(id);
		if (channel != null)
		{
			FadeOut(channel, fadeTime);
		}
	}

	public static bool IsPlaySe(int id)
	{
		Channel channel = Instance.Find(id);
		return channel != null && channel.source.isPlaying;
	}

	public static void stopAllBgm(float fadeTime = 0f)
	{
		foreach (Channel channel in Instance.channels)
		{
			if (channel.isBgm && channel.source.isPlaying)
			{
				FadeOut(channel, fadeTime);
			}
		}
	}

	private static void Play(Channel channel, AudioClip clip, float volume, float pitch, bool loop, float fadeTime)
	{
		// A fresh id means any older id of this channel no longer finds it.
		channel.id = ++lastId;
		channel.source.clip = clip;
		channel.source.pitch = pitch;
		channel.source.loop = loop;
		channel.targetVolume = volume;
		channel.source.volume = fadeTime > 0f ? 0f : volume;
		// Fade in from 0, e.g. volume 1 over fadeTime 2 rises 0.5 per second.
		channel.fadeRate = fadeTime > 0f ? volume / fadeTime : 0f;
		channel.startTime = Time.realtimeSinceStartup;
		channel.source.Play();
	}

	private static void FadeOut(Channel channel, float fadeTime)
	{
		if (fadeTime > 0f)
		{
			channel.targetVolume = 0f;
			// The rate comes from the current volume: 0.8 over 0.4 s falls 2 per second.
			channel.fadeRate = -channel.source.volume / fadeTime;
		}
		else
		{
			channel.source.Stop();
			channel.fadeRate = 0f;
		}
	}

	// A silent channel of the kind asked for, else the one playing the longest.
	private Channel FreeChannel(bool isBgm)
	{
		if (channels.Count == 0)
		{
			// Callers may play before Init, which would leave no channels.
			Init();
		}
		Channel oldest = null;
		foreach (Channel channel in channels)
		{
			if (channel.isBgm != isBgm)
			{
				continue;
			}
			if (!channel.source.isPlaying)
			{
				// The first silent channel in list order wins.
				return channel;
			}
			if (oldest == null || channel.startTime < oldest.startTime)
			{
				oldest = channel;
			}
		}
		// When every channel of the kind is busy, the longest-running one is cut off.
		oldest.source.Stop();
		return oldest;
	}

	private Channel Find(int id)
	{
		// Ids from skipped plays (0) never match.
		if (id <= 0)
		{
			return null;
		}
		foreach (Channel channel in channels)
		{
			if (channel.id == id)
			{
				return channel;
			}
		}
		return null;
	}

	// Sound runs on real time: a clip that is not looped ends after its length, fades move the volume.
	void Update()
	{
		float now = Time.realtimeSinceStartup;
		// Real seconds since the last Update, so fades ignore Time.timeScale.
		float step = now - lastUpdateTime;
		lastUpdateTime = now;
		foreach (Channel channel in channels)
		{
			AudioSource source = channel.source;
			if (!source.isPlaying)
			{
				continue;
			}
			// A non-looped clip ends by time: length over |pitch| (floored at 0.01), so 2 s at
			// pitch 2 ends after 1 s.
			if (!source.loop && source.clip != null
				&& now - channel.startTime >= source.clip.length / Mathf.Max(Mathf.Abs(source.pitch), 0.01f))
			{
				source.Stop();
				continue;
			}
			if (channel.fadeRate != 0f)
			{
				source.volume += channel.fadeRate * step;
				if (channel.fadeRate < 0f && source.volume <= 0f)
				{
					// The fade-out ends at 0 and stops the source.
					source.volume = 0f;
					source.Stop();
					channel.fadeRate = 0f;
				}
				else if (channel.fadeRate > 0f && source.volume >= channel.targetVolume)
				{
					// Clamp so the fade-in never overshoots the asked volume.
					source.volume = channel.targetVolume;
					channel.fadeRate = 0f;
				}
			}
		}
	}
}
