/// <summary>
/// What occupies a cell of the snake board.
/// </summary>
public enum GameCellType
{
    Empty,
    Answer,
    Barrier,
    Food,
    Bar
}
