/*
 * Holds a generic singleton base whose subclasses implement PerformAsyncAction, and the audio
 * singleton. AudioController plays one-shot clips on two sources, UI and effects, both gated by
 * the soundOff option. It cross-fades background music through an AudioFader gated by musicOff.
 * Clips are passed in directly or loaded from a Resources path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.CompilerServices;

// 异步任务控制器
public abstract class AsyncController<T> : MonoSingleton<T> where T : AsyncController<T>
{
	public abstract void PerformAsyncAction();
}

// 音频控制器
public class AudioController : MonoSingleton<AudioController> {
    // 背景音乐
    [SerializeField]
    public AudioFader backgroundMusic;
    // 音效
    [SerializeField]
    public AudioSource soundEffect;
    // UI音效
    [SerializeField]
    public AudioSource uiSound;
    [SerializeField]
    private AudioClip defaultBGM;
	protected override void Awake(){
		base.Awake();
        // Falls back to an AudioFader on the same GameObject when none was assigned in the
        // inspector; base.Awake runs first.
        if(null == backgroundMusic){
            backgroundMusic = GetComponent<AudioFader>();
        }
	}

    public void PlaySound(string path) {
        var clip = Resources.Load<AudioClip>(path);
        PlaySound(clip);
    }

    public void PlaySound(AudioClip clip) {
        // The option is read on every call, so turning sound off stops new clips but leaves ones
        // already playing.
        if(!GameOptions.options.soundOff) {
            uiSound.PlayOneShot(clip);
		}
    }
    
    public void PlaySoundEffect(string path) {
        var clip = Resources.Load<AudioClip>(path);
        PlaySoundEffect(clip);
    }

    public void PlaySoundEffect(AudioClip clip) {
        if(!GameOptions.options.soundOff) {
            soundEffect.PlayOneShot(clip);
		}
    }
    
    // 停止声音效果
    public void StopSoundEffect() {
        soundEffect.Stop();
    }
    
    // 暂停声音效果
    public void PauseSoundEffect() {
        soundEffect.Pause();
    }
    
    // 恢复声音效果
    public void ResumeSoundEffect() {
        soundEffect.UnPause();
    }
    
   // 静音（包括声音效果与ＵＩ）
    public void MuteSound(bool muted) {
        if(muted) {
            // AudioListener.volume is global, so this silences every source heard by the listener,
            // background music included.
            AudioListener.volume = 0;
        }else {
            AudioListener.volume = 1;
        }
    }
    
    public void PlayDefaultBackgroundMusic(float soundValue)
    {
        if(!GameOptions.options.musicOff) {
            PlayBackgroundMusic(defaultBGM, soundValue);
        }
    }
    
    // 播放背景音乐
    //
    // path: 背景音乐所在路径
    // soundValue: 背景音乐的音量
    public void PlayBackgroundMusic(string path, float soundVale){
        // Checks musicOff before Resources.Load, so no clip is loaded while music is off.
        if(!GameOptions.options.musicOff) {
            var clip = Resources.Load<AudioClip>(path);
            PlayBackgroundMusic(clip, soundVale);
        }
    }

    // 播放背景音乐
    //
    // clip: 背景音乐
    // soundValue: 背景音乐的音量
    public void PlayBackgroundMusic(AudioClip clip, float soundValue){
        if(!GameOptions.options.musicOff) {
            // The fader's volume is set before the cross-fade starts.
            backgroundMusic.soundValue = soundValue;
            backgroundMusic.CrossFade(clip);
        }
    }
    
    // 停止背景音乐
    public void StopBackgroundMusic() {
		backgroundMusic.Stop();
    }
    
    // 暂停背景音乐
    public void PauseBackgroundMusic() {
		backgroundMusic.Pause();
    }
    
    // 恢复背景音乐
    public void ResumeBackgroundMusic() {
        // Only resume is gated by musicOff; stop and pause always act.
        if(!GameOptions.options.musicOff) {
            backgroundMusic.Resume();
        }
    }
    
   // 背景音乐静音
    public void MuteBackgroundMusic(bool muted) {
		backgroundMusic.mute = muted;
    }
}
