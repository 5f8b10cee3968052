/// <summary>
/// Dialog parameter carrying an optional From string, null by default.
/// </summary>
public class DialogBaseParam : IDialogParam
{
	public DialogBaseParam(string from = null)
	{
		From = from;
	}

	public string From
	{
		get;
		protected set;
	}
}
