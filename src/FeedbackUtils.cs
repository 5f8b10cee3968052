/*
 * Sends likes, dislikes and free-text feedback for a level as events through
 * PlatformUtils.ReportEvent.
 */
using System;

public class FeedbackUtils
{
    public static void Like(string level)
    {
        PlatformUtils.ReportEvent("feedback", level, "like");
    }

    public static void Dislike(string level)
    {
        PlatformUtils.ReportEvent("feedback", level, "dislike");
    }

    public static void Feedback(string level, string name, string content)
    {
        // Newlines become spaces, and "__" joins name and content into one label.
        PlatformUtils.ReportEvent("edit", level, name.Replace("\n"," ") + "__" + content.Replace("\n", " "));
    }
}
