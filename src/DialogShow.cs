/// <summary>
/// What DialogController does with the dialog already showing when a new one opens.
/// </summary>
public enum DialogShow
{
    DONT_SHOW_IF_OTHERS_SHOWING,
    REPLACE_CURRENT,
    STACK,
    OVER_CURRRENT,
    SHOW_PREVIOUS
}
