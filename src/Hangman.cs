/*
 * Keeps a try counter clamped between 0 and maxTryCount and shows it as a rope whose height scales
 * with the counter, along with kid animator flags and a fail-kid image. OnRestore seeds the
 * counter and the per-try height without animation. The success and failure calls act only after
 * SetActive(true). Every change goes through UpdateRopeState, which picks Failure at 0, Success at
 * the maximum and Hanging in between, then sizes the rope.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class Hangman : MonoBehaviour
{
    public const int maxTryCount = 5; // 最大尝试次数

    public RectTransform myRectTransform; //stat bar
    public AddDiamonds addDiamonds;
    public Animator kidAnimator;
    public Rope rope;
    public Image failKid;

    private float moveUnitAmount;   // 向上偏移单位高度

    public int RemaingTryCount { get; private set; }
    public HangmanStatus Status { get; private set; }

    private bool isEnabled = false;

    public void SetActive(bool isActive)
    {
        isEnabled = isActive;
        gameObject.SetActive(isActive);
    }

    public void OnRestore(float totalHeight, int remainingTryCount)
    {
        RemaingTryCount = remainingTryCount;
        // This is the height per try, and it stays 0 until this runs. For example, a totalHeight
        // of 500 gives 100 per try, so 3 tries left draws a rope 300 high.
        moveUnitAmount = totalHeight / maxTryCount;
        UpdateRopeState(false);
    }

    public void OnAllSuccess()
    {
        if (isEnabled)
        {
            int oldTryCount = RemaingTryCount;
            RemaingTryCount = maxTryCount;
            if (oldTryCount != RemaingTryCount)
            {
                UpdateRopeState(true);
            }
        }
    }

    public void OnSuccess(int count)
    {
        if (isEnabled)
        {
            // At 0, OnSuccess does nothing, so only OnAllSuccess or OnRestore can leave the
            // Failure state.
            if (RemaingTryCount > 0)
            {
                int oldTryCount = RemaingTryCount;
                RemaingTryCount = Mathf.Min(RemaingTryCount + count, maxTryCount);
                if (oldTryCount != RemaingTryCount)
                {
                    UpdateRopeState(true);
                }
            }
        }
    }

    public void OnAllFailure()
    {
        if (isEnabled)
        {
            int oldTryCount = RemaingTryCount;
            RemaingTryCount = 0;
            if (oldTryCount != RemaingTryCount)
            {
                UpdateRopeState(true);
            }
        }
    }

    public void OnFailure(int count)
    {
        if (isEnabled)
        {
            // At the maximum, OnFailure does nothing, so only OnAllFailure or OnRestore can leave
            // the Success state.
            if (RemaingTryCount < maxTryCount)
            {
                int oldTryCount = RemaingTryCount;
                // For example, 3 remaining with 2 failures gives 1, which is still Hanging; 3 or
                // more failures clamp to 0 and switch to Failure.
                RemaingTryCount = Mathf.Max(RemaingTryCount - count, 0);
                if (oldTryCount != RemaingTryCount)
                {
                    UpdateRopeState(true);
                }
            }
        }
    }

    private void UpdateRopeSize(bool animate = true, float delta = 0.0f)
    {
        float height = RemaingTryCount * moveUnitAmount + delta;
        if (animate == true)
        {
            rope.SetHeight(height);
        }
        else
        {
            // The same height is passed as both the start and the end, so the rope takes its
            // target size with no distance to travel.
            rope.SetHeightFromTo(height, height);
        }
    }

    private void UpdateRopeState(bool animate = true)
    {
        if (RemaingTryCount <= 0)
        {
            Status = HangmanStatus.Failure;
            rope.image.enabled = false;
            if (animate == true)
            {
                failKid.gameObject.SetActive(true);
                failKid.SetAlpha(0.0f);
                failKid.transform.transform.localScale = new Vector3(0, 0, failKid.transform.localScale.z);
                // The timeline is a 0.2 s wait, then a 0.1 s fade-in run alongside a 0.5 s
                // scale-up, a 2 s hold and a 0.5 s fade-out, about 3.2 s in all. Afterwards the
                // image stays active at zero alpha.
                Sequence sequence = DOTween.Sequence();
                sequence.AppendInterval(0.2f);
                sequence.Append(failKid.DOFade(1, 0.1f));
                sequence.Join(failKid.transform.DOScale(1, 0.5f));
                sequence.AppendInterval(2.0f);
                sequence.Append(failKid.DOFade(0, 0.5f));
            }
            else
            {
                failKid.gameObject.SetActive(false);
            }
            // In the failure case the rope is drawn 500 below its count-based height, so with 0
            // tries left the height is -500.
            UpdateRopeSize(animate, -500.0f);
            kidAnimator.SetBool("IsSuccess", false);
            kidAnimator.SetBool("IsCrying", false);
        }
        else if (RemaingTryCount >= maxTryCount)
        {
            Status = HangmanStatus.Success;
            rope.image.enabled = false;
            failKid.gameObject.SetActive(false);
            UpdateRopeSize(animate, 0.0f);
            kidAnimator.SetBool("IsSuccess", true);
            kidAnimator.SetBool("IsCrying", false);
        }
        else
        {
            Status = HangmanStatus.Hanging;
            failKid.gameObject.SetActive(false);
            rope.image.enabled = true;
            UpdateRopeSize(animate, 0.0f);
            kidAnimator.SetBool("IsCrying", true);
        }
    }

    public void ShowSuccessAnimation()
    {
        int count = 1;
        // The bonus defaults to 1 and is replaced by the server trigger's success_bonus only when
        // both the node and that field exist.
        SimpleJSON.JSONNode node = MonoSingleton<ConfigController>.Instance.GetServerTrigger("hangman");
        if (node != null)
        {
            if (node["success_bonus"] != null)
            {
                count = node["success_bonus"].AsInt;
            }
        }
        // The balance change and the reports run on every call, before the add-diamond animation
        // starts, and nothing here guards against repeat calls.
        CurrencyController.ChangeBalanceBy(count, false);
        ReportHelper.BalanceChange("save_hangman", count);
        PlatformUtils.ReportDebugEvent("hangman", "success_bonus", string.Format("{0}", count));

        addDiamonds.DoAddDiamondsAction(count, null);

        ReportHelper.Hangman("save", count);
    }
}
