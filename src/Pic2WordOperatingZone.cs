/*
 * Runs one picture-to-word matching round: SetData lays out up to three pictures in column order
 * and their words in shuffled columns, sliding any previous set out to the left while the new set
 * slides in. A pointer-down on a picture (tag "Block") or a word (tag "LetterBox") starts an
 * orange line, and Update stretches it to the mouse. A pointer-up on the opposite kind checks the
 * pair and pins the line between the two dots. A wrong pair, or a match for every shown word, ends
 * the round through "roundWillFinish", and "roundFinished" follows once the mark fades. Round
 * state is reset only by SetData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Pic2WordOperatingZone : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField]
    private PicFrame picFramePrefab;
    [SerializeField]
    private WordFrame wordFramePrefab;
    [SerializeField]
    private Image correctMark;
    [SerializeField]
    private Image errorMark;
    [SerializeField]
    private Image guideHand = null;
    [SerializeField]
    private Sprite[] imageSprites = null;
    /// <summary>
    /// Line being dragged right now; set by StartConnectLine and released by EndConnecting or
    /// CancelConnecting.
    /// </summary>
    LineRenderer lineRenderer;
    /// <summary>
    /// World position of the dot where the drag began, with z forced to 0.
    /// </summary>
    Vector3 startPos;
    bool isConnecting;
    /// <summary>
    /// OnPointerDown sets one of these two and nulls the other, so OnPointerUp knows which kind the
    /// drag began from.
    /// </summary>
    PicFrame startPicFrame;
    WordFrame startWordFrame;
    /// <summary>
    /// First item's picture and word from the last SetData, used by ShowGuide.
    /// </summary>
    PicFrame guidePicFrame;
    WordFrame guideWordFrame;

    /// <summary>
    /// Cells of the current round, kept so the next SetData can slide them out.
    /// </summary>
    List<GameObject> frameCellObjects;
    /// <summary>
    /// Every line object created by StartConnectLine, destroyed on the next SetData.
    /// </summary>
    List<GameObject> lines;
    PicLevelDataLoader.PicLevelConfig levelConfig;

    int matchedCount = 0;
    /// <summary>
    /// Ensures that connecting the same correct pair twice counts only once toward matchedCount.
    /// </summary>
    HashSet<string> matchedWords = new HashSet<string>();

    /// <summary>
    /// Once set, StartConnectLine refuses new drags until SetData resets it.
    /// </summary>
    bool roundOver;

    void Update()
    {
        if (isConnecting)
        {
            Draw();
        }

    }

    void Draw()
    {
        Vector3 endPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // z is flattened so the line stays in the same plane as startPos.
        endPoint.z = 0.0f;
        if (isConnecting)
        {
            lineRenderer.SetPositions(new Vector3[] { startPos, endPoint });
        }
    }

    // 从外部传入JSON中的数据
    public void SetData(PicLevelDataLoader.PicLevelConfig levelConfig)
    {
        this.levelConfig = levelConfig;
        matchedCount = 0;
        matchedWords.Clear();
        roundOver = false;
        startPicFrame = null;
        startWordFrame = null;
        isConnecting = false;
        if(lines == null)
        {
            lines = new List<GameObject>();
        }
        else
        {
            // Lines drawn in the previous round are removed before the new layout.
            lines.ForEach(x => Destroy(x));
            lines.Clear();
        }
        int count = levelConfig.items.Length;
        // Items past the third are ignored; CheckAnswer uses the same cap of three when deciding
        // that the round is won.
        if (count > 3)
        {
            // 目前最多只能显示3个表格
            count = 3;
        }

        float startPosX = 0.0f;
        float dx = 0;
        float scale = 1;
        // With 2 items the columns are -240 and -240+480=240 at full size. Any other count uses
        // -340, 0 and 340 at 0.8 scale, so a single item lands at -340.
        if (count == 2)
        {
            // 2 个时的X轴坐标数据
            startPosX = -240.0f;
            dx = startPosX * -2;
            scale = 1;
        }
        else
        {
            // 3 个时的X轴坐标数据
            startPosX = -340.0f;
            dx = 340;
            scale = 0.8f;
        }
        // The old cells are kept so they can be animated away only after the new ones exist.
        var oldObjects = frameCellObjects;
        frameCellObjects = new List<GameObject>();

        // The word for item i goes to column shuffleIndex[i] while its picture stays in column i.
        var shuffleIndex = Enumerable.Range(0, count).ToArray();
        shuffleIndex.Shuffle();
        for (int i = 0; i < count; ++i)
        {
            var item = levelConfig.items[i];
            var picFrame = Instantiate(picFramePrefab, transform);
            picFrame.spriteProvider = GetImageSprite;
            picFrame.SetConfig(item);
            RectTransform picFrameTransfrom = picFrame.GetComponent<RectTransform>();
            var x = startPosX + i * dx;
            picFrameTransfrom.anchoredPosition = new Vector2(x, picFrameTransfrom.anchoredPosition.y);
            picFrameTransfrom.localScale = scale * picFrameTransfrom.localScale;
            // Undoes the frame's scale on its dot, so the dot keeps its size: at scale 0.8 it
            // grows by 1.25, giving 1.0 overall.
            picFrame.dotTransorm.localScale = 1 / scale * picFrame.dotTransorm.localScale;

            frameCellObjects.Add(
                picFrame.gameObject);

            var wordFrame = Instantiate(wordFramePrefab, transform);
            wordFrame.SetWord(item.word);
            RectTransform wordFrameTransfrom = wordFrame.GetComponent<RectTransform>();
            wordFrameTransfrom.anchoredPosition = new Vector2(startPosX + shuffleIndex[i] * dx, wordFrameTransfrom.anchoredPosition.y);
            wordFrameTransfrom.localScale = scale * wordFrameTransfrom.localScale;
            wordFrame.dotTransorm.localScale = 1 / scale * wordFrame.dotTransorm.localScale;

            frameCellObjects.Add(
                wordFrame.gameObject);

            if(i == 0)
            {
                // 新手指引 记录第一组
                guidePicFrame = picFrame;
                guideWordFrame = wordFrame;
            }
        }

        // 新数据创建以后再移走旧的
        if(oldObjects != null)
        {
            foreach(var oldCell in oldObjects)
            {
                // Old cells slide 10.8 world units left over 0.25 s and are destroyed when the
                // tween ends.
                oldCell.transform.DOMoveX(oldCell.transform.position.x - 10.8f, 0.25f).OnComplete(() =>
                {
                    Destroy(oldCell);
                }
                );
            }

            foreach(var go in frameCellObjects)
            {
                // New cells start 10.8 units to the right of their laid-out spot and slide back
                // into it; on the first SetData they appear in place.
                var x = go.transform.position.x;
                go.transform.position = go.transform.position + new Vector3(10.8f, 0);
                go.transform.DOMoveX(x, 0.25f);
            }
        }
    }

    private Sprite GetImageSprite(string name)
    {
        return imageSprites.Find(x => x.name == name);
    }

    /// <summary>
    /// Moves the hand from the first picture's dot to its word's dot over 1.5 s, three times. Only
    /// after the last loop is the hand hidden and the guide marked done.
    /// </summary>
    public void ShowGuide()
    {
        // 引导手指教学
        if(guidePicFrame != null && guideWordFrame != null)
        {
            guideHand.gameObject.SetActive(true);
            guideHand.transform.position = guidePicFrame.dotTransorm.position;
            Sequence seq = DOTween.Sequence();
            seq.Append(guideHand.transform.DOMove(guideWordFrame.dotTransorm.position, 1.5f));
            seq.OnComplete(()=>
            {
                guideHand.gameObject.SetActive(false);
                CPlayerPrefs.SetBool("done_pic2word_guide", true);
                return;
            });
            seq.SetLoops(3);
        }
    }

    /// <summary>
    /// Ends the round as a failure at once; both events are sent back to back because no mark
    /// animation is waiting to send "roundFinished".
    /// </summary>
    public void SetTimeOut()
    {
        Reg.EventDispatcher.DispatchEventWith("roundWillFinish", false);
        roundOver = true;
        Reg.EventDispatcher.DispatchEventWith("roundFinished", false);
    }

    bool StartConnectLine(Vector3 pos)
    {
        // Refuses a second line while one is being dragged, or after the round has ended.
        if (isConnecting || roundOver)
        {
            return false;
        }

        pos.z = 0.0f;

        Color color;
        ColorUtility.TryParseHtmlString("#ff7e00", out color);

        // A new line object for each drag, registered in lines so SetData can clear it.
        GameObject gameObject = new GameObject("Line");
        lines.Add(gameObject);
        lineRenderer = gameObject.AddComponent<LineRenderer>();
        lineRenderer.material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));

        lineRenderer.startColor = color;
        lineRenderer.endColor = color;
        lineRenderer.startWidth = 0.2f;
        lineRenderer.endWidth = 0.2f;
        isConnecting = true;
        startPos = pos;

        return true;
    }

    void CancelConnecting()
    {
        if (!isConnecting)
        {
            return;
        }
        Destroy(lineRenderer.gameObject);
        lineRenderer = null;
        isConnecting = false;
    }

    /// <summary>
    /// Fixes the line at its final end and drops the reference, so the drawn line stays on screen
    /// until the next SetData.
    /// </summary>
    void EndConnecting(Vector3 endPos)
    {
        if (!isConnecting)
        {
            return;
        }
        endPos.z = 0.0f;
        lineRenderer.SetPositions(new Vector3[] { startPos, endPos });
        lineRenderer = null;
        isConnecting = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isConnecting)
        {
            return;
        }
        // Releasing over nothing discards the line.
        if (eventData.pointerCurrentRaycast.gameObject == null)
        {
            CancelConnecting();
            return;
        }
        // Releasing on a word completes the line only when the drag began on a picture, and the
        // reverse for a picture.
        if (eventData.pointerCurrentRaycast.gameObject.tag.CompareTo("LetterBox") == 0)
        {
            var endWordFrame = eventData.pointerCurrentRaycast.gameObject.GetComponent<WordFrame>();
            if(startPicFrame != null)
            {
                CheckAnswer(startPicFrame, endWordFrame);
                EndConnecting(endWordFrame.dotTransorm.position);
            }
        }
        else if (eventData.pointerCurrentRaycast.gameObject.tag.CompareTo("Block") == 0)
        {
            var endPicFrame = eventData.pointerCurrentRaycast.gameObject.GetComponent<PicFrame>();
            if(startWordFrame != null)
            {
                CheckAnswer(endPicFrame, startWordFrame);
                EndConnecting(endPicFrame.dotTransorm.position);
            }
        }
        // After a completed connection isConnecting is already false, so this returns early.
        // Otherwise, such as when the line ends on the same kind of frame or on another tag, the
        // dragged line is deleted.
        CancelConnecting();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        
        if (eventData.pointerCurrentRaycast.gameObject.tag.CompareTo("LetterBox") == 0)
        {
            var t = eventData.pointerCurrentRaycast.gameObject.GetComponent<WordFrame>();
            // The start frame is recorded even if StartConnectLine refused the drag.
            StartConnectLine(t.dotTransorm.position);
            startPicFrame = null;
            startWordFrame = t;
        }
        else if (eventData.pointerCurrentRaycast.gameObject.tag.CompareTo("Block") == 0)
        {
            var t = eventData.pointerCurrentRaycast.gameObject.GetComponent<PicFrame>();
            StartConnectLine(t.dotTransorm.position);
            startPicFrame = t;
            startWordFrame = null;
        }
    }

    private void CheckAnswer(PicFrame picFrame, WordFrame wordFrame)
    {
        // A wrong pair fails the round at once. For a correct pair, only the first match of each
        // word raises matchedCount. With three items shown, the third distinct correct match makes
        // matchedCount 3 and wins the round.
        var isCorrect = picFrame.Config.word == wordFrame.Word;
        if (!isCorrect)
        {
            Reg.EventDispatcher.DispatchEventWith("roundWillFinish", false);
            roundOver = true;
        }
        else if (matchedWords.Add(wordFrame.Word))
        {
            matchedCount++;
            if(Mathf.Min(levelConfig.items.Length, 3) == matchedCount)
            {
                Reg.EventDispatcher.DispatchEventWith("roundWillFinish", true);
                roundOver = true;
            }
        }
        // The current roundOver value is passed so that "roundFinished" waits for the mark
        // animation.
        ShowMark(picFrame, isCorrect, roundOver);
    }

    private void ShowMark(PicFrame picFrame, bool isCorrect, bool isRoundOver)
    {
        // 选中后，把指示的手拿掉
        if (isCorrect && guideHand != null && guideHand.gameObject.activeSelf)
        {
            guideHand.gameObject.SetActive(false);
        }
        // A copy of the template mark is shown under the template's parent, so the template itself
        // stays untouched for later use.
        var mark = isCorrect ? correctMark : errorMark;
        var markImage = Instantiate(mark, mark.transform.parent);
        markImage.gameObject.SetActive(true);
        markImage.SetAlpha(0);
        // Places the mark 0.3 world units above the picture.
        markImage.transform.position = picFrame.transform.position + new Vector3(0, 0.3f);

        // Fades in over 0.1 s, holds for 1 s, and fades out over 0.1 s. About 1.2 s later the copy
        // is destroyed and, if the round ended, "roundFinished" is sent with the result.
        markImage.DOFade(1, 0.1f).OnComplete(() =>
        {
            markImage.DOFade(0, 0.1f).SetDelay(1).OnComplete(() =>
            {
                Destroy(markImage.gameObject);
                if (isRoundOver)
                {
                    Reg.EventDispatcher.DispatchEventWith("roundFinished", isCorrect);
                }
            });
        });
        // Plays the sound and records the analytics event for the result of each connection.
        if (isCorrect)
        {
            SoundHelper.Correct(1);
            FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_yes");
        }
        else
        {
            SoundHelper.Error();
            FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_no");
        }
    }
}
