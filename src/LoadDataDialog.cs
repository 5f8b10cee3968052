/*
 * Lets the player compare local progress (diamond balance and unlocked level) with a synced record
 * and choose to load it. Load restores the record through LoginPlatformUtils and closes, Cancel
 * just closes. OnShow expects a LoadDataDialogParam whose syncRecord is set, since it reads the
 * record's diamond and level.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadDataDialogParam : DialogBaseParam
{
	public SyncRecord syncRecord;

	public LoadDataDialogParam()
		: base(null)
	{
	}
}
/// <summary>
/// RequireComponent makes sure Awake finds the SpringAction that drives the panel's 0.8-to-1 scale.
/// </summary>
[RequireComponent(typeof(SpringAction))]
public class LoadDataDialog : Dialog
{
	public CanvasGroup canvasGroup;

	public GameObject mainPanel;

	public Text diamondText;

	public Text levelText;

	public Text fbDiamondText;

	public Text fbLevelText;

	private LoadDataDialogParam dialogContext;

	private void Awake()
	{
		springAction = GetComponent<SpringAction>();
	}

	protected override void OnShow()
	{
		base.OnShow();
		dialogContext = (base.dialogParam as LoadDataDialogParam);
		SoundHelper.Open();
		canvasGroup.alpha = 0f;
		canvasGroup.DOFade(1f, duration);
		springAction.OnUpdate = OnTweenCallback;
		springAction.SetCurrentAndEndValue(0.8f, 1f);
		diamondText.text = CurrencyController.GetBalance().ToString();
		levelText.text = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal().ToString();
		fbDiamondText.text = dialogContext.syncRecord.diamond.ToString();
		fbLevelText.text = dialogContext.syncRecord.level.ToString();
	}

	private void OnTweenCallback(Spring spring)
	{
		float currentValue = spring.GetCurrentValue();
		mainPanel.transform.localScale = new Vector3(currentValue, currentValue, 1f);
	}

	public void OnCancelButtonClick()
	{
		SoundHelper.Close();
		Close();
	}

	public void OnLoadButtonClick()
	{
		SoundHelper.Button();
		LoginPlatformUtils.RestoreRecordData(dialogContext.syncRecord);
		Close();
	}
}
