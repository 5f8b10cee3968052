/*
 * Two-step tutorial for a tooth level. In Tip it loops phone frames and asks the player to tilt.
 * After 2 s, Update watches the accelerometer, and a sideways tilt of at least 0.2 sends
 * "toothCanMove" and switches to Hand. Hand loops hand frames asking for a tap, and
 * "toothInteractable" is sent 0.5 s later. A FrameTimer drives the frame loop through
 * OnFrameUpdated, which wraps over whichever sprite array the state chose.
 */
using UnityEngine;
using UnityEngine.UI;
using static Reg;

public class ToothLevelGuideContext : GuideContext
{

    public enum State
    {
        Tip,
        Hand,
    };

    /// <summary>
    /// Settable, because the guide moves the same context from Tip to Hand.
    /// </summary>
    public State CurrentState { get; set; }

    public ToothLevelGuideContext(State state)
    {
        CurrentState = state;
    }
}

public class ToothLevelGuide : Guide
{
    [SerializeField]
    protected Image phoneImage;
    [SerializeField]
    protected Text descText;
    [SerializeField]
    protected Image handImage;

    [SerializeField]
    protected Sprite[] phoneSprites;
    [SerializeField]
    protected Sprite[] handSprites;

    [SerializeField]
    protected FrameTimer timer;

    protected int currentIndex;

    protected Image animImage;

    protected Sprite[] sprites;

    protected bool canUpdate;

    protected ToothLevelGuideContext guideContext;

    public override void Initialize()
    {
        base.Initialize();
        // Subscribed once here, so each frame tick of the timer advances the current animation.
        timer.onFrameUpdated += OnFrameUpdated;
    }

    protected override void OnShow(GuideContext context)
    {
        // context must be a ToothLevelGuideContext; otherwise the switch throws on null.
        guideContext = context as ToothLevelGuideContext;
        switch (guideContext.CurrentState)
        {
            // The Hand state never sets canUpdate, so Update stays inactive in it.
            case ToothLevelGuideContext.State.Hand:
                timer.ChangeFrameTime(0.25f);
                descText.text = "Tap screen to\ntake out a tooth";
                handImage.gameObject.SetActive(true);
                phoneImage.gameObject.SetActive(false);
                descText.gameObject.SetActive(true);
                animImage = handImage;
                sprites = handSprites;
                break;
            case ToothLevelGuideContext.State.Tip:
                timer.ChangeFrameTime(0.4f);
                descText.text = "Tilt to move\nthe plier";
                handImage.gameObject.SetActive(false);
                phoneImage.gameObject.SetActive(true);
                descText.gameObject.SetActive(true);
                animImage = phoneImage;
                sprites = phoneSprites;
                // Tilt detection stays off for 2 s after the Tip screen appears.
                canUpdate = false;
                Timer.Schedule(2, () => {
                    canUpdate = true;
                },this);
                break;
        }
        currentIndex = 0;
        UpdateFrame();
        timer.Play();
    }

    protected override void OnHide()
    {
        timer.Stop();
        // guideContext is cleared as well, so a pending 2-second callback that sets canUpdate
        // after hiding still leaves Update idle.
        canUpdate = false;
        guideContext = null;
    }

    void Update()
    {
        if (canUpdate && guideContext != null)
        {
            switch (guideContext.CurrentState)
            {
                case ToothLevelGuideContext.State.Tip:
                    if (Mathf.Abs(Input.acceleration.x) >= 0.2f)
                    {
                        // canUpdate is cleared first, so one tilt triggers the switch only once.
                        canUpdate = false;
                        EventDispatcher.DispatchEventWith("toothCanMove", true);
                        guideContext.CurrentState = ToothLevelGuideContext.State.Hand;
                        // Calling OnShow again swaps the images, text, frame time and sprites to
                        // the Hand set and restarts from frame 0.
                        OnShow(guideContext);
                        Timer.Schedule(0.5f, () => {
                            EventDispatcher.DispatchEventWith("toothInteractable", true);
                        }, this);
                    }
                    break;
                default:
                    break;
                
            }
        }
    }

    protected void OnFrameUpdated(float frameTime)
    {
        currentIndex += 1;
        // Wraps to frame 0. With 4 sprites the indices run 0,1,2,3,0.
        if (currentIndex >= sprites.Length)
        {
            currentIndex = 0;
        }

        UpdateFrame();
    }

    protected void UpdateFrame()
    {
        // sprites must be non-empty, and currentIndex must be within its bounds.
        animImage.sprite = sprites[currentIndex];
    }
}
