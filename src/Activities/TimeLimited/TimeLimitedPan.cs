/*
 * Operating zone for the time-limited mode. It publishes itself through the static instance from
 * Awake until Deinitialize, and tracks the latest combo count from "comboChanged" events while
 * initialized. Pan word indexes are not kept: the getter yields null and saving does nothing.
 */
using System.Collections.Generic;

namespace Activities.TimeLimited
{
	public class TimeLimitedPan : OperatingZone<AnswerInfo>
	{
		protected override void Awake ()
		{
			instance = this;
			base.Awake();
		}

		public override void Initialize()
		{
			Reg.EventDispatcher.AddEventListener<AppEvent<int>>("comboChanged", this.OnComboChanged);
			base.Initialize();
		}

		public override void Deinitialize()
		{
			base.Deinitialize();
			Reg.EventDispatcher.RemoveEventListener<AppEvent<int>>("comboChanged", this.OnComboChanged);
			instance = null;
		}

		protected override void OnSetup()
		{
			base.OnSetup();
			if (!isRefreshed)
			{
				// Starting from -1 lets UpdateComboEffect(0) pass its equality check and store 0.
				currentCombo = -1;
				UpdateComboEffect(0);
			}
		}

		private void OnComboChanged(AppEvent<int> evt)
		{
			int combo = evt.data;
			UpdateComboEffect(combo);
		}

		private void UpdateComboEffect(int combo)
		{
			if (currentCombo == combo)
				return;
			currentCombo = combo;
		}

        protected override List<int> GetPanWordIndexes()
        {
			return null;
        }

        protected override void SavePanWordIndexes()
        {
        }

		private int currentCombo;
		public static TimeLimitedPan instance;
	}
}
