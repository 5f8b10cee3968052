/*
 * Plays a frame sequence on an Image, advancing one sprite per frameTime of elapsed time while
 * running. It stops after playCount passes and then fires OnAnimCompleted. Run resets only the
 * elapsed time, so the frame index and the play count carry over to the next run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpriteAnimate : MonoBehaviour
{
    public System.Action<SpriteAnimate> OnAnimCompleted=null;

    [SerializeField]
    private Image targetImage;
    [SerializeField]
    private float frameTime;    // 每一帧的时间间隔
    [SerializeField]
    private Sprite[] sprites;
    [SerializeField]
    private int playCount=1;    // 播放次数

    private float elapsedTime = 0;  // 经过的时间
    private int currentIndex = 0;   // 当前索引
    private int currentCount = 0;   // 当前播放次数

    [SerializeField]
    private bool isRunning = false;


    private void Awake()
    {
        // Floors the frame time at 0.01 s, so every frame lasts a positive time.
        frameTime = Mathf.Max(0.01f,frameTime);
    }

    private void OnDestroy()
    {
        Delegate.RemoveAll(OnAnimCompleted,OnAnimCompleted);
        OnAnimCompleted = null;
    }

    public void Run()
    {
        if(isRunning)
        {
            return;
        }
        isRunning = true;
        elapsedTime = 0;
    }

    public void Stop()
    {
        if(!isRunning)
        {
            return;
        }
        isRunning = false;
    }

    private void Update()
    {
        if(isRunning)
        {
            elapsedTime += Time.deltaTime;
            if(elapsedTime>=frameTime)
            {
                // Subtracting keeps the leftover time for steady timing, but at most one sprite
                // advances per Update even after a long frame.
                elapsedTime -= frameTime;
                // 逐帧播放
                ++currentIndex;
                currentIndex %= sprites.Length;
                targetImage.sprite = sprites[currentIndex];

                // 计算播放次数
                if(currentIndex+1>=sprites.Length)
                {
                    ++currentCount;
                    if(currentCount>=playCount)
                    {
                        // 播放完成
                        Stop();
                        if (OnAnimCompleted != null)
                        {
                            OnAnimCompleted(this);
                        }
                    }
                }
            }
        }
    }
}
