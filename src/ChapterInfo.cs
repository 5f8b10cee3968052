/*
 * Holds a chapter's id, name and a list of level entries addressed by 1-based level numbers. A
 * declared level count of zero or more overrides the list size in NumLevels, while the validity
 * and last-level checks always use the list size.
 */
using System.Collections.Generic;

public class ChapterInfo<T>
{
	public ChapterInfo(string id, string name, int numLevels = -1)
	{
		levels = new List<T>();
		Reset(id, name, numLevels);
	}

	public string ID { get; private set; }
	public string Name { get; private set; }
	public List<T> Levels { get { return levels; } }
	/// <summary>
	/// Example: built with the default -1 and holding 3 entries, NumLevels is 3; built with 10, it
	/// reports 10 whatever the list holds.
	/// </summary>
	public int NumLevels { get { return numLevels >= 0 ? numLevels : levels.Count; } }

	public void Reset(string id, string name, int numLevels)
	{
		ID = id;
		Name = name;
		this.numLevels = numLevels;
	}

	public void AddLevelInfo(T levelInfo)
	{
		levels.Add(levelInfo);
	}

	public void SetLevelInfo(int level, T levelInfo)
	{
		if (level <= NumLevels)
		{
			levels[level - 1] = levelInfo;
		}
	}

	public T GetLevelInfo(int level)
	{
		return levels != null && levels.Count > (level - 1) ? levels[level - 1] : default(T);
	}

	public bool IsVaildLevel(int level)
	{
		if (level > 0 && level <= levels.Count)
		{
			return true;
		}
		return false;
	}

	public bool IsLastLevel(int level)
	{
		return level == levels.Count;
	}

	public void Clear()
	{
		levels.Clear();
	}

	public bool ExistLevelInfo(int level)
	{
		return (level - 1) < levels.Count && null != levels[level - 1];
	}

	private List<T> levels;
	private int numLevels;
}
