using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of cells an answer, shortest answers first; the rows go into two columns when that
/// gives bigger cells. With a hangman the right quarter is left to it and one column is used.
/// </summary>
public class NormalDisplayZoneLayout<T> : IDisplayZoneLayout<T> where T : AnswerInfo
{
	public const float MAX_CELL_SIZE = 198f;

	/// <summary>
	/// The gap is a fraction of the cell size, as in CrossDisplayZoneLayout; two columns are one
	/// cell apart.
	/// </summary>
	public const float CELL_GAP = 0.06f;

	public const float HANGMAN_WIDTH = 0.25f;

	protected LevelInfo<T> levelInfo;

	protected RectTransform parentTransform;

	private float cellSize;

	private int numColumns;

	private int numRows;

	private int maxLetters;

	private List<List<LetterCell>> answerCells;

	private List<WordAnswer> wordAnswers;

	public bool HasHangman
	{
		get;
		private set;
	}

	public NormalDisplayZoneLayout(LevelInfo<T> info, bool hasHangman)
	{
		levelInfo = info;
		HasHangman = hasHangman;
		answerCells = new List<List<LetterCell>>();
		wordAnswers = new List<WordAnswer>();
	}

	public void PlayAppearAnimation(Action callback = null)
	{
		callback?.Invoke();
	}

	public void SetParent(RectTransform transform)
	{
		parentTransform = transform;
	}

	private float AreaWidth
	{
		get { return parentTransform.rect.width * (HasHangman ? 1f - HANGMAN_WIDTH : 1f); }
	}

	/// <summary>
	/// The cell size that fits numAnswers rows of maxLetters cells in the given number of columns.
	/// </summary>
	private float FitCellSize(int columns, int numAnswers)
	{
		int rows = (numAnswers + columns - 1) / columns;
		float widthCellSize = AreaWidth / (columns * maxLetters + columns * (maxLetters - 1) * CELL_GAP + (columns - 1));
		float heightCellSize = parentTransform.rect.height / (rows + (rows - 1) * CELL_GAP);
		return Mathf.Min(Mathf.Min(widthCellSize, heightCellSize), MAX_CELL_SIZE);
	}

	public void BuildAnswers()
	{
		// Sorted by length, then alphabetically, so the order (and the saved progress) is stable.
		List<T> answers = new List<T>(levelInfo.answerInfos.Values);
		answers.Sort((T a, T b) => AnswerInfo.CompareTo(a, b));
		maxLetters = 1;
		foreach (T answer in answers)
		{
			maxLetters = Mathf.Max(maxLetters, answer.NumLetters);
		}
		numColumns = 1;
		cellSize = FitCellSize(1, answers.Count);
		if (!HasHangman && answers.Count > 1)
		{
			float twoColumnsCellSize = FitCellSize(2, answers.Count);
			if (twoColumnsCellSize > cellSize)
			{
				numColumns = 2;
				cellSize = twoColumnsCellSize;
			}
		}
		numRows = (answers.Count + numColumns - 1) / numColumns;
		foreach (T answer in answers)
		{
			List<LetterCell> list = new List<LetterCell>();
			for (int i = 0; i < answer.NumLetters; i++)
			{
				LetterCell letterCell = MonoUtil.instance.cellPooler.Get();
				letterCell.SetInfo(answer.letterInfos[i], levelInfo.unkownChar, levelInfo.isHideChar);
				letterCell.myRectTransform.SetParent(parentTransform, worldPositionStays: false);
				letterCell.myRectTransform.sizeDelta = new Vector2(cellSize, cellSize);
				list.Add(letterCell);
			}
			WordAnswer wordAnswer = new WordAnswer();
			wordAnswer.SetData(answer, list.ConvertAll<ILetterCell>((LetterCell cell) => cell));
			answerCells.Add(list);
			wordAnswers.Add(wordAnswer);
		}
	}

	/// <summary>
	/// Run after BuildAnswers. Columns fill top to bottom, each row is centred in its column and
	/// the block is centred in the area, as CrossDisplayZoneLayout centres its grid.
	/// </summary>
	public void Layout()
	{
		float step = (1f + CELL_GAP) * cellSize;
		float columnWidth = maxLetters * step - CELL_GAP * cellSize;
		float blockWidth = numColumns * columnWidth + (numColumns - 1) * cellSize;
		float startFromX = (AreaWidth - blockWidth) * 0.5f;
		float startFromY = (step * (numRows - 1) - parentTransform.rect.height) * 0.5f;
		for (int k = 0; k < answerCells.Count; k++)
		{
			List<LetterCell> list = answerCells[k];
			int column = k / numRows;
			int row = k % numRows;
			float rowWidth = list.Count * step - CELL_GAP * cellSize;
			float x = startFromX + column * (columnWidth + cellSize) + (columnWidth - rowWidth + cellSize) * 0.5f;
			for (int i = 0; i < list.Count; i++)
			{
				list[i].myRectTransform.anchoredPosition = new Vector2(x + i * step, startFromY - row * step);
			}
		}
	}

	public void Recycle()
	{
		foreach (List<LetterCell> list in answerCells)
		{
			foreach (LetterCell cell in list)
			{
				MonoUtil.instance.cellPooler.Put(cell);
			}
		}
		answerCells.Clear();
		wordAnswers.Clear();
	}

	public List<WordAnswer> GetAnswers()
	{
		return wordAnswers;
	}

	public List<string> GetValidWords()
	{
		return levelInfo.validWords;
	}

	public LevelInfo<T> GetLevelInfo()
	{
		return levelInfo;
	}
}
