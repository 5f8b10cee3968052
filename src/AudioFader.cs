/*
 * Cross-fades background music between two AudioSources. The first CrossFade starts the clip at
 * once at soundValue. Each later call runs DoFade, which ramps one source down and the other up,
 * then swaps which field holds the active source. Both sources ignore listener pause and listener
 * volume, so AudioListener settings do not affect them. Stop, Pause, Resume and mute act on both
 * sources.
 */
using UnityEngine;
using System.Collections;

public class AudioFader : MonoBehaviour 
{
    public AudioSource activeAudio;
    public AudioSource inactiveAudio;
    public float soundValue = 1f;
    public float fadeRate = 0.5f;
    public bool loop = true;

    private IEnumerator fader;
    private bool isFading;
    private bool isFirst = true;

    void Awake()
    {
        activeAudio.ignoreListenerPause = true;
        activeAudio.ignoreListenerVolume = true;
        activeAudio.loop = loop;

        inactiveAudio.ignoreListenerPause = true;
        inactiveAudio.ignoreListenerVolume = true;
        inactiveAudio.loop  = loop;
    }

    public void CrossFade(AudioClip clip)
    {
        // A fade that is cut short leaves both volumes where they were. The new DoFade then ramps
        // down from that partial level.
        if(isFading)
        {
            StopCoroutine(fader);
            isFading = false;
        }

        if(isFirst)
        {
            isFirst = false;
            activeAudio.clip = clip;
            activeAudio.volume = soundValue;
            activeAudio.Play();
        }
        else
        {
            if(isFading)
            {
                StopCoroutine(fader);
                isFading = false;
            }
            fader = DoFade(clip);
            StartCoroutine(fader);
        }
    }

    private IEnumerator DoFade (AudioClip clip)
    {       
        isFading = true;

        activeAudio.clip = clip;

        inactiveAudio.clip = clip;
        inactiveAudio.volume = 0f;
        inactiveAudio.Play();

        // Volume falls by fadeRate*soundValue per second, so going from soundValue to 0 takes
        // 1/fadeRate seconds. With fadeRate 0.5 that is 2 seconds.
        float scaledRate = fadeRate * soundValue;

        // AudioSource volume is clamped to 0..1, so the subtraction reaches exactly 0 and the loop
        // ends.
        while (activeAudio.volume > 0f)
        {
            float delta = Time.deltaTime * scaledRate;
            activeAudio.volume -= delta;
            inactiveAudio.volume += delta;
            yield return null;
        }

        // The sources swap roles, so the next fade ramps down the one that just faded in. Its
        // volume is then set exactly to soundValue.
        AudioSource temp = activeAudio;
        activeAudio = inactiveAudio;
        inactiveAudio = temp;
        activeAudio.volume = soundValue;
        inactiveAudio.Stop();

        isFading = false;
    }

    public void Stop()
    {
      	activeAudio.Stop();
      	inactiveAudio.Stop();
    }

    public void Pause()
    {
        activeAudio.Pause();
        inactiveAudio.Pause();
    }

    public void Resume()
    {
        activeAudio.UnPause();
        inactiveAudio.UnPause();
    }

    public bool mute
    {
        get
        {
            return activeAudio.mute;
        }
        set
        {
            inactiveAudio.mute = activeAudio.mute = value;
        }
    }
}
