/// <summary>
/// Dialog parameter that carries a source string; HOME and MAIN are shared instances for the "home"
/// and "main" sources.
/// </summary>
public class WordCollectionDialogParam : IDialogParam {

    public static readonly WordCollectionDialogParam HOME = new WordCollectionDialogParam("home");
    public static readonly WordCollectionDialogParam MAIN = new WordCollectionDialogParam("main");

    public WordCollectionDialogParam(string source) {
        Source = source;
    }

    public string Source { get; private set; }
}
