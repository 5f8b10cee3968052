/*
 * Converts second counts into dates and display strings. baseDateTime is the Unix epoch with
 * unspecified DateTimeKind. The formatters show a day count once the span reaches a whole day, and
 * otherwise a zero-padded clock.
 */
using System.Text;
using System;

public static class DateTimeUtil
{
    private static DateTime baseDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0);

    public static System.DateTime GetDateTimeSince(float timeOffsetInSeconds)
    {
        return baseDateTime.AddSeconds(timeOffsetInSeconds);
    }

    public static string FormatTime(double time)
    {
        TimeSpan ts = TimeSpan.FromSeconds(time);
        // Truncated, so 86399 seconds still prints 23:59:59 while 86400 prints "1 day left".
        int days = (int)ts.TotalDays;
        if (days > 1)
        {
            return string.Format("{0} days left", days);
        }
        else if (days == 1)
        {
            return string.Format("{0} day left", days);
        }
        else
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)(time / 60 / 60 % 24), (int)(time / 60 % 60), (int)(time % 60));
        }
    }

    public static string FormatShortTime(double time)
    {
        TimeSpan ts = TimeSpan.FromSeconds(time);
        int days = (int)ts.TotalDays;
        if (days > 1)
        {
            return string.Format("{0} days left", days);
        }
        else if (days == 1)
        {
            return string.Format("{0} day left", days);
        }
        else
        {
            return string.Format("{0:D2}:{1:D2}", (int)(time / 60 / 60 % 24), (int)(time / 60 % 60));
        }
    }

    public static string FormatStandardTime(double time)
    {
        StringBuilder sb = new StringBuilder();

        TimeSpan ts = TimeSpan.FromSeconds(time);

        // ts.Hours is only the hour-of-day part, so 90000 seconds prints 01:00:00, while 125
        // seconds prints 02:05 with no hour field.
        if (ts.TotalHours >= 1)
        {
            sb.Append(string.Format("{0:D2}:", ts.Hours));
        }

        sb.Append(string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds));

        return sb.ToString();
    }
}
