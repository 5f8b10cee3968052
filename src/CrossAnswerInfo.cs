/// <summary>
/// Answer placed on a grid: a direction plus a start cell whose coordinates stay -1 until set.
/// </summary>
public class CrossAnswerInfo : AnswerInfo
{
	public Direction direction;
	public int posX = -1;
	public int posY = -1;
}
