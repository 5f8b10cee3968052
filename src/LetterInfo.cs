/// <summary>
/// Pairs a letter with its level bonus type; SetBonusType maps 1 to Letter, 2 to Star and any other
/// value to None.
/// </summary>
public class LetterInfo
{
	// 字母
	public char letterChar;
	public string letter
	{
		get {
			return letterChar.ToString();
		}
	}

	// 关卡中的特殊item类型
	public BonusType bonusType;

    public void SetBonusType(int value)
    {
        switch (value)
        {
            case 1:
                bonusType = BonusType.Letter;
                break;
            case 2:
                bonusType = BonusType.Star;
                break;
            default:
                bonusType = BonusType.None;
                break;
        }
    }
}
