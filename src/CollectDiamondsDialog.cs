/*
 * Plays a diamond reward sequence set by a CollectDiamondsDialogParam. OnShow sets the coin
 * counter to the starting balance. StartCollectionDiamondAnim then fades in the success panel,
 * builds the amount from digit sprites and pops it in. When that ends, ShowCollectDiamondAnim
 * replaces it with a sequence that flies diamond copies toward diamondIcon, dispatches
 * "animateCurrency" so OnAnimateCurrency tweens the counter to the current balance, and then
 * closes the dialog. The tweener field holds whichever sequence is running, and Cleanup kills it.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectDiamondsDialog : Dialog
{

    public CoinGroup coinGroup;

    public List<Sprite> numSpriteList = new List<Sprite>();
    public RectTransform diamondIcon;
    public Image succeedImage;
    public Transform numPos;
    public GameObject emptyObj;

    public CanvasGroup canvasGroup;

    public GameObject mainPanel;

    GameObject newNumObj;
    private Sequence tweener;
    private bool isCleaned;

    private CollectDiamondsDialogParam currentParam;

    private void Awake()
    {
        springAction = transform.GetComponent<SpringAction>();
        Reg.EventDispatcher.AddEventListener<AppEvent<float>>("animateCurrency", OnAnimateCurrency);
    }

    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    private void Cleanup()
    {
        if (isCleaned)
        {
            return;
        }
        isCleaned = true;

        Reg.EventDispatcher.RemoveEventListener<AppEvent<float>>("animateCurrency", OnAnimateCurrency);

        tweener.Kill();
        tweener = null;
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        currentParam = dialogParam as CollectDiamondsDialogParam;
        succeedImage.gameObject.SetActive(false);
        coinGroup.Init(currentParam.OriginalDiamond);
        StartCollectionDiamondAnim(currentParam.Diamond);
    }

    private void OnAnimateCurrency(AppEvent<float> evt)
    {
        // Animates the counter to CurrencyController's balance over 0.5 seconds; the event's float
        // payload is not read.
        coinGroup.SetAmountDur(CurrencyController.GetBalance(), 0.5f);
    }

    /// <summary>
    /// Start collecting animation
    /// </summary>
    /// <param name="diamond"></param>
    private void StartCollectionDiamondAnim(int diamond)
    {
        tweener = DG.Tweening.DOTween.Sequence();
        Transform succed_diamonds = succeedImage.transform.Find("Diamond");
        succed_diamonds.localScale = new Vector3(0, 0, 1);
        // Each run clones the numPos template so the digits are built on a fresh object, and any
        // earlier clone is destroyed first.
        if (newNumObj != null)
        {
            UnityEngine.Object.Destroy(newNumObj);
            newNumObj = null;
        }
        newNumObj = UnityEngine.Object.Instantiate(numPos, numPos.parent).gameObject;
        CreateNumImage(diamond, newNumObj.transform);
        newNumObj.transform.localScale = new Vector3(0, 0, 1);
        succeedImage.SetAlpha(0);
        succeedImage.gameObject.SetActive(true);
        tweener.Append(succeedImage.DOFade(0.5f, duration));
        tweener.Join(succed_diamonds.DOScale(Vector3.one, duration));
        // Order: the panel fade and its diamond scale run together, then the number scales in,
        // then a 0.6 second hold comes before the flight.
        tweener.Append(newNumObj.transform.DOScale(Vector3.one, duration));
        tweener.AppendInterval(0.6f);
        tweener.OnComplete(() =>
        {
            ShowCollectDiamondAnim(currentParam.AnimDiamondNum);
        });
    }

    private void CreateNumImage(int diamondNum, Transform newNumPos)
    {
        GameObject quesitonObj = UnityEngine.Object.Instantiate(emptyObj, newNumPos);
        Image questionImage = quesitonObj.AddComponent<Image>();
        // Sprite index 10 is placed first at the parent's origin; indices 0 to 9 are the digits.
        questionImage.sprite = numSpriteList[10];
        questionImage.SetNativeSize();
        int temp = GetDigits(diamondNum);
        // Digits are taken from the right but positioned by i, so they read left to right. For
        // 305, 5 goes to x=150, 0 to x=100 and 3 to x=50.
        for (int i = temp; i > 0; i--)
        {
            int num = diamondNum % 10;
            diamondNum /= 10;
            GameObject tempObj = UnityEngine.Object.Instantiate(emptyObj, newNumPos);
            tempObj.transform.localPosition = new Vector3(i * 50, 0, 0);
            Image diamondImage = tempObj.AddComponent<Image>();
            diamondImage.sprite = numSpriteList[num];
            diamondImage.SetNativeSize();
        }
    }

    private int GetDigits(int num)
    {
        int digits = 1;
        // Counts decimal digits by repeated division: 0 returns 1 and 305 returns 3.
        while (num != 0 && num / 10 != 0)
        {
            num /= 10;
            digits++;
        }
        return digits;
    }

    private static TweenCallback lp;
    private void ShowCollectDiamondAnim(int num)
    {
        // Kills the finished intro sequence and reuses the field, so Cleanup can also stop the
        // flight sequence.
        tweener.Kill();
        tweener = null;
        tweener = DG.Tweening.DOTween.Sequence();
        tweener.AppendInterval(0.01f);
        for (int i = 0; i < num; i++)
        {
            GameObject diamondAnimObj = UnityEngine.Object.Instantiate(succeedImage.transform.Find("DimondAnimImage").gameObject, succeedImage.transform.parent);
            diamondAnimObj.SetActive(true);
            diamondAnimObj.transform.localScale = Vector3.one * 0.05f;
            // Each copy starts at a random offset within 100 units of the panel centre. It flies
            // for 1.2 to 1.6 seconds along a LeftUp path to diamondIcon and destroys itself when
            // done.
            diamondAnimObj.transform.localPosition = new Vector3(UnityEngine.Random.Range(100f, -100f), UnityEngine.Random.Range(100f, -100f));
            float time = UnityEngine.Random.Range(1.2f, 1.6f);
            Vector3[] pathOne = GetMovePath.GetDiamondMovePath(diamondAnimObj.transform.position, diamondIcon.position, ParticleMoveType.LeftUp).ToArray();
            Sequence seq = DG.Tweening.DOTween.Sequence();
            seq.Join(diamondAnimObj.transform.DOScale(Vector3.one * 0.25f, UnityEngine.Random.Range(0.2f, 0.8f)));
            seq.Join(diamondAnimObj.transform.DOPath(pathOne, time, PathType.Linear, PathMode.Full3D, 10));
            seq.OnComplete(() =>
            {
                UnityEngine.Object.Destroy(diamondAnimObj);
            });
            // Join places every flight at the start of the sequence, so all copies fly at once.
            tweener.Join(seq);

        }
        tweener.InsertCallback(0.3f, () =>
        {
            SoundHelper.PlaySound("DiamandCollect");
        });
        tweener.InsertCallback(1f, () =>
        {
            ChangeDiamondAnim();
        });
        // The sequence runs five times faster until its 0.8 mark. The 0.3 sound plays after about
        // 0.06 real seconds, normal speed resumes about 0.16 seconds in, and the counter update at
        // 1.0 comes 0.2 seconds after that.
        tweener.timeScale = 5;
        tweener.InsertCallback(0.8f, () =>
        {
            tweener.timeScale = 1f;
        });
        // The dialog closes one second after the longest flight ends.
        tweener.AppendInterval(1f);
        tweener.OnComplete(() =>
        {
            Close();
        });
        succeedImage.gameObject.SetActive(false);
    }

    private void ChangeDiamondAnim()
    {
        Reg.EventDispatcher.DispatchEventWith("animateCurrency", 0.5f);
    }

    protected override void DoClose()
    {
        Cleanup();
        base.DoClose();
    }

}

public class CollectDiamondsDialogParam : IDialogParam
{
    public CollectDiamondsDialogParam(int originalDiamond, int diamond, int animDiamondNum = 3)
    {
        this.OriginalDiamond = originalDiamond;
        this.Diamond = diamond;
        // A count of zero or less is raised to 1, so at least one diamond flies.
        this.AnimDiamondNum = animDiamondNum <= 0 ? 1 : animDiamondNum;
    }

    public int OriginalDiamond { get; private set; }
    public int Diamond { get; private set; }
    public int AnimDiamondNum { get; private set; }
}
