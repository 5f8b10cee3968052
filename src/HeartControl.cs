#define TEST_HEART
using System;
using UnityEngine;
using UnityEngine.UI;

public class HeartControl : MonoBehaviour {
	public Text heartNumText;
	
	public Text recoverTimeText;	//恢复时间
	
	public Text surplusUnlimitedTimeText;	//无限体剩余时间
	
	//心数量
	private int heartNum;
	
	//是否为无限体
	private bool isUnlimited;
	
	//当前恢复时间
	private float currentRecoverTime;

	//无限体剩余时间
	private float surplusUnlimitedTime;

	//开始恢复的时间轮
	private DateTime startRecoverTime; 
	
	//无限体结束时间轮
	private DateTime unlimitedEndTime;
	
	//最大数量
	private const int INITIAL_HEART_NUM = 5;
	
	//单心恢复时间(单位s)
	private const float SINGLE_HEART_RECOVER_TIME = 1800f;
	
	private String defaultRecoverText = "Full";
	
	//空时间
	private DateTime nullTime = new DateTime();

	private void Awake()
	{
		Init();
	}

	// Update is called once per frame
	void Update()
	{
#if TEST_HEART 
		if (Input.GetKeyDown (KeyCode.A))
			UseHeart ();
		if (Input.GetKeyDown (KeyCode.B))
			CloseUnlimited ();
#endif
		
		if (heartNum < INITIAL_HEART_NUM)
		{
			currentRecoverTime -= Time.deltaTime;

			SetRecoveryTime();

			if(currentRecoverTime <= 0)
			{
				AddHeart(1);

				if (heartNum < INITIAL_HEART_NUM)
				{
					startRecoverTime = startRecoverTime.AddSeconds(SINGLE_HEART_RECOVER_TIME);
					currentRecoverTime = SINGLE_HEART_RECOVER_TIME;
				}
			}
		}

		if (isUnlimited)
		{
			surplusUnlimitedTime -= Time.deltaTime;
			SetSurplusUnlimitedTime ();
			if (surplusUnlimitedTime <= 0)
			{
				CloseUnlimited();
			}
		}
	}

	private void Init()
	{
		HeartInfo info = HeartInfo.info;

		heartNum = info.heartNum;
		startRecoverTime = info.startRecoverTime;
		unlimitedEndTime = info.unlimitedEndTime;
		
		//启用心体恢复
		if (INITIAL_HEART_NUM > heartNum && !startRecoverTime.Equals(nullTime))
		{
			//Out Of Play Time
			TimeSpan span = DateTime.Now-startRecoverTime;
			if (span.Days > 0) {
				heartNum = INITIAL_HEART_NUM;
			} else {
				float seconds = span.Hours*60*60 + span.Minutes*60 + span.Seconds;
				while (heartNum < INITIAL_HEART_NUM) {
					if (seconds >= SINGLE_HEART_RECOVER_TIME) {
						seconds -= SINGLE_HEART_RECOVER_TIME;
						heartNum++;
						startRecoverTime = startRecoverTime.AddSeconds(SINGLE_HEART_RECOVER_TIME);
					} else {
						currentRecoverTime = SINGLE_HEART_RECOVER_TIME-seconds;
						break;
					}
				}
			}
		}

		//无限体初始化
		if (!unlimitedEndTime.Equals(nullTime))
		{
			isUnlimited = DateTime.Now.CompareTo(unlimitedEndTime) < 0;
			if (!isUnlimited)
			{
				CloseUnlimited();
			}
			else
			{
				//剩余秒
				surplusUnlimitedTime = (float)(unlimitedEndTime - DateTime.Now).TotalSeconds;
			}
		}
		
		if (heartNum >= INITIAL_HEART_NUM)
		{
			startRecoverTime = nullTime;
			recoverTimeText.text = defaultRecoverText;
		}
		
		UpdateHeartText();
	}

	//刷新心数量text
	private void UpdateHeartText()
	{
		heartNumText.text = heartNum.ToString ();
	}

	//刷新恢复时间
	private void SetRecoveryTime()
	{
		int seconds = (int)currentRecoverTime;
		recoverTimeText.text = string.Format ("{0}:{1:D2}", seconds / 60, seconds % 60);
	}

	//刷新无限体剩余时间
	private void SetSurplusUnlimitedTime()
	{
		int seconds = (int)surplusUnlimitedTime;
		surplusUnlimitedTimeText.text = string.Format ("{0}d {1:D2}h {2:D2}m", seconds / 60 / 60 / 24, seconds / 60 / 60 % 24, seconds / 60 % 60);
	}

	//保存数据
	private void SaveHeartInfo()
	{
		HeartInfo info = HeartInfo.info;
		info.heartNum = heartNum;
		info.startRecoverTime = startRecoverTime;
		info.unlimitedEndTime = unlimitedEndTime;
		HeartInfo.Save ();
	}

	//消耗心体
	public bool UseHeart(int num = 1)
	{
		bool sucess = false;
		if (heartNum >= num || isUnlimited)
		{
			sucess = true;
			if (!isUnlimited)
			{
				heartNum -= num;

				if (startRecoverTime.Equals(nullTime) && heartNum < INITIAL_HEART_NUM)
				{
					startRecoverTime = DateTime.Now;
					currentRecoverTime = SINGLE_HEART_RECOVER_TIME;
				}

				UpdateHeartText();
			}
		}

		return sucess;
	}
	
	//增加心体
	public void AddHeart(int num = 1)
	{
		heartNum += num;

		if (heartNum == INITIAL_HEART_NUM)
		{
			startRecoverTime = nullTime;
			recoverTimeText.text = defaultRecoverText;
		}
		
		PlayerPrefs.SetInt ("heart_num", heartNum);
		UpdateHeartText ();
	}

	/// <summary>
	/// 开启无限体
	/// </summary>
	/// <param name="hours">小时.</param>
	public void OpenUnlimited(int hours)
	{
		if (hours > 0)
		{
			unlimitedEndTime = unlimitedEndTime.Equals(nullTime) ? DateTime.Now.AddHours (hours) : unlimitedEndTime.AddHours(hours);
			isUnlimited = true;
			surplusUnlimitedTime += hours * 60 * 60;
		}
	}

	//关闭无限体
	private void CloseUnlimited()
	{
		isUnlimited = false;
		unlimitedEndTime = nullTime;
	}
	
	
	/// <summary>
	/// Raises the application pause event.
	/// 应用程序暂停/继续时的事件
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	private void OnApplicationPause(bool pause){
		//If is pause, save data
		if (pause){
			SaveHeartInfo ();
		} else{
			//继续恢复
			Init();
		}
	}
}
