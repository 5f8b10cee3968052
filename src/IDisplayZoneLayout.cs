using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the answer cells of one level inside the display zone: SetParent, BuildAnswers, then
/// Layout; Recycle hands the cells back before the next level.
/// </summary>
public interface IDisplayZoneLayout<T> where T : AnswerInfo
{
	bool HasHangman { get; }

	void PlayAppearAnimation(Action callback = null);

	void SetParent(RectTransform transform);

	void BuildAnswers();

	void Layout();

	void Recycle();

	List<WordAnswer> GetAnswers();

	List<string> GetValidWords();

	LevelInfo<T> GetLevelInfo();
}
