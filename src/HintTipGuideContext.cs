using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guide context that adds one public message string to GuideContext.
/// </summary>
public class HintTipGuideContext : GuideContext {
	public string message;
}
