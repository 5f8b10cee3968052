/*
 * Shows the time left in the current sale on a child TimeText and keeps the label rocking with an
 * endless DOTween sequence. Awake hooks up the tick callback before Start reads the time from
 * SaleController and starts the countdown. Disabling stops both; enabling again restarts them from
 * a fresh time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SaleLabel : MonoBehaviour
{
    private Text timeText;
    private double currentTime;
    private Sequence seq;
    public CountDown countDown;

    void Awake()
    {
        countDown.OnTick = OnCountDown;
    }

    void Start()
    {
        currentTime = MonoSingleton<SaleController>.Instance.SaleContext.GetTime();
        timeText = transform.Find("TimeText").GetComponent<Text>();
        countDown.StartCountDown(currentTime, true);

        seq = DOTween.Sequence();
        // Turns to -5 degrees over 2 s, then to +5 over 1.5 s; SetLoops(-1) repeats this without
        // end.
        seq.Append(transform.DOLocalRotate(new Vector3(0, 0, -5f), 2.0f));
        seq.Append(transform.DOLocalRotate(new Vector3(0, 0, 5f), 1.5f));
        seq.SetLoops(-1);
        seq.Play();
    }

    void OnEnable()
    {
        // Start handles the first enable; later enables resume here.
        if (seq == null)
        {
            return;
        }
        currentTime = MonoSingleton<SaleController>.Instance.SaleContext.GetTime();
        countDown.StartCountDown(currentTime, true);
        seq.Play();
    }

    void OnDisable()
    {
        countDown.StopCountDown();
        seq.Pause();
    }

    void OnCountDown(double time)
    {
        // When time runs out the label shows zero and the object deactivates, which fires
        // OnDisable and stops the countdown and the tween.
        if (time <= 0)
        {
            time = 0;
            gameObject.SetActive(false);
        }
        timeText.text = DateTimeUtil.FormatShortTime(time);
    }
}
