/*
 * Controls music, ambient sound, one extra AudioSource and two AudioMixer parameters, "Master" and
 * "SoundEffect", each with its own timed volume fade. A Change* call only stores a target, a
 * duration and a request flag. The next unpaused Update records the start time and current level,
 * then moves toward the target each frame and snaps to it once the elapsed fraction passes 1.
 * Mixer parameters are in decibels, so their targets go through VolumeLogarithm and their fades
 * interpolate in linear amplitude. Mute and Unmute pairs save a level and restore it, separately
 * from the fades.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioController : MonoBehaviour
{
	[SerializeField]
	private GameController gameController;

	[Space(10)]
	[SerializeField]
	private AudioSource musicSource;
	[SerializeField]
	private AudioClip[] music;

	[Space(10)]
	[SerializeField]
	private AudioSource envSoundSource;
	[SerializeField]
	private AudioClip[] envSounds;

	[Space(10)]
	[SerializeField]
	private AudioMixer audioMixer;

	/// <summary>
	/// Master fade state: the target in dB, the duration in seconds, a request flag set by
	/// ChangeMasterVolume, a running flag, and the time and dB value recorded when the fade began.
	/// The other four groups follow the same layout.
	/// </summary>
	private float targetMasterVolume;
	private float masterVolumeTransitionTime;
	private bool masterVolumeTransitionStart;
	private bool masterVolumeTransitionNow;
	private float masterVolumeTransitionStartTime;
	private float masterVolumeTransitionStartValue;

	private float targetMusicVolume;
	private float musicVolumeTransitionTime;
	private bool musicVolumeTransitionStart;
	private bool musicVolumeTransitionNow;
	private float musicVolumeTransitionStartTime;
	private float musicVolumeTransitionStartValue;

	private float targetEnvSoundVolume;
	private float envSoundVolumeTransitionTime;
	private bool envSoundVolumeTransitionStart;
	private bool envSoundVolumeTransitionNow;
	private float envSoundVolumeTransitionStartTime;
	private float envSoundVolumeTransitionStartValue;
	
	/// <summary>
	/// Only one external source can fade at a time; a new ChangeAudioSourceVolume call replaces it
	/// and restarts from that source's current volume.
	/// </summary>
	private AudioSource targetAudioSource;
	private float targetAudioSourceVolume;
	private float audioSourceVolumeTransitionTime;
	private bool audioSourceVolumeTransitionStart;
	private bool audioSourceVolumeTransitionNow;
	private float audioSourceVolumeTransitionStartTime;
	private float audioSourceVolumeTransitionStartValue;

	private float targetSoundEffectVolume;
	private float soundEffectVolumeTransitionTime;
	private bool soundEffectVolumeTransitionStart;
	private bool soundEffectVolumeTransitionNow;
	private float soundEffectVolumeTransitionStartTime;
	private float soundEffectVolumeTransitionStartValue;

	/// <summary>
	/// Levels that the Unmute methods restore; mixer values are in dB and source volumes are
	/// linear.
	/// </summary>
	private float savedVolumeMaster;
	private float savedVolumeMusic = 1.0f;
	private float savedVolumeEnvSound = 1.0f;
	private float savedVolumeSoundEffect;


	// Start is called before the first frame update
	void Start ()
	{
		// Seeds the saved sound-effect level from the mixer, so UnmuteSoundEffect before any
		// MuteSoundEffect restores the starting level.
		audioMixer.GetFloat("Master", out masterVolumeTransitionStartValue);
		audioMixer.GetFloat("SoundEffect", out soundEffectVolumeTransitionStartValue);
		savedVolumeSoundEffect = soundEffectVolumeTransitionStartValue;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While paused no fade advances, and Time.time also stops at a time scale of 0, so a fade
		// resumes near where it left off.
		if (gameController.GetPause())
		{
			return;
		}

		// The request is taken up here rather than in ChangeMasterVolume, so the start time and
		// the current dB level come from the frame the fade actually begins.
		if (masterVolumeTransitionStart)
		{
			masterVolumeTransitionStart = false;
			masterVolumeTransitionNow = true;
			masterVolumeTransitionStartTime = Time.time;
			audioMixer.GetFloat("Master", out masterVolumeTransitionStartValue);
		}
		if (masterVolumeTransitionNow)
		{
			if (masterVolumeTransitionTime > 0)
			{
				// Fraction of the fade elapsed; 0.5 s into a 2 s fade gives 0.25. Past 1 the fade
				// ends with an exact write of the target.
				float sec = (Time.time - masterVolumeTransitionStartTime) / masterVolumeTransitionTime;
				if (sec>1.0f)
				{
					masterVolumeTransitionNow = false;
					audioMixer.SetFloat("Master", targetMasterVolume);
				}
				else
				{
					// Interpolates in linear amplitude, not in dB: halfway from -80 dB (0.0001) to
					// 0 dB (1) gives 0.50005, which is written as about -6 dB.
					audioMixer.SetFloat("Master", VolumeLogarithm(LerpFloat(VolumeDeLogarithm(masterVolumeTransitionStartValue), VolumeDeLogarithm(targetMasterVolume), sec)));
				}
			}
			else
			{
				// A zero or negative duration applies the target on the first frame after the
				// request.
				masterVolumeTransitionNow = false;
				audioMixer.SetFloat("Master", targetMasterVolume);
			}
		}

		if (musicVolumeTransitionStart)
		{
			musicVolumeTransitionStart = false;
			musicVolumeTransitionNow = true;
			musicVolumeTransitionStartTime = Time.time;
			// Source volumes are linear, so the music and ambient fades interpolate the volume
			// directly.
			musicVolumeTransitionStartValue = musicSource.volume;
		}
		if (musicVolumeTransitionNow)
		{
			if (musicVolumeTransitionTime > 0)
			{
				float sec = (Time.time - musicVolumeTransitionStartTime) / musicVolumeTransitionTime;
				if (sec>1.0f)
				{
					musicVolumeTransitionNow = false;
					musicSource.volume = targetMusicVolume;
				}
				else
				{
					musicSource.volume = LerpFloat(musicVolumeTransitionStartValue, targetMusicVolume, sec);
				}
			}
			else
			{
				musicVolumeTransitionNow = false;
				musicSource.volume = targetMusicVolume;
			}
		}

		if (envSoundVolumeTransitionStart)
		{
			envSoundVolumeTransitionStart = false;
			envSoundVolumeTransitionNow = true;
			envSoundVolumeTransitionStartTime = Time.time;
			envSoundVolumeTransitionStartValue = envSoundSource.volume;
		}
		if (envSoundVolumeTransitionNow)
		{
			if (envSoundVolumeTransitionTime > 0)
			{
				float sec = (Time.time - envSoundVolumeTransitionStartTime) / envSoundVolumeTransitionTime;
				if (sec>1.0f)
				{
					envSoundVolumeTransitionNow = false;
					envSoundSource.volume = targetEnvSoundVolume;
				}
				else
				{
					envSoundSource.volume = LerpFloat(envSoundVolumeTransitionStartValue, targetEnvSoundVolume, sec);
				}
			}
			else
			{
				envSoundVolumeTransitionNow = false;
				envSoundSource.volume = targetEnvSoundVolume;
			}
		}

		if (targetAudioSource != null)
		{
			if (audioSourceVolumeTransitionStart)
			{
				audioSourceVolumeTransitionStart = false;
				audioSourceVolumeTransitionNow = true;
				audioSourceVolumeTransitionStartTime = Time.time;
				audioSourceVolumeTransitionStartValue = targetAudioSource.volume;
			}
			if (audioSourceVolumeTransitionNow)
			{
				if (audioSourceVolumeTransitionTime > 0)
				{
					float sec = (Time.time - audioSourceVolumeTransitionStartTime) / audioSourceVolumeTransitionTime;
					if (sec>1.0f)
					{
						audioSourceVolumeTransitionNow = false;
						targetAudioSource.volume = targetAudioSourceVolume;
					}
					else
					{
						targetAudioSource.volume = LerpFloat(audioSourceVolumeTransitionStartValue, targetAudioSourceVolume, sec);
					}
				}
				else
				{
					audioSourceVolumeTransitionNow = false;
					targetAudioSource.volume = targetAudioSourceVolume;
				}
			}
		}

		if (soundEffectVolumeTransitionStart)
		{
			soundEffectVolumeTransitionStart = false;
			soundEffectVolumeTransitionNow = true;
			soundEffectVolumeTransitionStartTime = Time.time;
			audioMixer.GetFloat("SoundEffect", out soundEffectVolumeTransitionStartValue);
		}
		if (soundEffectVolumeTransitionNow)
		{
			if (soundEffectVolumeTransitionTime > 0)
			{
				float sec = (Time.time - soundEffectVolumeTransitionStartTime) / soundEffectVolumeTransitionTime;
				if (sec>1.0f)
				{
					soundEffectVolumeTransitionNow = false;
					audioMixer.SetFloat("SoundEffect", targetSoundEffectVolume);
				}
				else
				{
					audioMixer.SetFloat("SoundEffect", VolumeLogarithm(LerpFloat(VolumeDeLogarithm(soundEffectVolumeTransitionStartValue), VolumeDeLogarithm(targetSoundEffectVolume), sec)));
				}
			}
			else
			{
				soundEffectVolumeTransitionNow = false;
				audioMixer.SetFloat("SoundEffect", targetSoundEffectVolume);
			}
		}
	}

	public void StartMusic (int num, bool loop, float pitch, float volume, float fadein)
	{
		// With a fade-in, the source is first set to 0 so the fade that starts on the next Update
		// begins from silence. Otherwise any pending or running music fade is cancelled so it
		// cannot overwrite the volume set here.
		if (fadein>0)
		{
			musicSource.volume = 0;
			ChangeMusicVolume(volume, fadein);
		}
		else
		{
			musicVolumeTransitionStart = musicVolumeTransitionNow = false;
			musicSource.volume = volume;
		}

		// An index past the clip array leaves the previous clip alone, but the volume change above
		// has already happened.
		if(num < music.Length)
		{
			musicSource.clip = music[num];
			musicSource.loop = loop;
			musicSource.pitch = pitch;
			musicSource.Play();
		}
	}

	public void StartEnvSounds (int num, bool loop, float pitch, float volume, float fadein)
	{
		if (fadein>0)
		{
			envSoundSource.volume = 0;
			ChangeEnvSoundVolume(volume, fadein);
		}
		else
		{
			envSoundVolumeTransitionStart = envSoundVolumeTransitionNow = false;
			envSoundSource.volume = volume;
		}

		if(num < envSounds.Length)
		{
			envSoundSource.clip = envSounds[num];
			envSoundSource.loop = loop;
			envSoundSource.pitch = pitch;
			envSoundSource.Play();
		}
	}

	public void StopMusic ()
	{
		musicSource.Stop();
	}

	public void StopEnvSound ()
	{
		envSoundSource.Stop();
	}

	/// <summary>
	/// Saves the current Master level in dB and drops it to -80 dB, the same floor that
	/// VolumeLogarithm clamps to.
	/// </summary>
	public void MuteMaster()
	{
		audioMixer.GetFloat("Master", out savedVolumeMaster);
		audioMixer.SetFloat("Master", -80);
	}

	public void UnmuteMaster()
	{
		audioMixer.SetFloat("Master", savedVolumeMaster);
	}

	public void MuteMusic()
	{
		savedVolumeMusic = musicSource.volume;
		musicSource.volume = 0;
	}

	public void UnmuteMusic()
	{
		// Any exception while restoring the volume is logged instead of reaching the caller.
		try
		{
			musicSource.volume = savedVolumeMusic;
		}
		catch (System.Exception error)
		{
			Debug.Log(error.Message);
		}
	}

	public void MuteEnvSound()
	{
		savedVolumeEnvSound = envSoundSource.volume;
		envSoundSource.volume = 0;
	}

	public void UnmuteEnvSound()
	{
		envSoundSource.volume = savedVolumeEnvSound;
	}

	public void MuteSoundEffect()
	{
		audioMixer.GetFloat("SoundEffect", out savedVolumeSoundEffect);
		audioMixer.SetFloat("SoundEffect", -80);
	}

	public void UnmuteSoundEffect()
	{
		audioMixer.SetFloat("SoundEffect", savedVolumeSoundEffect);
	}

	/// <summary>
	/// target is a linear gain, clamped to 0.0001..10 and converted to dB: 1 gives 0 dB, 0.5 about
	/// -6 dB and 0 gives -80 dB.
	/// </summary>
	public void ChangeMasterVolume (float target, float time)
	{
		targetMasterVolume = VolumeLogarithm(target);
		masterVolumeTransitionTime = time;
		masterVolumeTransitionStart = true;
	}

	/// <summary>
	/// Unlike the mixer methods, target is stored as a plain AudioSource volume.
	/// </summary>
	public void ChangeMusicVolume (float target, float time)
	{
		targetMusicVolume = target;
		musicVolumeTransitionTime = time;
		musicVolumeTransitionStart = true;
	}

	public void ChangeEnvSoundVolume (float target, float time)
	{
		targetEnvSoundVolume = target;
		envSoundVolumeTransitionTime = time;
		envSoundVolumeTransitionStart = true;
	}

	public void ChangeAudioSourceVolume (AudioSource target, float targetVolume, float time)
	{
		targetAudioSource = target;
		targetAudioSourceVolume = targetVolume;
		audioSourceVolumeTransitionTime = time;
		audioSourceVolumeTransitionStart = true;
	}

	public void ChangeSoundEffectVolume (float target, float time)
	{
		targetSoundEffectVolume = VolumeLogarithm(target);
		soundEffectVolumeTransitionTime = time;
		soundEffectVolumeTransitionStart = true;
	}

	/// <summary>
	/// Converts linear gain to decibels as 20·log10 of the gain, clamped to -80..20 dB; 0.1 gives
	/// -20 dB and 10 gives 20 dB.
	/// </summary>
	float VolumeLogarithm(float value)
	{
		return Mathf.Clamp(Mathf.Log10(Mathf.Clamp(value, 0.0001f, 10.0f)) * 20.0f, -80.0f, 20.0f);
	}

	/// <summary>
	/// Inverse of VolumeLogarithm without clamping: -20 dB returns 0.1 and 0 dB returns 1.
	/// </summary>
	float VolumeDeLogarithm(float log)
	{
		return Mathf.Pow(10.0f, log/20.0f);
	}

	/// <summary>
	/// Linear interpolation with the fraction clamped to 0..1; (2, 4, 0.25) returns 2.5.
	/// </summary>
	float LerpFloat(float i1, float i2, float value)
	{
		if(value<0){value = 0;}
		if(value>1){value = 1;}
		return i1 *(1-value) + i2 * value;
	}
}
