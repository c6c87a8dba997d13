using System;

public class DailyOfMonthData
{
    public int year;
    public int month;
    // One per day of the month: 0 not won, 1 won on a later day, 2 won on the day itself.
    public int[] crowns;
    public int count;
    public int cup;

    // For JSON.
    public DailyOfMonthData()
    {
    }

    public DailyOfMonthData(int year, int month)
    {
        this.year = year;
        this.month = month;
        crowns = new int[DateTime.DaysInMonth(year, month)];
    }
}
