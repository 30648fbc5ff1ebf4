/*
 * Plays background music and sound effects through a lazily created singleton, with on/off
 * switches saved in PlayerPrefs. Instance finds or creates the binding GameObject and attaches the
 * component. Awake settles duplicates, adds a looping music source and a one-shot sound source,
 * reads the saved switches and sets the Resources folder prefixes. PlayMusic, PlaySound and
 * GetSoundLength all load through Load, which caches each path in soundClips. Load needs the
 * dictionary that Awake creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{

    public static AudioManager Instance
    {
        get
        {
            // This runs on first access. It reuses the GameObject named by BINDING_GAMEOBJECT_NAME
            // if one exists, otherwise it creates one, then adds this component to it.
            if (null == instance)
            {
                GameObject binding = GameObject.Find(BINDING_GAMEOBJECT_NAME);
                if (null == binding)
                {
                    binding = new GameObject(AudioManager.BINDING_GAMEOBJECT_NAME);
                }
                instance = binding.AddComponent<AudioManager>();
            }
            return instance;
        }
    }

    #region 单例声明
    private static AudioManager instance;

    private AudioSource musicAudioSource;
    private AudioSource soundAudioSource;

    #endregion 单例声明

    /******************Public******************/
    public bool MusicSwitch { get; private set; }
    public bool SoundSwitch { get; private set; }
    /******************Private******************/
    private string musicPrefs = "MusicSwitch";
    private string soundPrefs = "SoundSwitch";
    private Dictionary<string, AudioClip> soundClips;
    [SerializeField] private string preMusicPath = string.Empty;
    [SerializeField] private string preSoundPath = string.Empty;
    private static readonly string BINDING_GAMEOBJECT_NAME = "Manager";
    private string currentMusic = string.Empty;

    /// <summary>
    /// This reads and sets only the music switch. The sound switch is left as it is.
    /// </summary>
    public bool SwitchAll { get { return MusicSwitch; } set { SwitchMusic(value); } }

    #region 初始化
    void Awake()
    {
        InitInstance();
        // A copy that InitInstance removed goes no further.
        if (instance != this) return;
        InitAudioSource();

        // A missing key defaults to 1, so both switches start on.
        MusicSwitch = PlayerPrefs.GetInt(musicPrefs, 1) == 1 ? true : false;
        SoundSwitch = PlayerPrefs.GetInt(soundPrefs, 1) == 1 ? true : false;

        // Both prefixes point to the same folder, so music and sound names share one Resources
        // path and one cache.
        preMusicPath = "music/";
        preSoundPath = "music/";
        soundClips = new Dictionary<string, AudioClip>();
    }

    /// <summary>
    /// On a duplicate, the instance on the GameObject named by BINDING_GAMEOBJECT_NAME is kept.
    /// Otherwise the older instance is destroyed and this one takes its place.
    /// </summary>
    private void InitInstance()
    {
        if (null != instance)
        {
            Debug.LogError("单例脚本被重复挂载，请检查场景：" + instance.name + " <> " + this.gameObject.name);
            if (instance.name.Equals(BINDING_GAMEOBJECT_NAME))
                { DestroyImmediate(this); }
            else
                { DestroyImmediate(instance); instance = this; }
        }
        else instance = this;
    }

    private void InitAudioSource()
    {
        // The music source loops. The sound source is the default that PlaySound uses when no
        // GameObject is given.
        musicAudioSource = this.gameObject.AddComponent<AudioSource>();
        musicAudioSource.playOnAwake = true;
        musicAudioSource.loop = true;

        soundAudioSource = this.gameObject.AddComponent<AudioSource>();
        soundAudioSource.playOnAwake = false;
        soundAudioSource.loop = false;
    }
    #endregion 初始化


    /// <summary>
    /// 方法分为播放特定声音，控制开关
    /// </summary>
    public void SwitchMusic(bool InSwitch)
    {
        // It acts only on a change, so repeating the current value neither rewrites the prefs nor
        // restarts the music.
        if (InSwitch != MusicSwitch)
        {
            PlayerPrefs.SetInt(musicPrefs, InSwitch ? 1 : 0);
            // The switch is set before playing because PlayMusic does nothing while MusicSwitch is
            // false.
            MusicSwitch = InSwitch;
            if (InSwitch)
            {
            	// Turning music on picks the track from the current image target. With no target,
            	// both channels stop. A name containing "wd" maps to a clip, so "wd3" becomes
            	// "BGM3". A "bulutuo" target uses its own BGM and volume. Otherwise the track is
            	// chosen at random between two test tracks, leaving out currentMusic when it is
            	// one of them.
            	if(null == CardImageTarget.CurTargetBaseBehaviour)
                    {
                        StopMusic();
                        StopSound();
                    }
            	else if (CardImageTarget.CurTargetBaseBehaviour.name.Contains("wd"))
                    { PlayMusic(CardImageTarget.CurTargetBaseBehaviour.name.Replace("wd", "BGM"), 1); }
            	else if (CardImageTarget.CurTargetBaseBehaviour.name.Contains("bulutuo"))
                    { var temp = ((CardImageTarget)CardImageTarget.CurTargetBaseBehaviour); PlayMusic(temp.BGM, temp.volume); }
                else if (currentMusic.Equals("Testmusic"))
                    { PlayMusic(UnityEngine.Random.Range(0, 2) == 0 ? "Testmusic_1" : "Testmusic_2"); }
                else if (currentMusic.Equals("Testmusic_1"))
                    { PlayMusic(UnityEngine.Random.Range(0, 2) == 0 ? "Testmusic" : "Testmusic_2"); }
             	else
                {
                	PlayMusic(UnityEngine.Random.Range(0, 2) == 0 ? "Testmusic" : "Testmusic_1");
                }
            }
            else
            {
                StopMusic();
            }
        }
    }

    public void SwitchSound(bool InSwitch)
    {
        if (InSwitch != SoundSwitch)
        {
            // Only the flag and the prefs change. Sounds already playing go on, and the new value
            // takes effect on the next PlaySound call.
            PlayerPrefs.SetInt(soundPrefs, InSwitch ? 1 : 0);
            SoundSwitch = InSwitch;
            var toVolume = InSwitch ?  1 : 0;//ternary operation 
            //本系统在所有行为之间都存有停顿时间，无法仅仅关闭当前音频，万一关闭会打断连贯性。现有需求中没有情境需要立即调整音量
        }
    }
    /// <summary>
    /// 播放BGM无图片目标默认bgm，自识别、宝物中，显示为图片目标绑定的bgm
    /// </summary>
    /// <param name="InMusicName"></param>
    public void PlayMusic(string InMusicName, float volume = 1)
    {
        // A null or empty name, or music being switched off, leaves the current playback
        // untouched.
        if (string.IsNullOrEmpty(InMusicName))
            return;
        if (MusicSwitch)
        {            
            AudioClip music = Load(preMusicPath + InMusicName);
            if (null != music)
            {
                // currentMusic is updated only after a clip loads, so the random choice in
                // SwitchMusic avoids the last track that really played.
                currentMusic = InMusicName;
                musicAudioSource.volume = volume;
                musicAudioSource.clip = music;
                musicAudioSource.Play();
            }
            else
            {
                Debug.LogError("游戏声音文件为空->fileName = " + InMusicName);
            }
        }
    }

    /// <summary>
    /// 播放声音
    /// </summary>
    /// <param name="InSoundName">音频名称.</param>
    /// <param name="InGo">This gameObject 音源和音源发生地.</param>
    /// <param name="isLoop">是否循环.</param>
    /// <param name="InDelayTime">Delay before playing.</param>
    /// <param name="InAction">延时播放方法.</param>
    public AudioClip PlaySound(string InSoundName, GameObject InGo = null, bool isLoop = false, float InDelayTime = 0, Action InAction = null, float volume = 1)
    {
        AudioSource curAS = null; //用于存储当前播放的状况，主要用于控制循环播放的
        if (null != InGo)
        {
            // With a GameObject, the sound plays from that object's own AudioSource, added if
            // missing, so StopSound(InGo) can stop it on its own.
            curAS = InGo.GetComponent<AudioSource>();
            if (null == curAS)
                curAS = InGo.AddComponent<AudioSource>();
            if (curAS.clip != null)
            {//因为播放过声音，为了防止什么情况的该过Loop属性，则停掉，重置为null，而当loop为false则这两句行不起作用
                curAS.Stop();
                curAS.clip = null;
            }
        }
        else
        {
            curAS = soundAudioSource;
            if (null != curAS.clip)
            {//因为播放过声音，为了防止什么情况的该过Loop属性，则停掉，重置为null，而当loop为false则这两句行不起作用
                curAS.Stop();
                curAS.clip = null;
            }
        }
        AudioClip sound = Load(preSoundPath + InSoundName);
        // While sound is off the clip is not played, but it is still returned and InAction still
        // runs.
        if (sound != null && SoundSwitch)
        {
            curAS.clip = sound;
            curAS.volume = volume;
            curAS.PlayDelayed(InDelayTime);
            curAS.loop = isLoop;
        }
        // The callback is scheduled InDelayTime plus 0.1 s later, whatever the clip length. For
        // example, InDelayTime 2 gives 2.1 s.
        GameUtils.Delay(this, InDelayTime + 0.1f, () => { if (InAction != null) InAction(); });

        return sound;
    }
    public float GetSoundLength(string InSoundName)
    {
        AudioClip sound = Load(preSoundPath + InSoundName);
        // Unity treats a missing clip as false here, so an unknown name returns 0.
        return sound ? sound.length : 0;
    }
    /// <summary>
    /// It waits InTime seconds and then calls InAction. If this is started as a coroutine on this
    /// component, StopAll cancels it.
    /// </summary>
    private IEnumerator DoAction(Action InAction, float InTime)
    {
        yield return new WaitForSeconds(InTime);
        InAction();
    }
    /// <summary>
    /// 读取声音文件
    /// </summary>
    private AudioClip Load(string InPath)
    {
        AudioClip clip = null;
        // A cached null counts as a hit, so a missing path is looked up in Resources only once.
        if (soundClips.TryGetValue(InPath, out clip))
            return clip;

        clip = Resources.Load<AudioClip>(InPath);
        soundClips.Add(InPath, clip);
        return clip;
    }
    #region 声音控制相关
    public void StopMusic()
    {
        musicAudioSource.Stop();
    }
    public void StopSound(GameObject inGobj = null)
    {
        if (inGobj != null)
        {
            AudioSource audio = inGobj.GetComponent<AudioSource>();
            if (audio)
                audio.Stop();
        }
        else
        {
            soundAudioSource.Stop();
        }
    }
    public void PauseMusic()
    {
        musicAudioSource.Pause();
    }
    public void UnPauseMusic()
    {
        musicAudioSource.UnPause();
    }

    /// <summary>
    /// These set fixed levels on the manager's two sources only, not on per-GameObject sources. The
    /// next PlayMusic or PlaySound call that uses these sources sets its own volume again.
    /// </summary>
    public void ReduceVolume()
    {
        musicAudioSource.volume = 0.5f;
        soundAudioSource.volume = 0.5f;
    }

    public void ResumeVolume()
    {
        musicAudioSource.volume = 1;
        soundAudioSource.volume = 1;
    }
    public void CutVolume()
    {
        musicAudioSource.volume = 0;
        soundAudioSource.volume = 0;
    }
    public void StopAll()
    {
        // It stops coroutines on this component and the default sound source. Music and sources on
        // other GameObjects keep playing.
        StopAllCoroutines();
        soundAudioSource.Stop();
    }
    #endregion 声音控制相关
}
