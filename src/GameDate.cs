/*
 * Stores a calendar day as separate day, month and year numbers so it can be serialized, counts
 * whole days between two such dates, and formats them with three-letter month labels.
 */
using System;

[Serializable]
public class GameDate
{
    public int Day      = 0;
    public int Month    = 0;
    public int Year     = 0;

    public GameDate(DateTime _date)
    {
        this.Day        = _date.Day;
        this.Month      = _date.Month;
        this.Year       = _date.Year;
    }

    public static int DaysBetween(GameDate dayMonthTo, GameDate dayMonthFrom)
    {
        // A missing date, or year 0 as the field defaults give, returns -1 instead of building a
        // DateTime.
        if (dayMonthTo == null || dayMonthTo.Year == 0)
        {
            return -1;
        }
        if (dayMonthFrom == null || dayMonthFrom.Year == 0)
        {
            return -1;
        }
        DateTime    to      = new DateTime(dayMonthTo.Year,   dayMonthTo.Month,   dayMonthTo.Day);
        DateTime    from    = new DateTime(dayMonthFrom.Year, dayMonthFrom.Month, dayMonthFrom.Day);

        // Whole days from dayMonthFrom to dayMonthTo: the 10th as dayMonthTo and the 3rd of the
        // same month as dayMonthFrom gives 7, and swapping them gives -7.
        return (to - from).Days;
    }

    public string AsText
    {
        get
        {
            return $"{MonthText(Month)}-{Day}-{Year}";
        }
    }

    public string AsTextNoYear
    {
        get
        {
            // There is no separator here, so month 3, day 7 reads Mar7.
            return $"{MonthText(Month)}{Day}";
        }
    }

    public string MonthText(int month)
    {
        switch (month)
        {
            case 1: return "Jan";
            case 2: return "Feb";
            case 3: return "Mar";
            case 4: return "Apr";
            case 5: return "May";
            case 6: return "Jun";
            case 7: return "Jul";
            case 8: return "Aug";
            case 9: return "Sep";
            case 10: return "Oct";
            case 11: return "Nov";
            case 12: return "Dec";
        }
        // Any month outside 1 to 12, including the default 0, gives an empty label.
        return "";
    }
}
