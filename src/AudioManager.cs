/*
 * Plays short sound effects and longer MP3 clips through one AudioSource that Awake adds to the
 * object, so a new sound either replaces the current one or is blocked by it. Effects are read
 * from an mp3 folder under streaming assets, named after their SoundEffect value, and kept in a
 * dictionary after their first load. PlayMp3 first looks for a saved copy in an audios folder
 * under the temporary cache: a hit is read with UnityWebRequest, and a miss is downloaded with
 * WWW, played and then saved. StopMp3 cancels every pending load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 版本：Demo
/// 说明：同时只播放一个音效
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
	/// <summary>
	/// Signature of OnMp3PlayCall, which receives the clip that has just started playing.
	/// </summary>
	public delegate void OnMp3PlayDel(AudioClip clip);

    /// <summary>
    /// Each name doubles as a file name: Right loads soundEffectPath + "Right.mp3", so renaming a
    /// member needs a matching file.
    /// </summary>
    public enum SoundEffect
    {
        Open = 0,
        Close = 1,
        Right = 2,
        Wrong = 3,
    }

    //Dictionary to hold name-file pairs for sound effects
    private Dictionary<SoundEffect, AudioClip> cachedAudioClip;

    //Path to sound effect files (temp, should be loaded from different file)
    private string soundEffectPath;
    
    /// <summary>
    /// Folder for downloaded MP3s; PlayMp3, StopMp3 and loadPlayLocalAudio all build the same file
    /// name in it from UtilTools.getLastPath of the URL.
    /// </summary>
    private string audioPath;
    
    //音频播放结束
    public OnMp3PlayDel OnMp3PlayCall;
    
    /// <summary>
    /// Unlike OnMp3PlayCall it is not cleared after it runs, so one assignment serves every later
    /// failure.
    /// </summary>
    public System.Action onMp3PlayErr;

    public AudioSource _audioSource;

    /// <summary>
    /// The play methods read these paths and this source, so none of them can work before Awake has
    /// run.
    /// </summary>
    void Awake()
	{
        _audioSource = gameObject.AddComponent<AudioSource>();

        cachedAudioClip = new Dictionary<SoundEffect, AudioClip>();
        soundEffectPath = Application.streamingAssetsPath + "/mp3/";
        audioPath = Application.temporaryCachePath + "/audios/";
    }

    public void PlayRightSound()
    {
        if (_audioSource.isPlaying) return;

        PlaySoundEffect(SoundEffect.Right);
    }

    /// <summary>
    /// 播放MP3
    /// </summary>
    /// <param name="mp3Url"></param>
    public void PlayMp3(string mp3Url)
    {
        // Looping stays on after this call; only an uncached effect loaded in
        // playAndCacheSoundEffect turns it off again.
        _audioSource.loop = true;
        // PlaySoundEffect reuses the clips held in the effect cache, so only other clips are
        // destroyed before being replaced.
        if (_audioSource.clip != null && !cachedAudioClip.ContainsValue(_audioSource.clip))
        {
            Destroy(_audioSource.clip);
        }

        string file_url = UtilTools.getLastPath(mp3Url);
        string toFilepath = audioPath + file_url;
        if (System.IO.File.Exists(toFilepath))
        {
            StartCoroutine(playLocalAudio(toFilepath));
        }
        else
        {
            // FileMode.Create in loadPlayLocalAudio does not create folders, so the folder must
            // exist before the download ends.
            if (!System.IO.Directory.Exists(audioPath))
                System.IO.Directory.CreateDirectory(audioPath);
            StartCoroutine(loadPlayLocalAudio(mp3Url));
        }
    }
    
    /// <summary>
    /// 播放MP3 题目配置中引用的音频
    /// </summary>
    /// <param name="mp3Url"></param>
    public void PlayAnswerMdMp3(string mp3Url)
    {
        // Here mp3Url is first tried as a local file path, and looping is left as it was; a miss
        // is downloaded and saved as in PlayMp3.
        if (_audioSource.clip != null && !cachedAudioClip.ContainsValue(_audioSource.clip))
        {
            Destroy(_audioSource.clip);
        }
        if (System.IO.File.Exists(mp3Url))
        {
            StartCoroutine(playLocalAudio(mp3Url));
        }
        else
        {
            if (!System.IO.Directory.Exists(audioPath))
                System.IO.Directory.CreateDirectory(audioPath);
            StartCoroutine(loadPlayLocalAudio(mp3Url));
        }
    }

    public void StopMp3(string mp3Url)
    {
        string file_url = UtilTools.getLastPath(mp3Url);
        string toFilepath = audioPath + file_url;
        // A song still downloading would start playing after the stop.
        StopAllCoroutines();
        // Stopping and clearing the clip happen only while something is playing; a clip that has
        // already ended stays assigned.
        if (_audioSource.isPlaying)
        {
            _audioSource.Stop();
            _audioSource.clip = null;
        }
        Debug.Log("stopLocalAudio Play" + toFilepath);
    }

    //Play an open sound effect
    public void PlayOpenSound()
    {
        if (_audioSource.isPlaying) return;

        PlaySoundEffect(SoundEffect.Open);
    }

    //Function to play sound effects, to be called in events
    public void PlaySoundEffect(SoundEffect effectType)
    {
        // A request that arrives while anything is playing, an MP3 included, is dropped, not
        // queued.
        if (_audioSource.isPlaying)
        {
            return;
        }

        //Check if the file is already cached
        if (cachedAudioClip.ContainsKey(effectType))
        {

            //Play the cached AudioClip
            _audioSource.PlayOneShot(cachedAudioClip[effectType]);
        }
        else
        {
            //Load mp3 file and start cache process
            string mp3Path = soundEffectPath + effectType.ToString() + ".mp3";
            // Until this load finishes the source is not playing, so a repeat request starts a
            // second load, and the later one overwrites the dictionary entry.
            StartCoroutine(playAndCacheSoundEffect(mp3Path, effectType));
        }
    }

    IEnumerator playAndCacheSoundEffect(string mp3Path, SoundEffect effectType)
    {
        string urlPath = "file://" + mp3Path;
        
        if (PlatformUtil.isAndroid())
            urlPath = mp3Path;

        // On Windows the coroutine ends here, so effects neither play nor enter the cache.
        if (PlatformUtil.isWin())
            yield break;

        WWW www = new WWW(urlPath);
        yield return www;

        if (www.error == null && www.isDone)
        {
            if (_audioSource != null)
            {
                // The first play uses Play on the assigned clip; later plays use PlayOneShot from
                // the cache and leave the source's clip as it is.
                _audioSource.clip = www.GetAudioClip();
                _audioSource.loop = false;
                _audioSource.Play();
                cachedAudioClip[effectType] = _audioSource.clip;
            }
            else
            {
                Debug.Log("AudioSource is null");
            }
        }

		www.Dispose ();
    }
    
    IEnumerator playLocalAudio(string mp3Path)
    {
        string voiceurl = "file://" + mp3Path;
        UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(voiceurl, AudioType.MPEG);
        yield return www.SendWebRequest();
        if (www.isHttpError || www.isNetworkError)
        {
            Debug.Log("playLocalAudio________playLocalAudio failed" + www.error + voiceurl);
        }
        else if (_audioSource != null)
        {
            _audioSource.clip = DownloadHandlerAudioClip.GetContent(www);
            _audioSource.Play();
            // The callback is cleared after one call, so a caller must assign it again before each
            // PlayMp3.
            if (OnMp3PlayCall != null)
            {
                OnMp3PlayCall(_audioSource.clip);
                OnMp3PlayCall = null;
            }
            Debug.Log("playLocalAudio Play" + voiceurl);
        }
        else
        {
            Debug.Log("AudioSource is null");
            if (onMp3PlayErr != null)
            {
                onMp3PlayErr();
            }
        }
        www.Dispose();
    }

    IEnumerator loadPlayLocalAudio(string mp3Url)
    {
        WWW www = new WWW(mp3Url);
        yield return www;
        if (www.error == null && www.isDone)
        {
            if (_audioSource != null)
            {
                // The arguments ask for a 2D clip that is fully loaded rather than streamed,
                // decoded as MPEG.
                _audioSource.clip = www.GetAudioClip(false, false, AudioType.MPEG);
                _audioSource.Play();

                if (OnMp3PlayCall != null)
                {
                    OnMp3PlayCall(_audioSource.clip);
                    OnMp3PlayCall = null;
                }
                string fileName = UtilTools.getLastPath(mp3Url);
                string toFilepath = audioPath + fileName;

                Debug.Log("loadPlayLocalAudio____toFilepath____" + toFilepath);
                // Saving starts only after playback and the callback; FileMode.Create overwrites
                // any file of that name.
                System.IO.Stream sw = new System.IO.FileStream(toFilepath, System.IO.FileMode.Create);
                sw.Write(www.bytes, 0, www.bytes.Length);
                sw.Flush();
                sw.Close();
                sw.Dispose();

                Debug.Log("loadPlayLocalAudio Play and save" + mp3Url);
            }
            else
            {
                Debug.Log("AudioSource is null");
                if (onMp3PlayErr != null)
                {
                    onMp3PlayErr();
                }
            }
        }
        else
        {
            // After a failed download nothing is saved, so the next PlayMp3 for this URL downloads
            // again.
            Debug.Log("loadPlayLocalAudio failed" + audioPath);
            if (onMp3PlayErr != null)
            {
                onMp3PlayErr();
            }
        }

        www.Dispose();
    }
}
