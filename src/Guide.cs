/*
 * Base for tutorial guides. Show activates the content, calls the subclass's OnShow and, when
 * autoHideInTime is positive, schedules AutoHide, which calls Done. Done calls OnHide, stores the
 * guide's type as finished in CPlayerPrefs and deactivates the content. IsDone reads that flag
 * back, defaulting to false.
 */
using DG.Tweening;
using UnityEngine;

public abstract class Guide : MonoBehaviour
{
    // 目前新手指引的类型
    public enum GuideType
    {
        SwipeToFormAWord,		// 滑动成词
        HintTip,				// 提示功能
		BottomButton,			// 底部按钮
        ToothLevelGuide,        // 牙关关新手指引
    }

    public GuideType type;
    // 新手指引的显示内容
    public GameObject content;
    // 自动隐藏的时间, 写成<=0表示不自动隐藏
    public float autoHideInTime;

    // 新手指引显示时的处理（实现子类render的具体逻辑）
    protected abstract void OnShow(GuideContext context);
    // 新手指引被关闭时的处理（实现子类render的具体逻辑）
    protected abstract void OnHide();

	// 界面初始化
	public virtual void Initialize()
	{
	}

    // 界面反初始化
	public virtual void Deinitialize()
	{
	}
	
    /** 外部调用显示指引（指引管理器）*/
    public void Show(GuideContext context)
    {
        content.SetActive(true);
        OnShow(context);
        // 自动隐藏
        if(autoHideInTime > 0)
        {
            // Invoke looks the method up by name, so renaming AutoHide breaks the timer.
            Invoke("AutoHide", autoHideInTime);
        }
    }

    protected virtual void AutoHide()
    {
        Done();
    }

    /** 外部调用关闭指引（指引管理器）*/
    public void Done()
    {
        CancelDone();
        OnHide();
        // Saving right after setting the flag keeps a finished guide marked done even if the app
        // exits before any later save.
        SetDone(type, true);
        content.SetActive(false);
    }

    protected void CancelDone()
    {
        CancelInvoke("Done");
    }

    public bool IsShowing() {
        return content.activeSelf;
    }

	public static void SetDone(GuideType type, bool isDone)
    {
        CPlayerPrefs.SetBool(PrefKeys.GetGuideKey(type), isDone);
        CPlayerPrefs.Save();
    }

    public static bool IsDone(GuideType type)
    {
        return CPlayerPrefs.GetBool(PrefKeys.GetGuideKey(type), false);
    }

    public enum BottomButtonGuideType
    {
        ShuffleButton,
        HintTipButton
    }
}
