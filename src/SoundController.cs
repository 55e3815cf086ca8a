/*
 * Plays sound effects on three non-looping sources and background music on one looping source,
 * picking clips by name from two inspector lists. Each play sets the source volume to the clip's
 * own Volume times the matching GameSetting level.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AudioClipData
{
    public AudioClip Clip;
    public string Name = string.Empty;
    public float Volume = 1f;
}

public class SoundController : MonoBehaviour
{
    [SerializeField]
    AudioSource efxSource;
    [SerializeField]
    AudioSource efxSource2;
    [SerializeField]
    AudioSource efxSource3;
    [SerializeField]
    AudioSource musicSource;
    [SerializeField]
    List<AudioClipData> efxClipDatas = new List<AudioClipData>();
    [SerializeField]
    List<AudioClipData> bgmClipDatas = new List<AudioClipData>();

    /// <summary>
    /// Set in code, so these override the sources' inspector settings for loop and play-on-awake.
    /// </summary>
    private void Awake()
    {
		efxSource.loop = false;
		efxSource.playOnAwake = false;

		efxSource2.loop = false;
		efxSource2.playOnAwake = false;

		efxSource3.loop = false;
		efxSource3.playOnAwake = false;

        musicSource.loop = true;
        musicSource.playOnAwake = false;
    }

    public void PlayEfx(string clipName = "Button")
    {
		AudioSource selectedEfxSource = efxSource;

		// Takes the first source that is not playing; when all three are, the clip goes to
		// efxSource and replaces what it is playing.
		if (selectedEfxSource.isPlaying)
		{
			selectedEfxSource = efxSource2;
		}

		if (selectedEfxSource.isPlaying)
		{
			selectedEfxSource = efxSource3;
		}

		if (selectedEfxSource.isPlaying)
		{
			selectedEfxSource = efxSource;
		}

		// The name is looked up twice and must exist in one of the lists, since the lookup returns
		// null for an unknown name.
		selectedEfxSource.clip = NameToClipData(clipName).Clip;
        selectedEfxSource.volume = NameToClipData(clipName).Volume * GameSetting.Instance.SoundLevel;
        selectedEfxSource.Play();
    }

    public void PlayBGM(string clipName = "MainBGM")
    {
        // Restarts only when music is stopped or a different clip is playing; asking for the
        // current clip leaves it playing from where it is. The playing clip must be listed for
        // ClipToData to find it.
        if (!musicSource.isPlaying || (musicSource.isPlaying && ClipToData(musicSource.clip).Name != clipName))
        {
            musicSource.clip = NameToClipData(clipName).Clip;
            musicSource.volume = NameToClipData(clipName).Volume * GameSetting.Instance.BGMLevel;
            musicSource.Play();
        }
    }

    AudioClipData NameToClipData(string clipName)
    {
        // The BGM list is searched first, so a name present in both lists resolves to its BGM
        // entry.
        foreach (AudioClipData a in bgmClipDatas)
        {
            if (a.Name == clipName)
            {
                return a;
            }
        }

        foreach (AudioClipData a in efxClipDatas)
        {
            if (a.Name == clipName)
            {
                return a;
            }
        }

        Debug.LogWarning("No clip is named : " + clipName);
        return null;
    }

    /// <summary>
    /// Matches by clip reference and returns null if no entry holds the clip.
    /// </summary>
    AudioClipData ClipToData(AudioClip clip)
    {
        foreach (AudioClipData a in bgmClipDatas)
        {
            if (a.Clip == clip)
            {
                return a;
            }
        }

        foreach (AudioClipData a in efxClipDatas)
        {
            if (a.Clip == clip)
            {
                return a;
            }
        }

        return null;
    }

    /// <summary>
    /// Only the music source is refreshed; effects pick up the new level at their next PlayEfx.
    /// </summary>
    public void UpdateVolume()
    {
        if (musicSource.clip != null)
        {
            musicSource.volume = ClipToData(musicSource.clip).Volume * GameSetting.Instance.BGMLevel;
        }
    }
}
