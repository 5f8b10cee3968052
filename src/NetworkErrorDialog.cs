/*
 * Shows a network error notice that fades in and springs its "BgImage" panel from 0.8 to 1 scale.
 * The OK button plays the close sound and closes the dialog.
 */
using static Reg;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(SpringAction))]
public class NetworkErrorDialog : Dialog
{
	public CanvasGroup canvasGroup;
	private GameObject pausePanel;

    void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
		base.OnShow();

		SoundHelper.Open();

		pausePanel = transform.Find ("BgImage").gameObject;

		canvasGroup.alpha = 0;
		canvasGroup.DOFade(1, duration);

        //scale bounce
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1f);
	}

    private void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        pausePanel.transform.localScale = new Vector3(value, value, 1);
    }

   	public void OnOkButtonClick()
    {
        SoundHelper.Close();
        Close();
   	}
}
