/*
 * Shows a purchase confirmation with the bought diamond count drawn from digit sprites, then flies
 * diamond copies toward the currency icon. OnShow fades the panel to half opacity, pops the
 * diamond image and then the number. One tap on the panel starts HideSuccessPanel with the clamped
 * animation count. The panel is hidden at once, and the dialog closes when the flight sequence
 * completes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static Reg;

/// <summary>
/// Holds the purchased amount and how many diamond copies to animate, clamped to 1–10. For example,
/// 15 becomes 10, 0 or -3 becomes 1, and 7 stays 7.
/// </summary>
public class PaymentSuccessDialogParam : IDialogParam
{
    public PaymentSuccessDialogParam(int diamond, int animDiamondNum)
    {
        Diamond = diamond;
        if (animDiamondNum > 10)
        {
            animDiamondNum = 10;
        } else if (animDiamondNum <= 0)
        {
            animDiamondNum = 1;
        }

        AnimDiamondNum = animDiamondNum;
    }

    public int Diamond { get; private set; }

    public int AnimDiamondNum { get; private set; }
}

public class PaymentSuccessDialog : Dialog
{
    public Image succeedImage;

    public Transform numPos;

    public List<Sprite> numSpriteList = new List<Sprite>();

    public GameObject emptyObj;

    public RectTransform diamondIcon;

    private GameObject newNumObj;
    private PaymentSuccessDialogParam currentParam;

    protected override void OnShow()
    {
        base.OnShow();
        currentParam = dialogParam as PaymentSuccessDialogParam;
        // Listeners are cleared before adding, and the click handler clears them again, so the
        // panel starts the hide animation at most once per show.
        succeedImage.GetComponent<Button>().onClick.RemoveAllListeners();
        succeedImage.GetComponent<Button>().onClick.AddListener(() =>
        {
            succeedImage.GetComponent<Button>().onClick.RemoveAllListeners();
            HideSuccessPanel(currentParam.AnimDiamondNum);
        });
        var diamond = succeedImage.transform.Find("Diamond");
        diamond.DOScale(Vector3.zero, 0);

        // The number from an earlier show is destroyed before a fresh copy of numPos is built, so
        // digits never pile up.
        if (newNumObj != null)
        {
            Destroy(newNumObj);
        }

        newNumObj = Instantiate(numPos, numPos.parent).gameObject;
        CreateNumImage(currentParam.Diamond, newNumObj.transform);
        newNumObj.transform.DOScale(Vector3.zero, 0);

        succeedImage.DOFade(0, 0);
        succeedImage.gameObject.SetActive(true);
        succeedImage.DOFade(0.5f, duration);

        // The number only starts growing once the diamond image has reached full scale.
        diamond.DOScale(Vector3.one, duration).OnComplete(() =>
        {
            newNumObj.transform.DOScale(Vector3.one, duration);
        });
    }

    #region 得钻石动画

    private void HideSuccessPanel(int num)
    {
        var tweener = DOTween.Sequence();
        // num copies of the hidden "DimondAnimImage" template are spawned beside the panel. Each
        // grows to 0.25 scale and follows a curved world-space path to diamondIcon over 1.2–1.6
        // seconds, then is destroyed.
        for (int i = 0; i < num; i++)
        {
            GameObject diamondAnimObj = Object.Instantiate(succeedImage.transform.Find("DimondAnimImage").gameObject, succeedImage.transform.parent);
            diamondAnimObj.SetActive(true);
            diamondAnimObj.transform.localScale = Vector3.one * 0.05f;
            diamondAnimObj.transform.localPosition = new Vector3(Random.Range(100f, -100f), Random.Range(100f, -100f));

            float animTime = Random.Range(1.2f, 1.6f);
            var diamondMovePos = diamondIcon.position;
            var moveType = ParticleMoveType.LeftUp;
            Vector3[] path = GetMovePath.GetDiamondMovePath(diamondAnimObj.transform.position, diamondMovePos, moveType).ToArray();

            var tweenSequence = DOTween.Sequence();
            tweenSequence.Join(diamondAnimObj.transform.DOScale(Vector3.one * 0.25f, Random.Range(0.2f, 0.8f)));
            tweenSequence.Join(diamondAnimObj.transform.DOPath(path, animTime));
            tweenSequence.OnComplete(() =>
            {
                Destroy(diamondAnimObj);
            });
            tweener.Join(tweenSequence);
        }

        tweener.InsertCallback(0.3f, () =>
        {
            SoundHelper.PlaySound("DiamandCollect");
        });

        tweener.InsertCallback(1f, () =>
        {
            ChangeDiamondAnim();
        });
        // The sequence runs five times faster until sequence time 0.8, then at normal speed. The
        // sound at 0.3 and the currency update at 1 are placed in sequence time.
        tweener.timeScale = 5;
        tweener.InsertCallback(0.8f, () =>
        {
            tweener.timeScale = 1;
        });

        tweener.OnComplete(() =>
        {
            Close();
        });
        // The panel hides immediately while the copies fly; the dialog itself closes in the
        // OnComplete above.
        succeedImage.gameObject.SetActive(false);
    }

    //相当于切换预制体中的变量的值 修改钻石数量

    private void ChangeDiamondAnim()
    {
        // Sends "animateCurrency" with 0.5 as its data through the shared dispatcher.
        Reg.EventDispatcher.DispatchEventWith("animateCurrency", 0.5f);
    }


    #endregion
    //生成钻石数量图片
    private void CreateNumImage(int diamondNum, Transform newNumPos)
    {
        // The sprite at index 10 of numSpriteList is placed first at the default local position.
        // The digit images follow at multiples of 50.
        var comboObj = Instantiate(emptyObj, newNumPos);
        var comboImage = comboObj.AddComponent<Image>();
        comboImage.sprite = numSpriteList[10];
        comboImage.SetNativeSize();
        int digits = GetDigits(diamondNum);
        // Digits are peeled from the lowest, and the lowest gets the largest x. For 250: digit 0
        // goes at x 150, digit 5 at x 100 and digit 2 at x 50, which reads left to right.
        for (int i = digits; i > 0; i--)
        {
            int num = diamondNum % 10;
            diamondNum = diamondNum / 10;
            var numImageObj = Instantiate(emptyObj, newNumPos);
            numImageObj.transform.localPosition = new Vector3(i * 50, 0, 0);

            var numImage = numImageObj.AddComponent<Image>();
            numImage.sprite = numSpriteList[num];
            numImage.SetNativeSize();
        }
    }

    /// <summary>
    /// Counts decimal digits by dividing by 10 until one digit remains. For 250, the count goes 1,
    /// then 2 (num 25), then 3 (num 2), and 3 is returned. For 0 the loop never runs and 1 is
    /// returned.
    /// </summary>
    private int GetDigits(int num)
    {
        int digits = 1;
        while (num != 0)
        {
            if (num / 10 != 0)
            {
                num = num / 10;
                digits++;
            }
            else
            {
                return digits;
            }
        }

        return digits;
    }
}
