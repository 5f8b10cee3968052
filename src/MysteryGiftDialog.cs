/*
 * Shows a titled reward message whose Claim and Close buttons both grant diamonds. OnShow reads a
 * MysteryGiftDialogParam for the texts, wires both buttons and starts the fade and spring pop.
 * Either button calls PlayCollectAnim and then closes the dialog. When the animation is enabled,
 * Callback runs after the flying-diamond sequence completes; otherwise it runs at once. Callback
 * adds the amount to the balance, reports it and optionally dispatches the named event.
 */
using DG.Tweening;
using static Reg;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carries the texts, the diamond amount, an optional event name and whether the collect animation
/// plays. The values are set once in the constructor.
/// </summary>
public class MysteryGiftDialogParam: IDialogParam
{
    public MysteryGiftDialogParam(string title, string message, int addDiamondNum,string eventName = null,bool shouldPlayAnim = true)
    {
        Title = title;
        Message = message;
        AddDiamondNum = addDiamondNum;
        EventName = eventName;
        ShouldPlayAnim = shouldPlayAnim;
    }
    public string Title { get; private set; }
    public string Message { get; private set; }
    public int AddDiamondNum { get; private set; }
    public string EventName { get; private set; }
    public bool ShouldPlayAnim { get; private set; }
}
    
[RequireComponent(typeof(SpringAction))]
public class MysteryGiftDialog: Dialog
{
    public  CanvasGroup canvasGroup;
    public Text title;
    public Text message;
    
    private  GameObject panel;
    private MysteryGiftDialogParam currentParam;
    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }
    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        // dialogParam must be a MysteryGiftDialogParam. The as cast yields null otherwise, and the
        // next line would then throw.
        currentParam = dialogParam as MysteryGiftDialogParam;
        title.text = currentParam.Title;
        message.text = currentParam.Message;
        panel = transform.Find("BgImage").gameObject;
        panel.transform.Find("ClaimButton").GetComponent<Button>().onClick.AddListener(()=> { OnClaimButtonClick(); });
        panel.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() => { OnCloseButtonClick(); });
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1f);
    }

    private void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        panel.transform.localScale = new Vector3(value, value, 1);
    }

    private void OnClaimButtonClick()
    {
        PlayCollectAnim();
        Close();
    }
    
    private void OnCloseButtonClick()
    {
        PlayCollectAnim();
        Close();
    }

    #region 得钻石动画
    private void PlayCollectAnim()
    {
        // When the animation is disabled, the reward is granted immediately, with no diamond
        // copies spawned.
        if (!currentParam.ShouldPlayAnim)
        {
            Callback();
            return;
        }
        var tweener = DOTween.Sequence();
        for (int i = 0; i < 5; i++)
        {
            // Each of the five copies is cloned from the hidden "DiamondImageAdd" template and
            // parented to the object named "Canvas" rather than to the panel.
            GameObject diamondAnimObj = Object.Instantiate(panel.transform.Find("DiamondImageAdd").gameObject, GameObject.Find("Canvas").transform);
            diamondAnimObj.SetActive(true);
            diamondAnimObj.transform.localScale = Vector3.one * 0.05f;
            // Start at 0.05 scale at a random local offset between -100 and 100 on each axis.
            diamondAnimObj.transform.localPosition = new Vector3(Random.Range(100f, -100f), Random.Range(100f, -100f));

            float animTime = Random.Range(1.6f, 2f);

            var diamondMovePos = new Vector3(162, 897, 0);
            var moveType = ParticleMoveType.LeftUp;
            // The copy flies to a fixed target along a curved path from GetDiamondMovePath. It
            // grows to 0.7 scale over 0.2–0.8 seconds and follows the path over 1.6–2 seconds;
            // both tweens are joined so they run together.
            Vector3[] path = GetMovePath.GetDiamondMovePath(diamondAnimObj.transform.position, diamondMovePos, moveType).ToArray();

            var tweenSequence = DOTween.Sequence();
            tweenSequence.Join(diamondAnimObj.transform.DOScale(Vector3.one*0.7f, Random.Range(0.2f,0.8f))); 
            tweenSequence.Join(diamondAnimObj.transform.DOLocalPath(path, animTime));
            tweenSequence.OnComplete(() =>
            {
                Destroy(diamondAnimObj);
            });
            tweener.Join(tweenSequence);
        }

        tweener.InsertCallback(0.5f, () =>
        {
            SoundHelper.PlaySound("DiamandCollect");
        });
        // The whole sequence runs at double speed until sequence time 1, then at normal speed. The
        // sound at sequence time 0.5 therefore plays after about 0.25 real seconds.
        tweener.timeScale = 2;
        tweener.InsertCallback(1f, () =>
        {
            tweener.timeScale = 1;
        });
        // The reward is granted only when every joined diamond tween has finished.
        tweener.OnComplete(() =>
        {
            Callback();
        });
    }
    #endregion
    private void Callback()
    {
        //改变变量的值 加钻石
        CurrencyController.ChangeBalanceBy(currentParam.AddDiamondNum);

        ReportHelper.BalanceChange("mystery_box", currentParam.AddDiamondNum);

        // The event is sent only when a name was supplied, with the diamond amount as its data.
        if (!string.IsNullOrEmpty(currentParam.EventName))
        {
            EventDispatcher.DispatchEventWith(currentParam.EventName, currentParam.AddDiamondNum);
        }
    }

}
