/// <summary>
/// What an answer needs of its cells; LetterCell is the one on the board.
/// </summary>
public interface ILetterCell
{
    bool IsShown { get; }

    ShowType GetShowType();
    string GetProgress();
    void TrySetProgress(string value, out ShowType showType);

    void Show();
    void SetShowAnswer();
    void Animate();
    void ShowHint();
    void ShowHintAnimate(bool isLast);
}
