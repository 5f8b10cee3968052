/*
 * Drives a countdown bar from a FrameTimer. Awake wires two FrameTimer callbacks: per-tick time
 * updates subtract elapsed time and resize the scrollbar, and per-frame updates switch sprites,
 * pulse the light and play countdown sounds. Init sets the total and remaining time and refreshes
 * at once; Play, Pause and the rest delegate to the timer. OnTimeChanged and OnFrameChanged let
 * outside code follow the remaining time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class TimeProgress : MonoBehaviour
{
    public FrameTimer frameTimer;
    public Scrollbar scrollerBar;
    public Image backgroundLight;
    public Image fillImage;
    public Image fillLight;
    public Sprite[] normalSprites;
    public Sprite[] redSprites;

    public Action<float> OnTimeChanged;
    public Action OnFrameChanged;

    float totalTime = 1f;
    float currentTime = 0f;

    /// <summary>
    /// Seconds threshold at and below which the bar turns red and starts pulsing.
    /// </summary>
    int fadeTotalCount = 5;
    Sequence seqLight;

    private void Awake()
    {
        backgroundLight.SetAlpha(0);
        fillLight.SetAlpha(0);

        float fadeInTime = 0.3f,
              fadeOutTime = 0.2f;

        seqLight = DOTween.Sequence();
        seqLight.Append(backgroundLight.DOFade(1, fadeInTime));
        seqLight.Join(fillLight.DOFade(1, fadeInTime));
        seqLight.Append(backgroundLight.DOFade(0, fadeOutTime));
        seqLight.Join(fillLight.DOFade(0, fadeOutTime));
        // One pulse is 0.3s in, 0.2s out and a 0.2s gap, repeating.
        seqLight.AppendInterval(0.2f);
        seqLight.SetLoops(-1);

        frameTimer.onFrameUpdated = this.OnFrameUpdated;
        frameTimer.onTimeUpdated = this.OnTimeUpdated;
    }

    /// <summary>
    /// 初始化倒计时时间
    /// </summary>
    public void Init(float totalTime, float currentTime)
    {
        this.totalTime = totalTime;
        this.currentTime = currentTime;
        UpdateNow();
    }

    /// <summary>
    /// 启动倒计时
    /// </summary>
    public void Play()
    {
        frameTimer.Play();
    }

    /// <summary>
    /// 停止倒计时
    /// </summary>
    public void Stop()
    {
        frameTimer.Stop();
    }

    public void Resume()
    {
        frameTimer.Resume();
    }

    public void Pause()
    {
        frameTimer.Pause();
    }

    /// <summary>
    /// 倒计时是否正在运行
    /// </summary>
    public bool IsRunning()
    {
        return frameTimer.IsRunning;
    }

    public bool IsPaused()
    {
        return frameTimer.IsPaused;
    }

    /// <summary>
    /// 增加时间    
    /// </summary>
    public void AppendTime(float time)
    {
        if (time > 0f)
        {
            currentTime += time;
            // Clamps to totalTime: with total 30 and current 28, adding 5 gives 30.
            if (currentTime > totalTime) { currentTime = totalTime; }
            UpdateNow();
        }
    }

    protected void OnTimeUpdated(float deltaTime, float frameTime)
    {
        currentTime -= deltaTime;
        UpdateProgress();

        if (OnTimeChanged != null) { OnTimeChanged(currentTime); }
    }

    protected void OnFrameUpdated(float frameTime)
    {
        UpdateAppearance();
        UpdateSound();

        if (OnFrameChanged != null) { OnFrameChanged(); }
    }

    /// <summary>
    /// Refreshes the bar and sprites immediately and marks the timer alive, so changed time shows
    /// even while the timer is stopped.
    /// </summary>
    private void UpdateNow()
    {
        UpdateProgress();
        UpdateAppearance();
        frameTimer.SetAliveTo(true);
    }

    private void UpdateProgress()
    {
        // At zero or below, the time is pinned to 0 and the timer marked not alive, so it stops
        // ticking.
        if (currentTime <= 0f)
        {
            currentTime = 0f;
            frameTimer.SetAliveTo(false);
        }

        // Bar size is the remaining fraction: 12 of 30 seconds gives 0.4. If currentTime exceeds
        // totalTime, the bar keeps its previous size.
        if (currentTime <= totalTime) { scrollerBar.size = currentTime / totalTime; }
    }

    private void UpdateSound()
    {
        // Truncates to whole seconds, so a countdown sound is requested on every frame while 1 to
        // 5 whole seconds remain.
        int seconds = (int)currentTime;
        if (seconds > 0 && seconds <= fadeTotalCount)
        {
            SoundHelper.CountDown(seconds);
        }
    }

    private void UpdateAppearance()
    {
        int seconds = (int)currentTime;
        // The test also includes 0, so the bar stays red once time runs out.
        if (seconds <= fadeTotalCount)
        {
            fillImage.sprite = redSprites[0];
            fillLight.sprite = redSprites[1];
            ShowLightAnim();
        }
        else
        {
            fillImage.sprite = normalSprites[0];
            fillLight.sprite = normalSprites[1];
            HideLightAnim();
        }
    }

    private void ShowLightAnim()
    {
        // Only restarts when not already playing, so calling this each frame does not reset the
        // pulse.
        if(!seqLight.IsPlaying())
        {
            seqLight.Restart(true);
        }
    }

    private void HideLightAnim()
    {
        if(seqLight.IsPlaying())
        {
            // Pausing alone would leave the lights mid-fade, so their alpha is reset to 0.
            seqLight.Pause();
            backgroundLight.SetAlpha(0);
            fillLight.SetAlpha(0);
        }
    }
}
