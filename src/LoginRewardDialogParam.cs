/// <summary>
/// Holds the normalDiamond amount and from string passed to a login reward dialog.
/// </summary>
public class LoginRewardDialogParam : IDialogParam
{
	public int normalDiamond;

	public string from;
}
