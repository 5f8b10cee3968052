/*
 * Display zone for the time-limited mode, reachable through the static instance from Awake until
 * Deinitialize. It announces "timeLimitedStart" when an operation begins. Hint tips, extra words
 * and saved level progress are turned off by returning null or doing nothing.
 */
using System.Collections.Generic;

namespace Activities.TimeLimited
{
	public class TimeLimitedWordRegion : DisplayZone<AnswerInfo>
	{
		public static TimeLimitedWordRegion instance;

		protected override void Awake ()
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
		}

		protected override void OnOperationBegan(AppEvent evt)
		{
			base.OnOperationBegan(evt);
			Reg.EventDispatcher.DispatchEvent("timeLimitedStart");
		}

        protected override void TryShowHintTip()
        {
        }

        protected override List<string> GetUnleashedExtraWords()
        {
            return null;
        }

        protected override void AddExtraWord(string extraWord)
        {
        }

        protected override string[] GetLevelProgress()
        {
            return null;
        }

        protected override void SaveLevelProgress()
        {
        }

        protected override void ClearLevelProgress()
        {
        }

        /// <summary>
        /// The make-it prompt is offered once the inherited comboMiss count reaches 5 or more.
        /// </summary>
        protected override bool canShowMakeIt()
        {
			return comboMiss >= 5;
        }
    }
}
