/*
 * Plays background music through one AudioSource with a mixer-snapshot fade, and plays sound
 * effects through a growing pool of AudioElement children. PlayMusic runs a coroutine that fades
 * down, swaps the clip and fades back up, while the music level is stored in PlayerPrefs under
 * MUS_KEY. Sound effects reuse an idle pooled element or instantiate a new one from prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using Framework;

public class AudioController : MonoBehaviour, IAudioController
{

    #region IAudioController
    public static string MUS_KEY = "music_on";
    public AudioElement prefab;

    public void SetMusicValue(float value)
    {
        PlayerPrefs.SetFloat(MUS_KEY, value);
        audioSource.volume = value;
    }

    public void TurnOn()
    {
        PlayerPrefs.SetFloat(MUS_KEY, 1.0f);
    }


    public void TurnOff()
    {
        PlayerPrefs.SetFloat(MUS_KEY, 0);
    }


    public bool IsTurnOn()
    {
        // A missing key reads as 1, so music counts as on until a value is stored; any stored
        // value above zero counts as on.
        return PlayerPrefs.GetFloat(MUS_KEY, 1) > 0f;
    }


    public float GetValue()
    {
        return PlayerPrefs.GetFloat(MUS_KEY, 1);
    }


    public void FadeUp(float fadeTime)
    {
        volumeUp.TransitionTo(fadeTime);
    }

    public void FadeDown(float fadeTime)
    {
        volumeDown.TransitionTo(fadeTime);
    }

    public void PlayMusic(AudioClip sound)
    {
        // A running transition is stopped so the new clip gets its own full fade; stopping by name
        // matches the coroutine started by name on the next line.
        if (isTransition)
        {
            StopCoroutine("Coroutine_PlaySoundBackground");
        }
        StartCoroutine("Coroutine_PlaySoundBackground", sound);
    }


    public void StopMusic()
    {
        if (audioSource != null && audioSource.clip != null)
        {
            audioSource.Stop();
        }
    }

    public void PlaySfx(AudioClip clip)
    {
        AudioElement element = FindFreeElement();
        element.Play(clip);
    }

    public void PlaySfx(SFX_ID id)
    {
        AudioElement element = FindFreeElement();

        // Ids past the end of sfxClip, or with an empty slot, play nothing.
        if ((int)id >= sfxClip.Length)
            return;

        if (sfxClip[(int)id] == null)
            return;

        element.Play(sfxClip[(int)id]);
    }

    public AudioClip[] sfxClip;

    /// <summary>
    /// With the default fadeTime of 0.3, a switch takes about 0.6 seconds: 0.3 fading down, the
    /// clip swap, then 0.3 fading up.
    /// </summary>
    protected IEnumerator Coroutine_PlaySoundBackground(AudioClip sound)
    {
        isTransition = true;
        FadeDown(fadeTime);
        yield return new WaitForSeconds(fadeTime);

        audioSource.Stop();
        audioSource.clip = sound;
        audioSource.Play();

        FadeUp(fadeTime);
        yield return new WaitForSeconds(fadeTime);
        isTransition = false;
    }
    #endregion

    #region VARIABLE
    public AudioSource audioSource;

    public AudioMixerSnapshot volumeDown;
    public AudioMixerSnapshot volumeUp;

    private bool isTransition = false;
    public float fadeTime = 0.3f;


    protected List<AudioElement> elements = new List<AudioElement>();
    #endregion

    #region PRIVATE_METHOD
    /// <summary>
    /// The loop keeps the last idle element found, not the first; when every element is busy, a new
    /// one is parented here and added, so the pool grows to the peak number of overlapping effects.
    /// </summary>
    protected AudioElement FindFreeElement()
    {
        AudioElement element = null;
        for (int i = 0; i < elements.Count; i++)
        {
            if (!elements[i].IsPlaying)
            {
                element = elements[i];
            }
        }
        if (element == null)
        {
            element = Instantiate(prefab);
            element.gameObject.transform.SetParent(gameObject.transform);
            elements.Add(element);
        }
        return element;
    }
    #endregion
}
