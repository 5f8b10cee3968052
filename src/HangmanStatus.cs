/// <summary>
/// The hangman's state: still hanging, or ended in success or failure.
/// </summary>
public enum HangmanStatus
{
    Hanging,
    Success,
    Failure
}
