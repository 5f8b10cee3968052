/*
 * Shows a scrollable list of chapters in which one chapter at a time can be unfurled to reveal its
 * level buttons, and starts a chosen level when it is unlocked. DidLoad builds one ChapterItemData
 * per chapter, creates just enough ChapterItem buttons to cover the viewport, then expands the
 * progress chapter and jumps to it. Every scroll, chapter click or jump ends in Layout, which
 * moves those few chapter buttons over the visible range of data and hangs the pooled level
 * buttons under the expanded chapter. levelButtonList must hold exactly the buttons of
 * currentUnfurledChapter, so they go back to levelPooler before another chapter is expanded.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelListController : BaseController
{
    /// <summary>
    /// Set in Initialize and cleared in Deinitialize.
    /// </summary>
    public static LevelListController Instance;

    /// <summary>
    /// 每章关卡预置体
    /// </summary>
    public ChapterItem chaptersPrefab;
    /// <summary>
    /// 每关预置体
    /// </summary>
    public GameObject levelPrefab;
    /// <summary>
    /// 敬请期待
    /// </summary>
    public GameObject titlePrefab;

    public Sprite chaptersOpenSprite;
    public Sprite chaptersCloseSprite;
    /// <summary>
    /// The start sprite marks the level at the progress point; the restart sprite marks levels
    /// before it.
    /// </summary>
    public Sprite levelStartSprite;
    public Sprite levelRestartSprite;

    /// <summary>
    /// The viewport; its height sets how many chapter buttons are created and where
    /// CenterToSelected centres a target.
    /// </summary>
    public RectTransform scrollRectTransform;
    public Transform contentTransform;
    public Transform tipPanelTransform;
    public ScrollRect scrollRect;

    /// <summary>
    /// An arrow shown whenever the expanded chapter's button is out of view; Layout flips it to
    /// point towards the progress chapter.
    /// </summary>
    public RectTransform goToCurrentChapterButton;

    /// <summary>
    /// 实际的章节索引，方便之后更改后调整数据
    /// </summary>
    int currentChapter;
    /// <summary>
    /// 实际的关卡索引，方便之后更改后调整数据
    /// </summary>
    int currentLevel;
    /// <summary>
    /// ui章节按钮数量
    /// </summary>
    int chapterButtonNum;
    /// <summary>
    /// 当前展开的章节，非必须是已解锁的章节
    /// </summary>
    int currentUnfurledChapter;

    // 各个节点间的间距
    const float CHAPTER_START_POS = -20;
    /// <summary>
    /// Layout units: a collapsed chapter row takes 256, an expanded chapter adds 185 per level plus
    /// 30.5, and level buttons start 225.5 below their chapter's origin.
    /// </summary>
    const float CHAPTER_SPACE = 256;
    const float LEVEL_START_SPACE = 30.5f;
    const float LEVEL_SPACE = 185;
    const float levelStartPos = -225.5f;

    // 章节标题和关卡标题的字体
    const string CHAPTER = "Chapter";
    const string LEVEL = "Level";
    /// <summary>
    /// 关卡按钮对象池
    /// </summary>
    public ObjectPooler<GameObject> levelPooler;
    /// <summary>
    /// 当前章节是否已经展开
    /// </summary>
    bool isExpanding = false;
    /// <summary>
    /// 滚动列表使用的tweener
    /// </summary>
    Tweener tweener = null;

    /// <summary>
    /// 关卡按钮列表
    /// </summary>
    List<GameObject> levelButtonList = new List<GameObject>();
    /// <summary>
    /// 章节按钮的数据资源池，将常驻于内存，不销毁
    /// </summary>
    List<ChapterItemData> chapterItemDataSource = new List<ChapterItemData>();
    /// <summary>
    /// 已生成的章节按钮列表，一般比按钮数据资源池里的少5个
    /// </summary>
    List<ChapterItem> chapterItems = new List<ChapterItem>();

    protected override void Initialize()
    {
        Instance = this;
        base.Initialize();
        // The unlocked progress is copied here, so in this class currentChapter and currentLevel
        // mean the furthest unlocked chapter and level; GameState.currentChapter only reaches the
        // item data.
        currentChapter = GameState.unlockedChapter;
        currentLevel = GameState.unlockedLevel;
        // This is the number of chapters of data, not the number of button instances.
        chapterButtonNum = LevelController.Instance.GetTotalChapters();
        currentUnfurledChapter = currentChapter;
        levelPooler = new ObjectPooler<GameObject>(new MonoGameObjectBuilder(levelPrefab));
    }

    protected override void Deinitialize()
    {
        tweener.Kill();
        tweener = null;
        // Each level button's listener captures the chapter and level it was built for, so
        // listeners are removed before the button goes back to the pool.
        levelButtonList.ForEach(x =>
        {
            Button button = x.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            levelPooler.Put(x);
        });
        levelButtonList.Clear();
        levelButtonList = null;
        chapterItems.ForEach(x =>
        {
            x.toggleButton.onClick.RemoveAllListeners();
        });
        chapterItems.Clear();
        chapterItems = null;
        if (levelPooler != null)
        {
            levelPooler.Clear();
            levelPooler = null;
        }
        scrollRect.onValueChanged.RemoveAllListeners();
        base.Deinitialize();
        Instance = null;
    }

    protected override void WillLoad()
    {
    }

    protected override void DidLoad()
    {
        // 初始化数据
        chapterItemDataSource.Clear();
        // chapterItemDataSource is indexed by chapter - 1, a rule that ExpandChapterAt, Layout and
        // GotoCurrentChapter all rely on.
        for (int chapter = 1; chapter <= chapterButtonNum; chapter++)
        {
            ChapterItemData itemData = new ChapterItemData
            {
                currentChapter = GameState.currentChapter,
                currentLevel = GameState.currentLevel,
                currentUnlockedChapter = currentChapter,
                currentUnlockedLevel = currentLevel,
                chapter = chapter,
                levelCount = LevelController.Instance.GetLevelNumInChapters(chapter),
                startLevelOrdinal = LevelController.Instance.GetThisChaptersFirstLevelIndex(chapter)
            };
            chapterItemDataSource.Add(itemData);
        }

        // 生成指定数量的章节按钮
        chapterItems.Clear();
        // Only one viewport's worth of chapter buttons plus two spares is created and recycled by
        // Layout; a 1000-unit-high viewport gives ceil(1000 / 256) + 2 = 6 buttons, however many
        // chapters there are.
        int num = Mathf.CeilToInt(scrollRectTransform.rect.size.y / CHAPTER_SPACE) + 2;
        for (int i = 0; i < num; i++)
        {
            ChapterItem chapter = Instantiate(chaptersPrefab, contentTransform);
            chapter.Initialize();
            // The lambda captures the button, not its data, so a click reads whichever chapter
            // Layout last assigned to it.
            chapter.toggleButton.onClick.AddListener(() => OnChaptersButtonClick(chapter));
            chapterItems.Add(chapter);
        }

        // 滚动对象绑定事件
        scrollRect.onValueChanged.AddListener(OnScroll);

        // Expansion must come first, because GotoCurrentChapter adds the expanded height to its
        // target when isExpanding is set.
        ExpandChapterAt(currentUnfurledChapter);

        // Without animation, CenterToSelected calls Layout directly, which gives the list its
        // first arrangement.
        GotoCurrentChapter(false);

        PlatformUtils.ReportEvent("level_list", "open", string.Empty);
    }

    /// <summary>
    /// 滑动目标，暴露给滚动对象可以滚动时的脚本事件
    /// </summary>
    /// <param name="value"></param>
    void OnScroll(Vector2 value)
    {
        tweener.Kill();
        tweener = null;
        Layout();
    }

    /// <summary>
    /// 生成指定章节下的关卡按钮
    /// </summary>
    /// <param name="expandChapter">需展开的章节</param>
    void ExpandChapterAt(int expandChapter)
    {
        // The state is set before the buttons are built so the next Layout sees the new chapter;
        // buttons are appended to levelButtonList, so callers must empty it first.
        isExpanding = true;
        currentUnfurledChapter = expandChapter;
        ChapterItemData itemData = chapterItemDataSource[currentUnfurledChapter - 1];
        for (int index = 0; index < itemData.levelCount; index++)
        {
            // newIndex is the 1-based level within the chapter and is declared per iteration, so
            // each click lambda keeps its own value.
            int newIndex = index + 1;
            GameObject go = levelPooler.Get();
            levelButtonList.Add(go);
            // 关卡文字
            go.transform.Find("LevelText").GetComponent<Text>().text = string.Format("{0} {1}", LEVEL, (index + itemData.startLevelOrdinal));
            Button button = go.GetComponent<Button>();
            button.onClick.AddListener(() => OnLevelButtonClick(expandChapter, newIndex));
            // Only chapters up to currentChapter get expanded, so an earlier chapter shows every
            // level as replayable, while the progress chapter splits at currentLevel; with
            // currentLevel 4, levels 1 to 3 replay, level 4 starts and levels 5 and up are locked.
            if (expandChapter < currentChapter || newIndex < currentLevel)
            {
                // 当关卡为已解锁
                button.transform.Find("MaskImage").gameObject.SetActive(false);
                // The finished mark looks up the global ordinal; Exists also counts levels up to
                // the ordinal that was unlocked when records began.
                if (LevelRecordController.Instance.Exists(LevelController.Instance.GetLevelOrdinal(expandChapter, newIndex)))
                {
                    //达到了过关条件
                    button.transform.Find("FinishedImage").gameObject.SetActive(true);
                }
                else
                {
                    button.transform.Find("FinishedImage").gameObject.SetActive(false);
                }
                Image icon = button.transform.Find("ClickButtonImage").GetComponent<Image>();
                icon.gameObject.SetActive(true);
                icon.sprite = levelRestartSprite;
            }
            else if (newIndex == currentLevel)
            {
                // 当前关卡
                button.transform.Find("MaskImage").gameObject.SetActive(false);
                button.transform.Find("FinishedImage").gameObject.SetActive(false);
                Image icon = button.transform.Find("ClickButtonImage").GetComponent<Image>();
                icon.gameObject.SetActive(true);
                icon.sprite = levelStartSprite;
            }
            else
            {
                //当关卡为未解锁
                button.transform.Find("MaskImage").gameObject.SetActive(true);
                button.transform.Find("FinishedImage").gameObject.SetActive(false);
                Image icon = button.transform.Find("ClickButtonImage").GetComponent<Image>();
                icon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 指针滑动章节列表时，文本及子物体的布局
    /// </summary>
    void Layout()
    {
        // 虽然已定义拖拽指标，但是拖动距离很小时，该方法也会被调用于 OnScroll 里
        Vector3 contentPosition = scrollRect.content.localPosition;

        // y is the scroll offset, which grows as the list is scrolled down.
        float y = contentPosition.y;
        float expectTotalLevelSpace = 0;
        // 当章节展开时，章节的高度变换行为
        if (isExpanding)
        {
            ChapterItemData itemData = chapterItemDataSource[currentUnfurledChapter - 1];
            // With 10 levels this is 185 * 10 + 30.5 = 1880.5.
            expectTotalLevelSpace = LEVEL_SPACE * itemData.levelCount + LEVEL_START_SPACE;
            // 计算当前章节的预期y坐标
            float tmpcy = (currentUnfurledChapter - 1) * CHAPTER_SPACE;
            // 当预期章节的y坐标比实际的还要小时，则以实际值偏移
            if (tmpcy < contentPosition.y)
            {
                y = y - expectTotalLevelSpace;
            }
        }

        // 重新排版章节按钮，要点先弄明白坐标系，y 为负数则往下
        int startChapterindex = 0;
        // Near the bottom, the button window is pinned to the last chapterItems.Count chapters so
        // it cannot run past the end of the data; with fewer chapters than buttons it starts at 0.
        if (y + scrollRectTransform.rect.size.y >= chapterButtonNum * CHAPTER_SPACE)
        {
            startChapterindex = Mathf.Max(0, chapterButtonNum - chapterItems.Count);
        }
        else if (y <= CHAPTER_SPACE)
        {
            startChapterindex = 0;
        }
        else
        {
            // Otherwise the first data index is the number of whole rows scrolled past; y = 1300
            // gives floor(1300 / 256) = 5, so chapter 6 is at the top.
            startChapterindex = Mathf.Max(0, Mathf.FloorToInt(y / CHAPTER_SPACE));
        }
        float contentScrollHeight = startChapterindex * CHAPTER_SPACE;

        // 重设已实例的章节按钮的位置信息
        for (int i = 0; i < chapterItems.Count; i++)
        {
            // Button i always shows data index startChapterindex + i, so the buttons stay in
            // chapter order.
            int chapterIndex = startChapterindex + i;
            // When startChapterindex + i passes the last chapter, the indexer throws before
            // SetData, and the catch leaves that button with its previous data and position.
            try
            {
                ChapterItem chapter = chapterItems[i];
                ChapterItemData itemData = chapterItemDataSource[chapterIndex];
                chapter.SetData(itemData, (itemData.chapter == currentUnfurledChapter && isExpanding));
                // 对于当前展开的关卡，则以展开状态排版位置
                if (itemData.chapter <= currentUnfurledChapter)
                {
                    // A chapter at 0-based index k sits at -20 - 256k; chapters after the expanded
                    // one move down by its level rows as well, so index 3 after a 10-level
                    // expansion sits at -20 - 768 - 1880.5 = -2668.5.
                    chapter.transform.localPosition = new Vector3(chapter.transform.localPosition.x, CHAPTER_START_POS - chapterIndex * CHAPTER_SPACE);
                }
                else
                {
                    chapter.transform.localPosition = new Vector3(chapter.transform.localPosition.x, CHAPTER_START_POS - chapterIndex * CHAPTER_SPACE - expectTotalLevelSpace);
                }
            }
            catch (Exception)
            {
                Debug.Log("log");
            }
        }
        // The expanded chapter is found only if its button is inside the recycled window right
        // now.
        ChapterItem expandingChapterItem = chapterItems.Find(x => x.itemData.chapter == currentUnfurledChapter);
        // 需要重设子关卡按钮的位置
        if (null != expandingChapterItem && isExpanding)
        {
            for (int j = 0; j < expandingChapterItem.itemData.levelCount; j++)
            {
                // levelButtonList[j] must be the j-th level of this chapter, which ExpandChapterAt
                // guarantees by adding buttons in level order.
                GameObject go = levelButtonList[j];
                go.SetActive(true);
                // Level buttons are reparented with local coordinates, so they move with their
                // chapter button; the third one (j = 2) sits at -225.5 - 370 = -595.5.
                go.transform.SetParent(expandingChapterItem.transform, false);
                go.transform.SetAsLastSibling();
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, levelStartPos - LEVEL_SPACE * j);
            }
        }
        else
        {
            // 当章节处于非展开状态，将子级关卡按钮隐藏
            levelButtonList.ForEach(x => x.SetActive(false));
        }
        //当目前显示的章节并非当前进度章节，则显示为箭头此进度章节方便快速回到章节
        if (null != expandingChapterItem)
        {
            goToCurrentChapterButton.gameObject.SetActive(false);
        }
        else
        {
            // startChapterindex is 0-based and currentChapter 1-based, so the flipped rotation is
            // used when the top visible chapter is at or before the progress chapter, and the
            // default rotation when the window starts past it.
            if (startChapterindex < currentChapter)
            {
                goToCurrentChapterButton.transform.localRotation = new Quaternion(0, 0, 180, 0);
            }
            else
            {
                goToCurrentChapterButton.transform.localRotation = new Quaternion(0, 0, 0, 0);
            }
            goToCurrentChapterButton.gameObject.SetActive(true);
        }

        // 重设Content的总体宽高，确保滚动滑动轨迹
        contentScrollHeight = chapterButtonNum * CHAPTER_SPACE + expectTotalLevelSpace;
        // With 20 chapters and a 10-level expansion the content is 5120 + 1880.5 = 7000.5 high.
        scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, contentScrollHeight);

        // 恢复content的坐标
        scrollRect.content.localPosition = contentPosition;
    }

    /// <summary>
    /// 目标章节按钮的点击事件
    /// </summary>
    /// <param name="item"></param>
    void OnChaptersButtonClick(ChapterItem item)
    {
        SoundHelper.Button();
        tweener.Kill();
        tweener = null;

        ChapterItemData itemData = item.itemData;
        // 当关卡已解锁
        if (itemData.chapter <= currentChapter)
        {
            // 点击的是当前章节
            if (itemData.chapter == currentUnfurledChapter)
            {
                // Toggling keeps the built level buttons; Layout only shows or hides them.
                isExpanding = !isExpanding;
                FirebaseAnalyticsUtil.recordUserBehavior("List_collaps");
            }
            else
            {
                // 改变为展开指定章节
                levelButtonList.ForEach(x =>
                {
                    Button button = x.GetComponent<Button>();
                    button.onClick.RemoveAllListeners();
                    levelPooler.Put(x);
                });
                levelButtonList.Clear();
                ExpandChapterAt(itemData.chapter);

                FirebaseAnalyticsUtil.recordUserBehavior("List_expand");
            }
            Layout();
        }
        else
        {
            ShowTip("Chapter locked.");
        }
    }

    /// <summary>
    /// 关卡按钮的点击事件
    /// </summary>
    /// <param name="chaptersIndex"></param>
    /// <param name="levelIndex"></param>
    void OnLevelButtonClick(int chaptersIndex, int levelIndex)
    {
        SoundHelper.Button();

        // 已解锁的关卡
        if (chaptersIndex < currentChapter || (chaptersIndex == currentChapter && levelIndex <= currentLevel))
        {
            //朝进入游戏界面，将选中关卡设置为目标关卡
            LevelController.Instance.SetCurrentChaptersAndLevel(chaptersIndex, levelIndex);
            string chapterText = LevelController.Instance.GetChapterText(-1);
            string levelOrdinal = LevelController.Instance.GetCurrentLevelOrdinal().ToString();
            PlatformUtils.ReportEvent("level_sel", chapterText, levelOrdinal);
            //显示到此关卡
            LevelController.Instance.GotoCurrentLevel();

            FirebaseAnalyticsUtil.recordUserBehavior("List_item_play");
        }
        else
        {
            ShowTip("Level locked.");
        }
    }

    /// <summary>
    /// 显示小提示
    /// </summary>
    /// <param name="text"></param>
    void ShowTip(string text)
    {
        GameObject tip = Instantiate(titlePrefab, tipPanelTransform);
        // 提示文字
        tip.transform.Find("Text").GetComponent<Text>().text = text;
        // Each call creates a new tip that stays fully visible for 1 second, fades over 1 second,
        // then destroys itself, so rapid taps stack several tips.
        tip.GetComponent<CanvasGroup>().DOFade(0, 1).SetDelay(1).OnComplete(() =>
        {
            Destroy(tip);
        });
    }


    public void OnBackButtonClick()
    {
        SoundHelper.Button();
        PlatformUtils.ReportEvent("level_list", "back", string.Empty);
        AndroidAdBridge.Instance.logMsg("OnBackButtonClick" + GameState.currentChapter + "," + GameState.currentLevel + "," + LevelController.Instance.GetCurrentLevel());
        SceneHelper.GotoMainScene(true);

        UserBehaviorUtil.TrackUserBehavior("level_list", "back", true);
        FirebaseAnalyticsUtil.recordUserBehavior("List_back");
    }

    public void OnHomeButtonClick()
    {
        SoundHelper.Button();
        PlatformUtils.ReportEvent("level_list", "home", string.Empty);
        SceneHelper.GotoHomeScene(true);

        UserBehaviorUtil.TrackUserBehavior("level_list", "back_home", true);
        FirebaseAnalyticsUtil.recordUserBehavior("List_home");
    }

    /// <summary>
    /// 回到当前进度的关卡章节的按钮
    /// </summary>
    public void OnGoToCurrentChapterButtonClick()
    {
        SoundHelper.Button();
        GotoCurrentChapter();

        FirebaseAnalyticsUtil.recordUserBehavior("List_navigate_top");
    }

    /// <summary>
    /// 回到当前进度的关卡所属的章节
    /// </summary>
    /// <param name="animated"></param>
    void GotoCurrentChapter(bool animated = true)
    {
        tweener.Kill();
        tweener = null;

        // 因为当前进度为未解锁的，则需要将章节往回退
        float targetY = (currentChapter - 1) * CHAPTER_SPACE;
        if (currentUnfurledChapter < currentChapter)
        {
            // An expanded chapter above the progress chapter pushes it down by that chapter's
            // level rows.
            ChapterItemData itemData = chapterItemDataSource[currentUnfurledChapter - 1];
            if (isExpanding)
            {
                targetY += LEVEL_SPACE * itemData.levelCount + LEVEL_START_SPACE;
            }
        }
        else if (currentUnfurledChapter == currentChapter && isExpanding)
        {
            // When the progress chapter is itself expanded, the target is its current level row:
            // chapter 3, level 4 gives 512 + 185 * 3 + 30.5 = 1097.5.
            targetY += LEVEL_SPACE * (currentLevel - 1) + LEVEL_START_SPACE;
        }
        CenterToSelected(targetY, animated);
    }

    /// <summary>
    /// 让指定的y坐标置顶，方便看到当前进度
    /// </summary>
    /// <param name="targetY">目标值</param>
    /// <param name="animated">是否使用动画</param>
    void CenterToSelected(float targetY, bool animated)
    {
        // centerY is half the viewport height, used to put the target in the middle of the view.
        float centerY = scrollRectTransform.rect.size.y * 0.5f;
        float contentHeight = chapterButtonNum * CHAPTER_SPACE;
        if (isExpanding)
        {
            contentHeight += LEVEL_SPACE * chapterItemDataSource[currentUnfurledChapter - 1].levelCount + LEVEL_START_SPACE;
        }
        // 当预想中的描点位置小于屏幕的一半，则置于顶部
        if (targetY <= centerY)
        {
            targetY = 0;
        }
        else if (targetY + centerY >= contentHeight)
        {
            targetY = contentHeight - centerY;
        }
        else
        {
            targetY -= centerY;
        }
        Vector3 pos = scrollRect.content.localPosition;
        // Movement runs at 5000 units per second, clamped to between 0.1 and 3 seconds when
        // animated; a distance of 597.5 takes 0.1195 seconds.
        float duration = Mathf.Abs(pos.y - targetY) / 5000f;
        pos.y = targetY;
        // A zero distance, or animated false, takes the direct branch.
        if (animated && duration > 0)
        {
            duration = Mathf.Max(0.1f, Mathf.Min(duration, 3f));
            DOTween.To(() =>
            {
                return contentTransform.localPosition;
            }, x =>
            {
                contentTransform.localPosition = x;
            }, pos, duration);
        }
        else
        {
            contentTransform.localPosition = pos;
            // Layout is called directly so the recycled buttons match the new position at once.
            Layout();
        }
    }

    /// <summary>
    /// 覆盖返回键的事件
    /// </summary>
    public override void OnEscape()
    {
        // The back key goes to the main scene like OnBackButtonClick, but without its sound or
        // event reports.
        SceneHelper.GotoMainScene(true);
    }
}

/// <summary>
/// 章节按钮的数据
/// </summary>
public class ChapterItemData
{
    //当前进度章节
    public int currentChapter;
    //当前进度关卡
    public int currentLevel;
    //当前进度的已解锁章节
    public int currentUnlockedChapter;
    //当前进度的已解锁关卡
    public int currentUnlockedLevel;
    //章节数
    public int chapter;
    //章节内的关卡数量
    public int levelCount;
    /// <summary>
    /// The global ordinal of the chapter's first level, added to the level index to label each
    /// level button.
    /// </summary>
    public int startLevelOrdinal;
    public Vector3 position;
}
