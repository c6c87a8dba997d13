using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer instance;
    // Global.GameSound names, then Global.GameMusic names; indices are positions here.
    public static List<string> soundNames = new List<string>(Enum.GetNames(typeof(Global.GameSound)));
    // The scene's clips, in soundNames order.
    public AudioClip[] clips;

    // One source per name, so a sound can be stopped by name; music has its own looping source.
    private AudioSource[] sources;
    private AudioSource music;

    static AudioPlayer()
    {
        soundNames.AddRange(Enum.GetNames(typeof(Global.GameMusic)));
    }

    void Awake()
    {
        instance = this;
        music = gameObject.AddComponent<AudioSource>();
        music.loop = true;
        sources = new AudioSource[soundNames.Count];
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i] = gameObject.AddComponent<AudioSource>();
            sources[i].clip = clips[i];
        }
    }

    public void playSound(string name)
    {
        playSound(soundNames.IndexOf(name));
    }

    public void playSound(int idx)
    {
        sources[idx].Play();
    }

    public void playMusic(string name)
    {
        playMusic(soundNames.IndexOf(name));
    }

    public void playMusic(int idx)
    {
        music.clip = sources[idx].clip;
        music.Play();
    }

    public void stopSound(string name)
    {
        sources[soundNames.IndexOf(name)].Stop();
    }
}
