/*
 * Drives one pooled, clickable word mole in a whack-a-mole style round with a small state machine
 * whose states are each drawn by a DOTween sequence. SetData resets the mole, and the public
 * Perform methods move it between states through ChangeStateTo. Each state change kills the
 * running sequence before starting another, so only one sequence at a time moves the avatar. A
 * click is reported through the shared event dispatcher only while IsInteractable is set. The
 * Success and Failed timelines end by broadcasting the disappear event, and OnDisappear answers it
 * by collapsing the avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Mole : MonoPoolObject, IPointerClickHandler
{
    protected const string EventItemClicked = "miscItemClicked";
    protected const string EventItemDisappear = "miscItemDisappear";

    public enum MoleState
    {
        Init,
        Appear,
        Idle,
        Success,
        Failed,
        Taunt,
        Quit,
    }

    [SerializeField]
    protected Image avatarImage;//角色框

    [SerializeField]
    protected Image handsImage;//双手拿住角色框

    [SerializeField]
    protected Image faceImage;//脸

    [SerializeField]
    protected Image eyesImage;//眼睛

    [SerializeField]
    protected Image leftGoshImage;//问号

    [SerializeField]
    protected Image rightGoshImage;//问号

    [SerializeField]
    protected Image errorImage;//叉号

    [SerializeField]
    protected Image yesImage;//打勾

    [SerializeField]
    protected Text wordText;//词汇

    [SerializeField]
    protected Image hammerImage;//锤子

    [SerializeField]
    protected Image hitImage;//碰撞到脸上的提示效果

    /// <summary>
    /// Hammer animator used by ShowGuide; Taunt deactivates its object.
    /// </summary>
    public Animator hammerAnim;

    public bool IsInteractable
    {
        get; set;
    }

    public MoleState State { get; protected set; }

    public MiscAnswerInfo AnswerInfo
    {
        get; protected set;
    }

    /// <summary>
    /// The only running sequence; PauseAnimation, ResumeAnimation, ChangeStateTo and OnDisappear
    /// all act on this one reference.
    /// </summary>
    protected DG.Tweening.Sequence animTweener;

    public override void OnInit()
    {
        base.OnInit();

        // Paired with the removal in OnDispose, so a pooled mole listens only between init and
        // dispose.
        Reg.EventDispatcher.AddEventListener<AppEvent>(EventItemDisappear, OnDisappear);
    }

    public override void OnDispose()
    {
        // Stops any running sequence before the listener is removed, so no callback runs on a
        // returned object.
        animTweener.Kill();
        animTweener = null;

        Reg.EventDispatcher.RemoveEventListener<AppEvent>(EventItemDisappear, OnDisappear);

        base.OnDispose();
    }

    public void SetData(MiscAnswerInfo answerInfo)
    {
        // The same answer object is later sent with the click event, so listeners can compare it
        // with the expected answer.
        AnswerInfo = answerInfo;

        wordText.text = AnswerInfo.Word;//设置单词

        ShowYesMark(false);

        // Clicks are ignored until other code sets IsInteractable again.
        IsInteractable = false;

        ChangeStateTo(MoleState.Init);
    }

    /// <summary>
    /// Only the current sequence is paused, so a paused Appear does not reach its switch to Idle
    /// until resumed.
    /// </summary>
    public void PauseAnimation()
    {
        if(animTweener != null)
        {
            animTweener.Pause();
        }
    }

    public void ResumeAnimation()
    {
        if(animTweener != null)
        {
            animTweener.Play();
        }
    }

    public void PlayAppearAnimation()
    {
        ChangeStateTo(MoleState.Appear);
    }

    public void PerformSuccessAction()
    {
        ChangeStateTo(MoleState.Success);

        // Records an analytics event for a correct pick; only this and the failed path record one.
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_yes");
    }

    public void PerformFailedAction()
    {
        ChangeStateTo(MoleState.Failed);

        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_no");
    }

    public void PerformTauntAction()
    {
        ChangeStateTo(MoleState.Taunt);
    }

    public void PerformQuitAction()
    {
        ChangeStateTo(MoleState.Quit);
    }

    /// <summary>
    /// With broadcast true, the disappear event is sent at once instead of after a Success or
    /// Failed timeline.
    /// </summary>
    public void PerformQuitActionImmediately(bool broadcast = false)
    {
        ChangeStateTo(MoleState.Quit);
        if(broadcast)
        {
            NotifyDisappear();
        }
    }

    public void ShowYesMark(bool ok)
    {
        // Showing the tick always hides the cross, but hiding the tick leaves the cross as it is.
        yesImage.gameObject.SetActive(ok);
        if(ok)
        {
            errorImage.gameObject.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(IsInteractable)
        {
            Reg.EventDispatcher.DispatchEventWith(EventItemClicked, this);
        }
    }

    protected void ChangeStateTo(MoleState toState)
    {
        // Killing first means a state called during another state's timeline stops that timeline
        // and its pending OnComplete.
        animTweener.Kill();
        animTweener = null;

        State = toState;

        // Read once here, so width stays as it is and each case changes only the height.
        Vector2 sizeDelta = avatarImage.rectTransform.sizeDelta;

        switch(State)
        {
            case MoleState.Init:
            {
                faceImage.gameObject.SetActive(false);
                eyesImage.gameObject.SetActive(false);
                errorImage.gameObject.SetActive(false);
                leftGoshImage.gameObject.SetActive(false);
                rightGoshImage.gameObject.SetActive(false);
                handsImage.gameObject.SetActive(false);
                hammerImage.gameObject.SetActive(false);
                hitImage.gameObject.SetActive(false);

                // A height of 0 hides the avatar box until Appear grows it.
                sizeDelta.y = 0;
                avatarImage.rectTransform.sizeDelta = sizeDelta;//收起角色框
                // Clears any tilt left by the Idle wobble or the Success exit rotation.
                avatarImage.rectTransform.rotation = Quaternion.identity;//重置角色框的朝向
            }
            break;

            case MoleState.Appear:
            {
                handsImage.gameObject.SetActive(true);
                eyesImage.gameObject.SetActive(true);
                // Grows from 0 to 340 in 0.3s, then OnComplete enters Idle.
                sizeDelta.y = 340;
                animTweener = DG.Tweening.DOTween.Sequence();
                animTweener.Append(avatarImage.rectTransform.DOSizeDelta(sizeDelta, 0.3f));//执行角色框尺寸的变化（角色框入场动画）
                animTweener.OnComplete(() => {
                    ChangeStateTo(MoleState.Idle);//执行成功后，进入待机状态
                });
            }
            break;

            case MoleState.Idle:
            {
                animTweener = DG.Tweening.DOTween.Sequence();
                // One wobble cycle goes to angles 8, 1, -8 and 0 degrees at 0.2s each, so 0.8s,
                // and SetLoops(-1) repeats it until the next state change.
                animTweener.Append(avatarImage.rectTransform.DOLocalRotate(Vector3.forward * 8, 0.2f));
                animTweener.Append(avatarImage.rectTransform.DOLocalRotate(Vector3.forward, 0.2f));//轻微的旋转，出现抖动的效果
                animTweener.Append(avatarImage.rectTransform.DOLocalRotate(Vector3.forward * -8, 0.2f));
                animTweener.Append(avatarImage.rectTransform.DOLocalRotate(Vector3.forward * 0, 0.2f));
                animTweener.SetLoops(-1);
            }
            break;

            case MoleState.Success:
            {
                hammerImage.gameObject.SetActive(true);//出现锤子
                hitImage.gameObject.SetActive(true);//出现击中的效果
                // The hammer starts at (250,350) and strikes to (150,220) during the first 0.15s
                // of the timeline.
                hammerImage.rectTransform.anchoredPosition = new Vector2(250, 350);//锤子的初始位置
                sizeDelta.y = 255;
                animTweener = DG.Tweening.DOTween.Sequence();
                // Timeline: the hit grows over 0–0.1s, the sound plays at 0.1s, it shrinks back
                // until 0.6s, and then hammer and hit are hidden.
                animTweener.Append(hitImage.rectTransform.DOScale(1.2f, 0.1f));//击中的效果
                animTweener.AppendCallback(() => {
                    SoundHelper.Whacked();//执行音频
                });
                animTweener.Append(hitImage.rectTransform.DOScale(1f, 0.5f));//击中的效果
                animTweener.Insert(0, hammerImage.rectTransform.DOAnchorPos(new Vector2(150, 220), 0.15f));//击中的效果
                animTweener.AppendCallback(() => {
                    hammerImage.gameObject.SetActive(false);
                    hitImage.gameObject.SetActive(false);
                });

                DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();
                seq.AppendCallback(() => {
                    eyesImage.gameObject.SetActive(false);
                    leftGoshImage.gameObject.SetActive(true);//出现问号
                    rightGoshImage.gameObject.SetActive(true);//出现问号
                    handsImage.gameObject.SetActive(false);//出现角色抱脑袋的效果
                    //出现打勾
                    ShowYesMark(true);
                });
                seq.Append(avatarImage.rectTransform.DOSizeDelta(sizeDelta, 0.25f));
                seq.Join(avatarImage.rectTransform.DOLocalRotate(Vector3.forward * -8, 0.35f));//角色退场动画

                // The inner sequence starts at 0.15s: tick and question marks appear, height
                // shrinks to 255 by 0.4s and the tilt to -8 ends at 0.5s.
                animTweener.Insert(0.15f, seq);
                sizeDelta.y = 0;
                // The one second pause after 0.6s makes the disappear broadcast fire at about
                // 1.6s.
                animTweener.AppendInterval(1);
                animTweener.OnComplete(NotifyDisappear);//成功移除
            }
            break;

            case MoleState.Failed:
            {
                hammerImage.gameObject.SetActive(true);//出现锤子
                hitImage.gameObject.SetActive(true);//出现击中的效果
                hammerImage.rectTransform.anchoredPosition = new Vector2(250, 350);//锤子的初始位置
                // The cross starts invisible and at zero scale, so the inner sequence can pop it
                // in.
                errorImage.rectTransform.localScale = Vector3.zero;
                errorImage.SetAlpha(0);
                sizeDelta.y = 0;

                animTweener = DG.Tweening.DOTween.Sequence();
                animTweener.Append(hitImage.rectTransform.DOScale(1.2f, 0.1f));//击中的效果
                animTweener.AppendCallback(() => {
                    SoundHelper.HammerMiss();//音效
                });
                animTweener.Append(hitImage.rectTransform.DOScale(1f, 0.5f));//击中的效果
                animTweener.Insert(0, hammerImage.rectTransform.DOAnchorPos(new Vector2(150, 220), 0.15f));//击中的效果
                animTweener.AppendCallback(() => {
                    hammerImage.gameObject.SetActive(false);
                    hitImage.gameObject.SetActive(false);
                });

                DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();
                seq.AppendCallback(() => {
                    errorImage.gameObject.SetActive(true);//打叉动画
                    handsImage.gameObject.SetActive(false);
                });
                // Scale goes to 1.3, 1.2 and then 1 over 0.6s in total, while the fade to full
                // alpha takes the first 0.1s.
                seq.Append(errorImage.rectTransform.DOScale(1.3f, 0.15f));
                seq.Append(errorImage.rectTransform.DOScale(1.2f, 0.1f));
                seq.Append(errorImage.rectTransform.DOScale(1f, 0.35f));
                seq.Insert(0, errorImage.DOFade(1, 0.1f));

                // Inserted at 0.15s, the cross ends at 0.75s, so the appended 0.5s pause sends the
                // disappear broadcast at about 1.25s.
                animTweener.Insert(0.15f, seq);
                animTweener.AppendInterval(0.5f);
                animTweener.OnComplete(NotifyDisappear);//移除
            }
            break;

            case MoleState.Taunt:
            {
                // Taunt builds no sequence, so animTweener stays null and the Play below is
                // skipped.
                SoundHelper.MoleLaugh();//笑声
                faceImage.gameObject.SetActive(true);//出现表情图片
                eyesImage.gameObject.SetActive(false);//隐藏眼睛
                handsImage.gameObject.SetActive(false);//隐藏手
                hammerImage.gameObject.SetActive(false);//隐藏锤子
                hammerAnim.gameObject.SetActive(false);
            }
            break;

            // Quit only sets the state after the kill above, which freezes the mole where it is.
            case MoleState.Quit:
            {
            }
            break;

            default:
                break;
        }
        if(animTweener != null)
        {
            animTweener.Play();
        }
    }

    private void NotifyDisappear()
    {
        // The event carries no reference to this mole, and OnDisappear does not check a sender.
        Reg.EventDispatcher.DispatchEvent(EventItemDisappear);
    }

    // 响应消失状态
    private void OnDisappear(AppEvent evt)//移除时做动画
    {
        // Replaces any running state sequence, so after this the state's own OnComplete callbacks
        // no longer run.
        animTweener.Kill();
        animTweener = null;

        Vector2 sizeDelta = avatarImage.rectTransform.sizeDelta;

        sizeDelta.y = 0;
        animTweener = DG.Tweening.DOTween.Sequence();
        // Collapses the height to 0 over 0.25s, and the mark is hidden at 0.2s, just before the
        // box closes.
        animTweener.Append(avatarImage.rectTransform.DOSizeDelta(sizeDelta, 0.25f));//清除动画

        // Only Success and Failed hide a mark here; other states just collapse.
        switch(State)
        {
            case MoleState.Success:
                animTweener.InsertCallback(0.2f, () => {
                    leftGoshImage.gameObject.SetActive(false);//隐藏问号
                    rightGoshImage.gameObject.SetActive(false);//隐藏问号
                });
                break;

            case MoleState.Failed:
                animTweener.InsertCallback(0.2f, () => {
                    errorImage.gameObject.SetActive(false);//隐藏打叉
                });
                break;
        }
    }

    public void ShowGuide()
    {
        hammerImage.gameObject.SetActive(true);
        hammerAnim.gameObject.SetActive(true);

        // Fires the hammer animator's trigger named "Playing".
        hammerAnim.SetTrigger("Playing");
    }
}
