/*
 * Acts as the single audio hub. One-shot effects go to SoundFX, looping music to Constant, and two
 * sources, CopterUP and CopterDown, are crossfaded for the helicopter's climb and descent. The
 * mute flag gates every play call, and ToggleMute stores it in PlayerPrefs under "Mute" as 1 or 0.
 * The climb and descent calls expect PlayCopter first, then alternate. They share the up and
 * started flags and the running crossfade coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; a later instance removes only its own component.
    /// </summary>
    public static AudioManager instance;

    [Header("Audio Sources")]
    public AudioSource SoundFX;
    public AudioSource Constant;
    public AudioSource CopterDown;
    public AudioSource CopterUP;

    [Space(10)]
    [Header("Sounds")]
    [Header("Using New Audio")]
    public AudioClip helicopter, helicopterUP, helicopterDOWN, startSound, reviveEffect, death, death2, unlock, unlock2;
    public AudioClip ringOuter, ringInner, ringInner2, ringInner3;

    [Header("Using Old Audio")]
    public AudioClip generalButton, lackingFunds, lackingFunds2;

    /// <summary>
    /// up changes only when a crossfade finishes, while started changes as soon as a transition
    /// begins.
    /// </summary>
    public bool up;
    public bool started;
    /// <summary>
    /// Holds the running crossfade so that a new transition can stop it before starting its own.
    /// </summary>
    Coroutine wait;
    /// <summary>
    /// Set once a streak reaches 4, so that later hits play ringOuter until the streak drops back
    /// to 0 or 1.
    /// </summary>
    bool longStreak;

    public bool mute { get; private set; }

    // Use this for initialization
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
        // Loads the transition clips at startup; the climb and descent calls assign them again
        // because Repeat swaps the sources to the looping helicopter clip.
        CopterUP.clip = helicopterUP;
        CopterDown.clip = helicopterDOWN;
    }

    public void PlaySoundFX(AudioClip clip)
    {
        if(!mute)
            PlaySoundFX(clip, 1f);
    }

    public void PlaySoundFX(AudioClip clip, float volume)
    {
        if(!mute)
            SoundFX.PlayOneShot(clip, volume);
    }

    public void StopSoundFX()
    {
        SoundFX.Stop();
    }

    public void ToggleMute(bool val)
    {
        mute = val;
        PlayerPrefs.SetInt("Mute", mute ? 1 : 0);
        // Muting stops the copter loops and the music; unmuting restarts only the music, and the
        // copter waits for the next PlayCopter.
        if (val)
        {
            StopCopterBeat();
            StopMusic();
        }
        else
        {
            PlayMusic();
        }
    }

    public void PlayCopter()
    {
        if (mute) return;
        // Starts the level-flight loop on CopterDown and resets both flags, so the next call that
        // can act is PlayCopterUp.
        CopterDown.clip = helicopter;
        CopterDown.volume = 1f;
        CopterDown.loop = true;
        CopterDown.Play();
        up = false;
        started = false;

    }

    public void PlayCopterUp()
    {
        if(mute) return;
        // Runs only from the level or descending state. Because up stays false until the fade
        // ends, a PlayCopterDown call during this 0.5 s fade is ignored.
        if (!up && !started)
        {
            CopterUP.loop = false;
            CopterUP.clip = helicopterUP;
            started = true;
            if(wait != null)
                StopCoroutine(wait);
            wait = StartCoroutine(CopterTransition(CopterDown, CopterUP, true, 0.5f));
            // Repeat plays the climb clip once and then switches CopterUP to the looping
            // helicopter clip.
            StartCoroutine(Repeat(CopterUP));
        }
    }

    public void PlayCopterDown()
    {
        if(mute) return;
        // Runs only after a climb fade has fully finished (up true) and while the climb is still
        // the current state (started true).
        if (up && started)
        {
            CopterDown.loop = false;
            CopterDown.clip = helicopterDOWN;
            started = false;
            if(wait != null)
                StopCoroutine(wait);
            wait = StartCoroutine(CopterTransition(CopterUP, CopterDown, false, 0.5f));
            StartCoroutine(Repeat(CopterDown));
        }
    }

    public void StopCopterBeat()
    {
        CopterUP.Stop();
        CopterDown.Stop();
        // Also stops any pending crossfade or Repeat, so no coroutine can restart a source after
        // the stop.
        StopAllCoroutines();
    }

    public void PlayMusic()
    {
        if(!mute)
            Constant.Play();
    }

    public void StopMusic()
    {
        Constant.Stop();
    }

    public void ButtonSound()
    {
        PlaySoundFX(generalButton);
    }

    public void TapToPlay()
    {
        PlaySoundFX(startSound);
    }

    public void Ring(int streak)
    {

        // Example: streaks 0, 1, 2, 3, 4, 5 play ringOuter, ringInner, ringInner2, ringInner2,
        // ringInner3, ringOuter. A negative streak falls through to ringInner2 unless longStreak
        // is set.
        if(streak == 0)
        {
            PlaySoundFX(ringOuter);
            longStreak = false;
        }
        else if(streak == 1)
        {
            PlaySoundFX(ringInner);
            longStreak = false;
        }
        else if (longStreak)
        {
            PlaySoundFX(ringOuter);
        }
        else if(streak < 4)
        {
            PlaySoundFX(ringInner2);
        }
        else
        {
            PlaySoundFX(ringInner3);
            longStreak = true;
        }
    }

    /// <summary>
    /// Fades the from source out and the to source in over about 100 steps of 0.01, then records
    /// the new direction in up.
    /// </summary>
    IEnumerator CopterTransition(AudioSource from, AudioSource to, bool dir, float length)
    {
        float percent = 0;
        while(percent < 1)
        {
            from.volume = 1 - percent;
            to.volume = percent;
            percent += 0.01f;
            // With length 0.5 each wait is 0.005 s, shorter than a frame, so each step takes at
            // least one frame; at 60 fps the fade lasts about 1.7 s.
            yield return new WaitForSeconds(length/100);
        }
        up = dir;
    }
    /// <summary>
    /// Plays the transition clip once, waits for it to end, then loops the steady helicopter clip
    /// on the same source.
    /// </summary>
    IEnumerator Repeat(AudioSource source)
    {
        source.Play();
        yield return new WaitUntil(() => !source.isPlaying);
        source.loop = true;
        source.clip = helicopter;
        source.Play();
    }
}
