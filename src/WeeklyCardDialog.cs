/*
 * Dialog that shows seven day items for a card record and lets the player collect the current
 * day's diamonds, then plays a reward animation that flies diamonds to the currency icon. OnShow
 * builds the items and fades and springs the panel in. OnCollectClicked updates the balance and
 * the view, then chains StartCollectionDiamondAnim into ShowCollectDiamondAnim through the shared
 * tweener. The coin display changes only on the "animateCurrency" event, which this dialog both
 * listens for and dispatches during the flight.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SpringAction))]
public class WeeklyCardDialog : Dialog {

    public CoinGroup coinGroup;
    public RectTransform diamondIcon;
    public Image succeedImage;
    public Transform numPos;
    public GameObject emptyObj;
    public CanvasGroup canvasGroup;
    public GameObject mainPanel;
    public CardDayItem cardDayItem;
    public Button collectButton;
    public RectTransform dayItemsContainer;
    public CardProgressBar progressBar;
    public List<Sprite> numSpriteList = new List<Sprite>();


    private List<CardDayItem> dayItems;
    private WeeklyCardDialogParam currentParam;
    private GameObject newNumObj;
    private Sequence tweener;
    /// <summary>
    /// Guards Cleanup, which both DoClose and OnDestroy call, so the kill and the unsubscribe run
    /// once.
    /// </summary>
    private bool isCleaned;


    private void Awake() {
        this.springAction = GetComponent<SpringAction>();
        this.dayItems = new List<CardDayItem>();
        Reg.EventDispatcher.AddEventListener<AppEvent<float>>("animateCurrency", OnAnimateCurrency);
    }

    protected override void OnDestroy() {
        Cleanup();
        base.OnDestroy();
    }

    private void Cleanup() {
        if (isCleaned) {
            return;
        }

        isCleaned = true;

        tweener.Kill();
        tweener = null;

        Reg.EventDispatcher.RemoveEventListener<AppEvent<float>>("animateCurrency", OnAnimateCurrency);
    }

    protected override void OnShow() {
        base.OnShow();
        SoundHelper.Open();

        currentParam = this.dialogParam as WeeklyCardDialogParam;
        Setup();

        this.canvasGroup.alpha = 0;
        this.canvasGroup.DOFade(1, duration);

        // The spring drives the panel scale from 0.8 to 1.0 through OnTweenCallback on each
        // update.
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1.0f);
    }

    void OnTweenCallback(Spring spring) {
        var s = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(s, s, 1);
    }

    private void Setup() {
        var length = 7;

        for (int i = 0; i < length; i++) {
            var item = Instantiate(cardDayItem);
            item.transform.SetParent(dayItemsContainer, false);
            dayItems.Add(item);
        }
        succeedImage.gameObject.SetActive(false);
        coinGroup.Init(CurrencyController.GetBalance());
        this.Refresh();

    }

    private void Refresh() {
        var record = currentParam.CardRecord;
        var day = currentParam.CurrentDay;
        var length = dayItems.Count;
        for (int i = 0; i < length; i++) {
            // Items are filled in reverse: with seven items, index 6 shows day 0 and index 0 shows
            // day 6.
            var dayItem = dayItems[length - i - 1];

            if (record.ReceivedDays.Exists(x => x == i)) {
                dayItem.SetInfo(day, i, record.Diamond, true);
            } else {
                dayItem.SetInfo(day, i, record.Diamond, false);
            }
        }

        progressBar.SetValue(day, record.ReceivedDays.ToArray());

        // Collect is enabled only if the record allows receiving for the current day; Refresh
        // after a collection re-evaluates it.
        this.collectButton.interactable = record.CanReceive(day);
    }

    private void OnAnimateCurrency(AppEvent<float> evt) {
        // Tweens the displayed balance to the current real balance over 0.5s; the event's payload
        // is not read.
        coinGroup.SetAmountDur(CurrencyController.GetBalance(), 0.5f);
    }

    private void StartCollectionDiamondAnim(int diamond) {
        tweener = DOTween.Sequence();
        var diaomonTran = succeedImage.transform.Find("Diamond");

        // Zero-duration tweens reset the diamond, the number and the overlay. The overlay then
        // fades to 0.5 while the diamond grows, the number grows, and after a 0.6s hold the flight
        // starts.
        tweener.Append(diaomonTran.DOScale(Vector3.zero, 0));

        // Only one number object exists at a time; the previous one is destroyed before numPos is
        // cloned again.
        if (newNumObj != null) {
            Destroy(newNumObj);
        }

        newNumObj = GameObject.Instantiate(numPos, numPos.parent).gameObject;
        this.CreateNumImage(diamond, newNumObj.transform);

        tweener.Join(newNumObj.transform.DOScale(Vector3.zero, 0));
        tweener.Join(succeedImage.DOFade(0, 0));
        succeedImage.gameObject.SetActive(true);
        tweener.Append(succeedImage.DOFade(0.5f, duration));

        tweener.Join(diaomonTran.DOScale(Vector3.one, duration));

        tweener.Append(newNumObj.transform.DOScale(Vector3.one, duration));
        tweener.AppendInterval(0.6f);
        tweener.OnComplete(()=> {
            this.ShowCollectDiamondAnim(1);
        });

    }

    private void CreateNumImage(int diamondNum, Transform newNumPos) {
        var symbolObj = Object.Instantiate(emptyObj, newNumPos);
        var symbolImage = symbolObj.AddComponent<Image>();
        // The sprite at index 10 is added before the digits; entries 0 to 9 are indexed by digit
        // value.
        symbolImage.sprite = numSpriteList[10];
        symbolImage.SetNativeSize();

        var digits = this.GetDigits(diamondNum);

        // Digits are taken least significant first but placed at x = i*50 counting down. For 345,
        // the 5 goes to 150, the 4 to 100 and the 3 to 50.
        for (int i = digits; i > 0; i--) {
            var lastDigistNum = diamondNum % 10;
            diamondNum /= 10;

            var copyObj = Object.Instantiate(emptyObj, newNumPos);
            copyObj.transform.localPosition = new Vector3(i * 50, 0, 0);
            var image = copyObj.AddComponent<Image>();
            image.sprite = numSpriteList[lastDigistNum];
            image.SetNativeSize();
        }
    }

    /// <summary>
    /// Counts decimal digits by dividing until one digit remains: 0 gives 1, and 345 gives 3
    /// (345→34→3).
    /// </summary>
    int GetDigits(int num) {
        int digits = 1;
        while (num != 0 && num / 10 != 0) {
            num /= 10;
            digits++;
        }
        return digits;
    }

    private void ShowCollectDiamondAnim(int num) {
        tweener.Kill();
        tweener = null;
        tweener = DOTween.Sequence();
        for (int i = 0; i < num; i++) {
            var diamondAnimObj = Object.Instantiate(succeedImage.transform.Find("DimondAnimImage").gameObject, succeedImage.transform.parent);
            diamondAnimObj.SetActive(true);

            diamondAnimObj.transform.localScale = Vector3.one * 0.05f;
            diamondAnimObj.transform.localPosition = new Vector3(Random.Range(100f, -100f), Random.Range(100f, -100f));

            var delay = Random.Range(1.2f, 1.6f);

            var path = GetMovePath.GetDiamondMovePath(diamondAnimObj.transform.position, diamondIcon.position, ParticleMoveType.LeftUp).ToArray();

            var subTweener = DOTween.Sequence();
            // Each diamond grows over a random 0.2 to 0.8s while following the GetMovePath path to
            // the currency icon over 1.2 to 1.6s, then destroys itself.
            subTweener.Join(diamondAnimObj.transform.DOScale(Vector3.one*0.25f, Random.Range(0.2f, 0.8f))); 

            subTweener.Join(diamondAnimObj.transform.DOPath(path, delay, PathType.Linear, PathMode.Full3D, 10));
            subTweener.OnComplete(() => {
                Destroy(diamondAnimObj);
            });
            tweener.Join(subTweener);
        }
        tweener.InsertCallback(0.3f, () => SoundHelper.PlaySound("DiamandCollect"));
        tweener.InsertCallback(1f, () =>this.ChangeDiamondAnim());
        // A time scale of 5 makes the first 0.8s of sequence time pass in 0.16s of real time. The
        // callback at 0.8s restores normal speed, so the sound at 0.3s comes early and the
        // currency update at 1s follows at normal pace.
        tweener.timeScale = 5;
        tweener.InsertCallback(0.8f, () =>tweener.timeScale=1);
        succeedImage.gameObject.SetActive(false);
    }

    private void ChangeDiamondAnim() {
       // Dispatching reaches OnAnimateCurrency in this dialog, and any other listener, with 0.5 as
       // the payload.
       Reg.EventDispatcher.DispatchEventWith("animateCurrency", 0.5f);   
    }

    public void OnCollectClicked() {
        var currentDay = currentParam.CurrentDay;
        // The balance change, reporting, refresh and animation happen only when the controller
        // accepts the collection.
        if (MonoSingleton<CardController>.Instance.TryCollect(currentParam.CardRecord, currentParam.CurrentDay)) {
            CurrencyController.ChangeBalanceBy(currentParam.CardRecord.Diamond, true);
            ReportHelper.BalanceChange("weekly_card", currentParam.CardRecord.Diamond);
            Refresh();
            StartCollectionDiamondAnim(currentParam.CardRecord.Diamond);
            // Reports a 1-based day, so day 0 is sent as "1".
            PlatformUtils.ReportEvent("weekly", "collect", (currentDay+1).ToString());
        }
    }

    public void OnCloseClicked() {
        SoundHelper.Close();
        Close();
    }

    protected override void DoClose() {
        Cleanup();
        base.DoClose();
    }
}
