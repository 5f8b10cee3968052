/// <summary>
/// One row of a level, stored as an array of cells.
/// </summary>
public class GameLine
{
    public GameCell[] Cells { get; set; }
}
