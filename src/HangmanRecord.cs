/*
 * Converts per-level challenge records to and from one string: records are joined with '-' and
 * each record's fields with ','. A record is written as level, remaining tries, everSuccess and
 * hasReceivedBonus. For example, level 10 with 2 tries left, ever succeeded and no bonus becomes
 * "10,2,True,False". Parsing also accepts the older three-field form.
 */
using System.Text;
using System.Collections.Generic;

/**
 * 记录玩家的广告挑战次数
 * 用于记录玩家每一关的广告挑战次数、及是否挑战成找到单词（针对红包）
 */
public class HangmanRecord
{
    // 关卡，显示从1开始。如得关卡编号为10
    public int levelOrdinal;

    public int remainingTryCount = -1;
    // 是否曾经（历史上）挑战成功，注意，即使挑战未成功，该值也可能为true
    public bool everSuccess;
    // 本关之前是否已经发过红包
    public bool hasReceivedBonus;

    /** 多条挑战记录的格式转化 */

    // 将挑战记录转为字符串（多条记录以-连接）
    public static string FormatRecords(List<HangmanRecord> records)
    {
        StringBuilder builder = new StringBuilder();
        int size = records.Count;
        for (int i = 0; i < size; i++)
        {
            builder.Append(records[i].FormatString());
            // The separator goes only between records, never after the last.
            if (i + 1 < size)
            {
                builder.Append('-');
            }
        }
        return builder.ToString();
    }

    // 将字符串解析为挑战记录（多条记录以-分隔）
    public static List<HangmanRecord> ParseRecords(string template)
    {
        List<HangmanRecord> records = new List<HangmanRecord>();
        // A null or empty string gives an empty list.
        if(!string.IsNullOrEmpty(template))
        {
            string[] itemTemplates = template.Split('-');
            foreach(string itemTemplate in itemTemplates)
            {
                HangmanRecord record = new HangmanRecord();
                record.ParseFrom(itemTemplate);
                records.Add(record);
            }
        }
        return records;
    }

    /** 单个挑战记录的格式转化，格式：level,remaining,everSuccess，
     * 注意，格式发生了变化，必须保证同时兼容新格式和旧格式 */

    public string FormatString()
    {
        return string.Format("{0},{1},{2},{3}",
            levelOrdinal,
            /** 旧格式 */
            remainingTryCount,
            everSuccess,
            /** 新格式：添加了hasReceivedBonus字段 */
            hasReceivedBonus);
    }
    public void ParseFrom(string template)
    {
        // The first two fields go through Convert.ToInt32 and throw when not numeric. An
        // unparsable third field becomes false, and a missing or unparsable fourth leaves
        // hasReceivedBonus false.
        string[] fields = template.Split(',');
        // level始终在第一位
        levelOrdinal = System.Convert.ToInt32(fields[0]);
        /** 旧格式 */
        remainingTryCount = System.Convert.ToInt32(fields[1]);
        if (!bool.TryParse(fields[2], out everSuccess))
        {
            everSuccess = false;
        }
        /** 新格式 */
        if(fields.Length < 4 || !bool.TryParse(fields[3], out hasReceivedBonus))
        {
            hasReceivedBonus = false;
        }
    }
}
