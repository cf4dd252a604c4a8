/*
 * Plays sound from clips loaded out of Resources/Music and indexed by clip name, kept alive across
 * scene loads. Three AudioSources split the work: a looping background channel, an overlapping
 * one-shot effect channel and a timer channel that never stacks sounds. Init runs once and returns
 * early after that, so IsPlayBgAudio can call it safely. The volume switches act on every
 * AudioSource on the object.
 */
using System.Collections.Generic;
using UnityEngine;

///<summary>
/// 说明：音频控制脚本
///</summary>
[RequireComponent(typeof(AudioSource))]

public class AudioCtrl : MonoSingleton<AudioCtrl>
{
    Dictionary<string, AudioClip> soundDictionary;
    AudioSource[] audioSources;
    AudioSource bgAudioSources;

    AudioSource effectAudioSources;
    AudioSource timeAudioSources;
    public bool isPlay = true;
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Init();
    }

    void Init()
    {
        if (bgAudioSources)
        {
            return;
        }
        LoadAudio();
        bgAudioSources = gameObject.AddComponent<AudioSource>();
        effectAudioSources = gameObject.AddComponent<AudioSource>();
        timeAudioSources = gameObject.AddComponent<AudioSource>();

        
        // The channels are picked by GetComponents order, which also includes any AudioSource
        // already on the object, such as the one RequireComponent adds, so index 0 need not be one
        // of the three added above.
        audioSources = GetComponents<AudioSource>();
        bgAudioSources = audioSources[0];
        bgAudioSources.playOnAwake = false;
        bgAudioSources.loop = true;
        effectAudioSources = audioSources[1];
        effectAudioSources.playOnAwake = false;
        effectAudioSources.loop = false;

        timeAudioSources = audioSources[2];
        timeAudioSources.playOnAwake = false;
        timeAudioSources.loop = false;



    }
    /// <summary>
    /// 加载声音
    /// </summary>
    void LoadAudio()
    {
        //加载字典
        soundDictionary = new Dictionary<string, AudioClip>();
        AudioClip[] clips = Resources.LoadAll<AudioClip>("Music");
        foreach (AudioClip e in clips)
        {
            // Clip names must be unique; Dictionary.Add throws on a repeated name.
            soundDictionary.Add(e.name, e);
        }
    }
    /// <summary>
    /// 播放背景声音
    /// </summary>
    /// <param name="audioName"></param>
    public void PlayBgAudio(string audioName)
    {
        // With isPlay true, background volume returns to 1 on each call, which undoes an earlier
        // OnVoiceClose for that channel.
        if (isPlay)
        {
            bgAudioSources.volume = 1f;
        }
        if (soundDictionary.ContainsKey(audioName))
        {
            // While background music is playing, the call returns without switching, even for a
            // different clip.
            if (bgAudioSources.isPlaying)
            {
                return;
            }
            bgAudioSources.clip = soundDictionary[audioName];
            bgAudioSources.Play();
        }
        else
        {
            bgAudioSources.clip = null;
        }
    }
    /// <summary>
    /// 音效播放
    /// </summary>
    /// <param name="audioName">要播放的name</param>
    public void PlayEffectAudio(string audioName)
    {
        if (soundDictionary.ContainsKey(audioName))
        {
            effectAudioSources.PlayOneShot(soundDictionary[audioName]);
        }
    }



    public void PlaytimeAudio(string audioName)
    {
        if (soundDictionary.ContainsKey(audioName))
        {
            // Skipping while playing keeps repeated calls, such as a per-frame countdown, from
            // stacking the sound.
            if (timeAudioSources.isPlaying)
            {
                return;
            }
            timeAudioSources.PlayOneShot(soundDictionary[audioName]);
        }
    }

    public void StoptimeAudio()
    {
        timeAudioSources.Stop();
    }


    /// <summary>
    /// 设置背景声音大小
    /// </summary>
    /// <param name="v"></param>
    public void SetBgVolum(float v)
    {
        bgAudioSources.volume = v;
    }
    /// <summary>
    /// 音效声音大小设置
    /// </summary>
    /// <param name="v"></param>
    public void SetEffectVolum(float v)
    {
        effectAudioSources.volume = v;
    }
    /// <summary>
    /// 设置是否可以播放背景 播放重新播放背景
    /// </summary>
    /// <param name="play"></param>
    public void IsPlayBgAudio(bool play)
    {
        Init();
        if (play)
        {
            bgAudioSources.Play();
        }
        else
        {
            bgAudioSources.Stop();
        }
    }


    /// <summary>
    /// Mutes every AudioSource on the object without stopping playback; OnVoiceOpen sets each back
    /// to full volume.
    /// </summary>
    public void OnVoiceClose()
    {
        for (int i = 0; i < audioSources.Length; ++i)
        {
            audioSources[i].volume = 0;
        }
    }

    public void OnVoiceOpen()
    {
        for (int i = 0; i < audioSources.Length; ++i)
        {
            audioSources[i].volume = 1;
        }
    }
}
