using System;
using System.Collections.Generic;

/// <summary>
/// Counters per level ordinal, kept for levels played after initUnlockedLevelOrdinal and saved by
/// LevelRecordController.
/// </summary>
[Serializable]
public class LevelRecordDataFormat
{
    [Serializable]
    public class RecordItem
    {
        public int levelOrdinal;
        // 检查次数
        public int numOfOperations;
        public int misses;
        public int hints;
        // 鼓励词次数
        public int numOfYes;
        public int numOfGreat;
        public int numOfAwesome;
        public int numOfAmazing;
        public int numOfYouMadeIt;
    }

    public List<RecordItem> levelRecords = new List<RecordItem>();
    public int initUnlockedLevelOrdinal;

    public List<RecordItem> FindItems(int minLevelOrdinal, int maxLevelOrdinal)
    {
        return this.levelRecords.FindAll(x => x.levelOrdinal >= minLevelOrdinal && x.levelOrdinal <= maxLevelOrdinal);
    }
}
