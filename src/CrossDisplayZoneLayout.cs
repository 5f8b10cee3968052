/*
 * Lays out a crossword grid inside a parent RectTransform. The constructor allocates a numY by
 * numX cell grid. SetParent must be called before BuildAnswers, which picks a square cell size,
 * takes pooled cells for each answer's letters and wraps each answer in a WordAnswer. Layout then
 * positions the cells, and Recycle returns them to the pool and clears the answers.
 * PlayAppearAnimation runs its callback at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrossDisplayZoneLayout : IDisplayZoneLayout<CrossAnswerInfo>
{
	public const float MAX_CELL_SIZE = 198f;

	/// <summary>
	/// The gap is a fraction of the cell size. The 1.06 factor used below is 1 plus this gap, so
	/// the two must change together.
	/// </summary>
	public const float CELL_GAP = 0.06f;

	protected CrossLevelInfo levelInfo;

	protected RectTransform parentTransform;

	private float cellSize;

	private float startFromX;

	private float startFromY;

	private LetterCell[,] wordCells;

	private List<WordAnswer> wordAnswers;

	public bool HasHangman
	{
		get;
		private set;
	}

	public CrossDisplayZoneLayout(CrossLevelInfo info)
	{
		levelInfo = info;
		HasHangman = false;
		wordCells = new LetterCell[levelInfo.numY, levelInfo.numX];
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

	public void BuildAnswers()
	{
		// The width has to fit numX cells and numX - 1 gaps. Example: width 600 and numX 5 give
		// 600 / 5.24 ≈ 114.5.
		cellSize = parentTransform.rect.width / (levelInfo.numX + (levelInfo.numX - 1) * CELL_GAP);
		float heightCellSize = Mathf.Min(parentTransform.rect.height / (levelInfo.numY + (levelInfo.numY - 1) * CELL_GAP), MAX_CELL_SIZE);
		// Taking the smaller size keeps cells square and fitting both ways. Since the height-based
		// size is capped at 198, the final size never exceeds 198.
		if (heightCellSize < cellSize)
		{
			cellSize = heightCellSize;
		}
		// This centers the grid horizontally. Example: width 600, cell 114.5 and step ≈ 121.4 give
		// (600 − 485.6) / 2 ≈ 57.2, which is half a cell.
		startFromX = (parentTransform.rect.width - 1.06f * cellSize * (levelInfo.numX - 1)) * 0.5f;
		// The result is negative because rows are placed downward; Layout subtracts j * step from
		// it.
		startFromY = (1.06f * cellSize * (levelInfo.numY - 1) - parentTransform.rect.height) * 0.5f;
		foreach (KeyValuePair<string, CrossAnswerInfo> answerInfo in levelInfo.answerInfos)
		{
			CrossAnswerInfo answer = answerInfo.Value;
			int numLetters = answer.NumLetters;
			WordAnswer wordAnswer = new WordAnswer();
			int stepX = 0;
			int stepY = 0;
			if (answer.direction == Direction.Horizontal)
			{
				stepX = 1;
			}
			else
			{
				stepY = 1;
			}
			List<LetterCell> list = new List<LetterCell>();
			for (int i = 0; i < numLetters; i++)
			{
				int x = answer.posX + i * stepX;
				int y = answer.posY + i * stepY;
				// Cells are indexed [row, column]. Where answers cross, the existing cell is
				// shared, and its letter info comes from whichever answer reached it first.
				LetterCell letterCell = wordCells[y, x];
				if (null == letterCell)
				{
					letterCell = MonoUtil.instance.cellPooler.Get();
					letterCell.SetInfo(answer.letterInfos[i], levelInfo.unkownChar, levelInfo.isHideChar);
					letterCell.myRectTransform.SetParent(parentTransform, worldPositionStays: false);
					letterCell.myRectTransform.sizeDelta = new Vector2(cellSize, cellSize);
					wordCells[y, x] = letterCell;
				}
				list.Add(letterCell);
			}
			wordAnswer.SetData(answer, list.ConvertAll<ILetterCell>((LetterCell cell) => cell));
			wordAnswers.Add(wordAnswer);
		}
	}

	public void Layout()
	{
		float step = 1.06f * cellSize;
		for (int i = 0; i < levelInfo.numX; i++)
		{
			for (int j = 0; j < levelInfo.numY; j++)
			{
				if (null != wordCells[j, i])
				{
					// Column i moves right by one step and row j moves down by one step.
					wordCells[j, i].myRectTransform.anchoredPosition = new Vector2(startFromX + i * step, startFromY - j * step);
				}
			}
		}
	}

	public void Recycle()
	{
		for (int i = 0; i < levelInfo.numX; i++)
		{
			for (int j = 0; j < levelInfo.numY; j++)
			{
				if (null != wordCells[j, i])
				{
					MonoUtil.instance.cellPooler.Put(wordCells[j, i]);
					// The slot is cleared so a second Recycle cannot return the same cell to the
					// pool twice.
					wordCells[j, i] = null;
				}
			}
		}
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

	public LevelInfo<CrossAnswerInfo> GetLevelInfo()
	{
		return levelInfo;
	}
}
