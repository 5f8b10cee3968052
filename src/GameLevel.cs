/*
 * Plain level data: start length, answer count and rows of cells.
 */
using System.Collections.Generic;

public class GameLevel
{
    public int InitLength { get; set; }
    public int AnswerCount { get; set; }
    public List<GameLine> Lines { get; set; }
}
