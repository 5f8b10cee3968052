/// <summary>
/// Marks the objects handed to Dialog.SetDialogParam; each dialog casts to its own type.
/// </summary>
public interface IDialogParam
{
}
