/*
 * Floating video ad for a cross-promotion offer. Awake picks an offer whose app is not installed
 * from the transfer-flow JSON supplied by AndroidAdBridge, and Start downloads its video through
 * DownloadManager. The download callback only sets flags; Update polls them, loads the cached file
 * into the VideoPlayer once, and the prepared event marks it ready. ShowAtRandomPosition moves the
 * ad to one of the given anchors and, if the video is prepared, restarts it and runs a scale, fade
 * and tilt entrance followed by an endless shake. Hide collapses the ad and stops both the shake
 * and the video.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;
using System.Collections.Generic;

public class FloatVideoAd : MonoBehaviour
{

    /// <summary>
    /// These are the category and action names passed to PlatformUtils.ReportEvent; DownloadManager
    /// also uses CATE and ACT_DOWNLOAD_VIDEO.
    /// </summary>
    public static string CATE = "ig_float_ads";
    public static string ACT_DOWNLOAD_VIDEO = "download_video";
    public static string ACT_DOWNLOAD_VIDEO_SUCCESS = "download_video_success";
    public static string ACT_SHOW = "need_show";
    public static string ACT_PLAY = "play_video";
    public static string ACT_CLICK = "click";

    [SerializeField]
    private VideoPlayer videoPlayer;
    [SerializeField]
    private RawImage videoView;
    [SerializeField]
    private Button callToAction;
    [SerializeField]
    private Text callToActionTxt;
    [SerializeField]
    private Text title;

    private bool isShowAd = false;

    public AdContent adContent;
    private bool isPrepared = false;

    private GameObject[] floatVideoAdPositions;
    /// <summary>
    /// Offers already drawn by randomAdContent; the list persists across draws until ClearAdContent
    /// empties it.
    /// </summary>
    private List<AdContent> randomedList = new List<AdContent>();

    /// <summary>
    /// Set by the download callback and consumed by Update, which loads the player once and reports
    /// a fresh download once.
    /// </summary>
    private bool isLocalFileDownloaded = false;
    private bool isLoadedVideoOnPlayer = false;
    private bool isDownloadCurrently = false;

    private Sequence shakeSequence;
    private float rotation = 0;

    public static GameObject createObject(GameObject container)
    {
        GameObject floatPrefab = Resources.Load<GameObject>("Prefabs/Ads/FloatVideoAd");
        if (floatPrefab != null)
        {
            GameObject result = GameObject.Instantiate(floatPrefab, container.transform);
            return result;
        }
        return null;
    }

    void Awake()
    {
        CheckAdContent();
    }


    public void CheckAdContent()
    {
        gameObject.SetActive(true);
        // The object is active but at zero scale, so it stays invisible while its Start and Update
        // still run.
        gameObject.transform.localScale = Vector3.zero;
        string trasferAds = AndroidAdBridge.Instance.GetTransferFlowAds();
        if (!string.IsNullOrEmpty(trasferAds))
        {
            TransferFlowAd transferFlowAd = JsonUtility.FromJson<TransferFlowAd>(trasferAds);
            if (transferFlowAd != null && transferFlowAd.offers != null && transferFlowAd.offers.Length > 0)
            {
                adContent = this.randomAdContent(transferFlowAd.offers);
            }
        }
    }

    public void TryDownloadAd()
    {
		PlatformUtils.ReportDebugEvent("TryDownloadAd",string.Empty,string.Empty);
        // Without an offer that has a positive appId, the object is deactivated, so Update never
        // loads a video.
        if (adContent == null || adContent.appId <= 0)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
		
        DownloadManager downloadManager = new DownloadManager();
        // A cached video triggers the callback at once with false; a new download triggers it with
        // true after completion.
        downloadManager.DownloadFile(adContent.videoUrl, OnDownloadCompleted);
        title.text = adContent.title;
        callToActionTxt.text = adContent.callToAction;
    }

    void Start()
    {
        TryDownloadAd();
    }

    void Update()
    {
        if (isLocalFileDownloaded && !isLoadedVideoOnPlayer)
        {
            // Set first so the player is loaded only once, even though Update keeps running.
            isLoadedVideoOnPlayer = true;
            LoadVideoOnPlayer();
            if (isDownloadCurrently)
            {
                isDownloadCurrently = false;
                PlatformUtils.ReportEvent(CATE, ACT_DOWNLOAD_VIDEO_SUCCESS, string.Empty);
            }
        }
    }

    private void LoadVideoOnPlayer()
    {
        // A 360 by 360 render texture with a 16-bit depth buffer feeds the RawImage.
        videoPlayer.targetTexture = new RenderTexture(360, 360, 16);
        videoView.texture = videoPlayer.targetTexture;
        videoPlayer.url = DownloadManager.GetLocalFile(adContent.videoUrl);
        videoPlayer.prepareCompleted += OnVideoPrepared;
        videoPlayer.loopPointReached += OnEndReached;

        videoPlayer.isLooping = true;
        videoPlayer.Prepare();
    }

    void OnDestroy()
    {
        // Unsubscribes the handlers added in LoadVideoOnPlayer; removing handlers that were never
        // added has no effect.
        videoPlayer.prepareCompleted -= OnVideoPrepared;
        videoPlayer.loopPointReached -= OnEndReached;
    }

    private void OnDownloadCompleted(bool isDownload)
    {
        isLocalFileDownloaded = true;
        isDownloadCurrently = isDownload;
    }

    void OnVideoPrepared(VideoPlayer player)
    {
        isPrepared = true;
    }

    public void Hide()
    {
        // Zero scale hides the ad without deactivating it, so a later ShowAtRandomPosition can
        // show it again.
        this.gameObject.transform.localScale = Vector3.zero;
        if (shakeSequence != null)
        {
            shakeSequence.Kill();
            shakeSequence = null;
        }
        videoPlayer.Stop();
    }

    public void ShowAtRandomPosition(GameObject[] floatVideoAdPositions)
    {
        this.floatVideoAdPositions = floatVideoAdPositions;
        // Integer Random.Range excludes the upper bound, so any index from 0 to Length-1 can be
        // chosen; the array must hold at least one anchor.
        int randomPos = UnityEngine.Random.Range(0, floatVideoAdPositions.Length);
        GameObject selectedPositionObj = floatVideoAdPositions[randomPos];
        this.transform.position = selectedPositionObj.transform.position;

        // If the video is not prepared yet, only the position changes and the ad stays at zero
        // scale, though the show event below is still reported.
        if (isPrepared)
        {
            Timer.Schedule(0.1f, () =>
            {
                videoPlayer.DORestart(true);
                ShowWithAnim();
                if(adContent != null)
                {
                    FirebaseAnalyticsUtil.recordUserBehavior("Finish_Recomm_show_" + adContent.appId);
                }
            }, this);
            
        }

        PlatformUtils.ReportEvent(CATE, ACT_SHOW, string.Empty);
    }

    void OnEndReached(UnityEngine.Video.VideoPlayer vp)
    {
    }

    void ResumePlaying()
    {
        videoPlayer.Play();
    }


    void ShowWithAnim()
    {
        // The ad starts at 1/500 of full size, which is 0.002, and grows to 1 over 0.35 seconds.
        this.gameObject.transform.localScale = Vector3.one / 5f / 100f;
        
        CanvasGroup canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        float duration = 0.35f;

        // Tilt of +7 or -7 degrees, chosen with equal odds; ShakeAnim reuses it.
        rotation = UnityEngine.Random.Range(0, 2) == 0 ? 7 : -7;

        Sequence seq = DOTween.Sequence();
        seq.Append(this.transform.DOScale(1, duration).SetEase(Ease.OutBack));
        seq.Join(canvasGroup.DOFade(1, duration).SetEase(Ease.OutBack));
        seq.Join(this.transform.DOLocalRotate(new Vector3(0, 0, rotation), duration).SetEase(Ease.OutBack));

        // Playback resumes and the shake starts only after the entrance finishes.
        seq.OnComplete(() =>
        {
            ResumePlaying();
            ShakeAnim();
        });

        // SetUpdate(true) makes the tween independent of Time.timeScale, so it animates even while
        // the game is paused.
        seq.SetUpdate(true);
        PlatformUtils.ReportEvent(CATE, ACT_PLAY, string.Empty);
    }

    void ShakeAnim()
    {
        // Example with 7 degrees: after a 1 second pause, the ad swings to -7, 5.6, -4.2 and 3.5
        // and back to 7 over 0.76 seconds, then repeats forever because of SetLoops(-1).
        float randomAngle = rotation;

        shakeSequence = DOTween.Sequence();

        shakeSequence.AppendInterval(1f);
        shakeSequence.Append(this.transform.DOLocalRotate(new Vector3(0f, 0f, -randomAngle), 0.1f));
        shakeSequence.Append(this.transform.DOLocalRotate(new Vector3(0f, 0f, randomAngle * 0.8f), 0.12f));
        shakeSequence.Append(this.transform.DOLocalRotate(new Vector3(0f, 0f, -randomAngle * 0.6f), 0.16f));
        shakeSequence.Append(this.transform.DOLocalRotate(new Vector3(0f, 0f, randomAngle * 0.5f), 0.18f));
        shakeSequence.Append(this.transform.DOLocalRotate(new Vector3(0f, 0f, rotation), 0.2f));

        shakeSequence.SetLoops(-1);
        shakeSequence.SetUpdate(true);
    }


    public void ClearAdContent()
    {
        randomedList.Clear();
    }


    /// <summary>
    /// Draws offers at random and recurses past installed apps. It returns null once every offer
    /// has been drawn, as counted by randomedList, so with all apps installed the recursion ends
    /// after each offer has been hit at least once.
    /// </summary>
    private AdContent randomAdContent(AdContent[] adContents)
    {
        if (randomedList.Count == adContents.Length)
        {
            return null;
        }
        int index = UnityEngine.Random.RandomRange(0, adContents.Length);

        AdContent result = adContents[index];
        if (!randomedList.Contains(result))
        {
            randomedList.Add(result);
        }

        if (PlatformUtils.IsAppInstalled(result.pkg))
        {
            return this.randomAdContent(adContents);
        }

        return result;
    }

    public void OnAdClick()
    {
        // Without an offer the click is ignored; otherwise the click opens the store page for the
        // package and is logged.
        if (adContent == null)
        {
            return;
        }

        PlatformUtils.OpenInMarket(adContent.pkg);
        PlatformUtils.ReportEvent(CATE, ACT_CLICK, string.Empty);

        PlatformUtils.TrackTrVideoAdClickLog(string.Format("{0}", adContent.appId), adContent.pkg);
        FirebaseAnalyticsUtil.recordUserBehavior("Finish_Recomm_click_"+adContent.appId);

    }

    private string GetTestAds()
    {
        return "{\"offers\":[{\"priority\":1,\"appId\":172,\"adType\":2,\"pkg\":\"com.physics.sim.game.cat\",\"iconUrl\":\"http:\\/\\/cdn.promo.example\\/img\\/172_icon.png\",\"videoUrl\":\"http:\\/\\/cdn.promo.example\\/video\\/36949049_192933011374435_6835209510403308741_n.mp4\",\"imgUrl\":\"\",\"indexImgUrl\":\"\",\"title\":\"Hello Cats\",\"desc\":\"Free Funny Puzzle Game for Android\",\"callToAction\":\"Play Now\",\"link\":\"market:\\/\\/details?id=com.physics.sim.game.cat&referrer=utm_source%3Dtrans%26utm_medium%3Dcpa%26utm_term%3DCats%26utm_content%3Dlogolink%26utm_campaign%3D172-ALL-ALL-0831-online-v1\"}]}";
    }

}




/// <summary>
/// Shape of the transfer-flow JSON parsed with JsonUtility in CheckAdContent.
/// </summary>
[Serializable]
public class TransferFlowAd
{
    public AdContent[] offers;
}

/// <summary>
/// One offer; its field names match the JSON keys that JsonUtility reads.
/// </summary>
[Serializable]
public class AdContent
{
    public int priority;
    public int appId;
    public int adType;
    public string pkg;
    public string iconUrl;
    public string videoUrl;
    public string imgUrl;
    public string indexImgUrl;
    public string title;
    public string desc;
    public string callToAction;
    public string link;
}
