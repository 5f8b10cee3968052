using System.Collections.Generic;

namespace Activities.DailyChallenge
{
	/// <summary>
	/// Letter wheel of the daily challenge; exposes a static instance while alive. The letter
	/// order is dealt afresh on each visit, as only the answers' progress is saved.
	/// </summary>
	public class DailyChallengePan : OperatingZone<CrossAnswerInfo>
	{
		public static DailyChallengePan instance;

		protected override void Awake()
		{
			// Set before base.Awake so anything the base triggers during Awake can already reach
			// this instance.
			instance = this;
			base.Awake();
		}

		public override void Deinitialize()
		{
			base.Deinitialize();
			instance = null;
		}

		protected override List<int> GetPanWordIndexes()
		{
			return null;
		}

		protected override void SavePanWordIndexes()
		{
		}
	}
}
