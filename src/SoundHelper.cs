using UnityEngine;

/// <summary>
/// Named game sounds over AudioController. Clips load from Resources/Sounds/&lt;name&gt;; with no
/// AudioController in the scene every call does nothing.
/// </summary>
public static class SoundHelper
{
    const string PATH = "Sounds/";
    const float MUSIC_VOLUME = 1f;

    // The music to come back to when it is switched on again; null means the default BGM.
    static string currentMusic;
    static AudioController launchMusicStartedOn;

    static AudioController Audio
    {
        get { return MonoSingleton<AudioController>.Instance; }
    }

    public static void PlaySound(string name)
    {
        if (null != Audio)
            Audio.PlaySound(PATH + name);
    }

    public static void PlaySoundEffect(string name)
    {
        if (null != Audio)
            Audio.PlaySoundEffect(PATH + name);
    }

    public static void Button() { PlaySound("Button"); }

    public static void Open() { PlaySound("Open"); }

    public static void Close() { PlaySound("Close"); }

    public static void Error() { PlaySoundEffect("Error"); }

    /// <summary>
    /// index picks the clip, Correct1 for the first.
    /// </summary>
    public static void Correct(int index) { PlaySoundEffect("Correct" + index); }

    /// <summary>
    /// A tick while seconds remain, the time-up sound at 0.
    /// </summary>
    public static void CountDown(int seconds) { PlaySoundEffect(seconds > 0 ? "CountDown" : "TimeUp"); }

    public static void HammerError() { PlaySoundEffect("HammerError"); }

    public static void HammerMiss() { PlaySoundEffect("HammerMiss"); }

    public static void HammerNail() { PlaySoundEffect("HammerNail"); }

    public static void MoleLaugh() { PlaySoundEffect("MoleLaugh"); }

    public static void Whacked() { PlaySoundEffect("Whacked"); }

    public static void ChangeBackgroundMusic(string name)
    {
        currentMusic = name;
        if (null != Audio)
            Audio.PlayBackgroundMusic(PATH + name, MUSIC_VOLUME);
    }

    /// <summary>
    /// Plays the current music again, as when music is switched back on.
    /// </summary>
    public static void PlayBackgroundMusic()
    {
        if (null == Audio)
            return;
        if (null == currentMusic)
            Audio.PlayDefaultBackgroundMusic(MUSIC_VOLUME);
        else
            Audio.PlayBackgroundMusic(PATH + currentMusic, MUSIC_VOLUME);
    }

    /// <summary>
    /// Home calls this each time it opens; the music starts only the first time for this launch's
    /// AudioController.
    /// </summary>
    public static void PlayBackgroundOnLaunch()
    {
        if (null == Audio || launchMusicStartedOn == Audio)
            return;
        launchMusicStartedOn = Audio;
        PlayBackgroundMusic();
    }
}
