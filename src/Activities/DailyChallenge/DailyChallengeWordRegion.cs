using System.Collections.Generic;

namespace Activities.DailyChallenge
{
	/// <summary>
	/// Word region of the daily challenge: its progress is saved through DailyController, and an
	/// extra word counts once per visit of the level.
	/// </summary>
	public class DailyChallengeWordRegion : DisplayZone<CrossAnswerInfo>
	{
		public static DailyChallengeWordRegion instance;

		private List<string> extraWords = new List<string>();

		protected override void Awake()
		{
			instance = this;
			base.Awake();
		}

		public override void Deinitialize()
		{
			base.Deinitialize();
			instance = null;
		}

		protected override void OnSetup()
		{
			base.OnSetup();
			extraWords.Clear();
		}

		protected override void OnOperationBegan(AppEvent evt)
		{
			base.OnOperationBegan(evt);
			GuideController.instance.Done(Guide.GuideType.SwipeToFormAWord);
		}

		public string GetGuideWord()
		{
			var wordAnswer = wordAnswers.Find(x => !x.IsShown);
			return wordAnswer == null ? string.Empty : wordAnswer.answerInfo.word;
		}

		protected override void TryShowHintTip()
		{
		}

		protected override List<string> GetUnleashedExtraWords()
		{
			return extraWords;
		}

		protected override void AddExtraWord(string extraWord)
		{
			extraWords.Add(extraWord);
		}

		/// <summary>
		/// One entry per answer in layout order; DailyController hands it back only for the level
		/// it was saved with.
		/// </summary>
		protected override string[] GetLevelProgress()
		{
			return MonoSingleton<DailyController>.Instance.GetLevelProgress();
		}

		protected override void SaveLevelProgress()
		{
			var progress = new List<string>();
			wordAnswers.ForEach(answer => { progress.Add(answer.GetProgress()); });
			MonoSingleton<DailyController>.Instance.SetLevelProgress(progress.ToArray());
		}

		protected override void ClearLevelProgress()
		{
			MonoSingleton<DailyController>.Instance.SetLevelProgress(null);
		}

		protected override bool canShowMakeIt()
		{
			// The compliment is allowed only after five or more misses in a row.
			return comboMiss >= 5;
		}
	}
}
