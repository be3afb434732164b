/*
 * Plays sounds by clip name. Every clip under the Resources folders SFX and Loops gets its own
 * AudioSource on this object, stored in players by clip name. Effects route to the sfx mixer group
 * and play as one-shots. Loops route to the music group, start silent and are brought in and out
 * by Fade. A call with an unknown name does nothing.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

//Plays the sound with Dictionary
public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer main;
    [Range(0f, 5f)] public float maxVolume;
    [Range(0f, 5f)] public float minVolume;

    public bool debug;
    public AudioClip[] sfxS;
    public AudioClip[] loops;
    public AudioClip currentclip;
    string musicNow;

    public Dictionary<string, AudioSource> players = new Dictionary<string, AudioSource>();
    public AudioMixer mixer;
    public AudioMixerGroup sfxMix;
    public AudioMixerGroup musicMix;

    void Awake()
    {
        main = this;
        sfxS = Resources.LoadAll<AudioClip>("SFX");
        loops = Resources.LoadAll<AudioClip>("Loops");
        foreach (AudioClip hit in sfxS)
        {
            // Effects and loops share one key space, so a name used twice across the two folders
            // makes Dictionary.Add throw.
            players.Add(hit.name, gameObject.AddComponent<AudioSource>());
            players[hit.name].clip = hit;
            players[hit.name].outputAudioMixerGroup = sfxMix;
        }
        foreach (AudioClip hit in loops)
        {
            players.Add(hit.name, gameObject.AddComponent<AudioSource>());
            players[hit.name].clip = hit;
            players[hit.name].loop = true;
            players[hit.name].volume = 0;
            players[hit.name].outputAudioMixerGroup = musicMix;
        }
        // Loops start at 0 and are raised to minVolume here when that is above 0.
        SetAllVolume();
    }
    public void SetAllVolume()
    {
        foreach (var hit in players) hit.Value.volume = Mathf.Clamp(hit.Value.volume, minVolume, maxVolume);
    }

    public void PlayerVolume(string sName, float newVol, float speed)
    {
        if (players.ContainsKey(sName))
        {
            players[sName].volume = Mathf.Clamp(newVol, minVolume, maxVolume);
            players[sName].pitch = speed;
        }
    }
    public void Loop(string sName)
    {
        if (players.ContainsKey(sName))
        {
            players[sName].Play();
        }
    }
    public void Play(string sName)
    {
        if (players.ContainsKey(sName))
        {
            // PlayOneShot lets repeated calls overlap instead of restarting the clip.
            players[sName].PlayOneShot(players[sName].clip);
        }
    }
    public void PlayShift(string sName, float min, float max)
    {
        if (players.ContainsKey(sName))
        {
            // Skips while the clip is still sounding, so rapid calls do not stack; pitch is drawn
            // again for each new play.
            if (!players[sName].isPlaying)
            {
                players[sName].pitch = Random.Range(min, max);
                players[sName].Play();
            }
        }
    }

    public void FadeLoopIn(string sLoop, float time) => FadeLoop(sLoop, 1, time);
    public void FadeLoopOut(string sLoop, float time) => FadeLoop(sLoop, 0, time);

    public void FadeLoop(string sLoop, float volume, float time)
    {
        StartCoroutine(Fade(sLoop, volume, time));
    }

    /// <summary>
    /// time is both the wait between steps and the step added to t: with 0.12, steps run at t = 0,
    /// 0.12 … 0.96, nine waits in about 1.08 s. Each step moves the volume a fraction t of the way
    /// to the target. The volume is then set exactly, and a loop faded to 0 is stopped.
    /// </summary>
    public IEnumerator Fade(string sLoop, float volume, float time)
    {
        if (!players.ContainsKey(sLoop)) yield break;
        if (!players[sLoop].isPlaying && volume > 0)
        {
            players[sLoop].Play();
        }
        float t = 0;
        // A time of 0 sets the volume at once.
        while (t <= 1 && time > 0)
        {
            t = t > 1 ? 1 : t;
            players[sLoop].volume = Mathf.Lerp(players[sLoop].volume, volume, t);
            if (players[sLoop].volume == volume) break;
            yield return new WaitForSeconds(time);
            t += time;
        }
        players[sLoop].volume = volume;
        if (players[sLoop].volume <= 0)
        {
            players[sLoop].Stop();
        }
    }
}
