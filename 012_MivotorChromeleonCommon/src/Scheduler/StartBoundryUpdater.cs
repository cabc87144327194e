using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger;
using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public static class StartBoundryUpdater
    {
        /// <summary>
        /// Moves StartBoundry forward to the next run after currentDateTime. Returns false for
        /// manual triggers, for weekly triggers with no selected day, and when the monthly search
        /// reaches an unselected month or finds no usable day. Otherwise it returns true.
        /// </summary>
        public static bool UpdateCyclicTrigger(TaskTrigger activeTrigger, DateTime currentDateTime)
        {
            // A start still in the future is left as it is.
            if (activeTrigger.StartBoundry > currentDateTime) //Update only cyclic triggers
            {
                return true;
            }


            if (activeTrigger.TriggerType == TriggerType.Manually)
            {
                return false;
            }

            if (activeTrigger.TriggerType == TriggerType.Hourly)
            {
                var hourlyTrigger = activeTrigger as Hourly;
                var hourInterval = hourlyTrigger.ScheduleType as ScheduleByHour;
                if (hourInterval.HoursInterval > 0)
                {
                    var difference = currentDateTime - activeTrigger.StartBoundry;
                    var hours = difference.TotalHours;
                    // A zero difference would give zero intervals and leave the start unchanged.
                    // Treating it as one hour pushes it one interval ahead.
                    if (hours == 0)
                        hours = 1; // if difference is 0, means that currdate and trigger date are equal. so initialize hours as 1                     
                    // Example: start 08:00, now 13:30, interval 2. Then 5.5 / 2 = 2.75 rounds up
                    // to 3, and the start becomes 08:00 + 6 h = 14:00.
                    var division = hours / hourInterval.HoursInterval;
                    var remainder = hours % hourInterval.HoursInterval;
                    var ceiling = remainder.Equals(0) == true ? division : (Math.Ceiling(division));
                    activeTrigger.StartBoundry = activeTrigger.StartBoundry.AddHours((int)(hourInterval.HoursInterval * ceiling));
                }
            }
            if (activeTrigger.TriggerType == TriggerType.Daily)
            {
                var dailyTrigger = activeTrigger as Daily;
                var days = dailyTrigger.ScheduleType as ScheduleByDay;
                if (days.DaysInterval > 0)
                {
                    var difference = currentDateTime - activeTrigger.StartBoundry;
                    var startdays = difference.TotalDays;
                    if (startdays == 0)
                        startdays = 1; // if difference is 0, means that currdate and trigger date are equal. so initialize days as 1                     
                    // Example: start Monday 06:00, now Thursday 12:00, interval 2. Then 3.25 / 2 =
                    // 1.625 rounds up to 2, and the start becomes Friday 06:00.
                    var division = startdays / days.DaysInterval;
                    var remainder = startdays % days.DaysInterval;
                    var ceiling = remainder.Equals(0) == true ? division : (Math.Ceiling(division));
                    activeTrigger.StartBoundry = activeTrigger.StartBoundry.AddDays((int)(days.DaysInterval * ceiling));
                }
            }
            if (activeTrigger.TriggerType == TriggerType.Weekly)
            {
                // The configured time of day is kept; only the date is searched for.
                var settingsTime = activeTrigger.StartBoundry.TimeOfDay;
                var weeklyTrigger = activeTrigger as Weekly;
                var weeklySchedule = weeklyTrigger.ScheduleType as ScheduleByWeek;
                // The invariant culture fixes the first day of the week, so week numbers do not
                // depend on the server locale.
                var currentCulture = System.Globalization.CultureInfo.InvariantCulture;
                var curWeekOfTheYear = GetWeekNumber(currentDateTime, currentCulture);
                var nextday = (currentDateTime.TimeOfDay > settingsTime) ? 1 : 0;//like if current=09-10,saved=09-09,then initialize nextday=1 otherwise 0
                DayOfWeek currentDayOfWeek = currentDateTime.AddDays(nextday).DayOfWeek;
                while (!weeklySchedule.DaysOfWeek.IsSelectedDay(currentDayOfWeek) && nextday < 8)//select next date from current date
                {
                    nextday++;
                    try
                    {
                        currentDayOfWeek = currentDateTime.AddDays(nextday).DayOfWeek;//read day of week of next date
                    }
                    catch (System.ArgumentException)//if date exceeds maximum
                    {
                    }
                }
                if (!weeklySchedule.DaysOfWeek.IsSelectedDay(currentDayOfWeek))
                {
                    return false;
                }
                var nextTime = currentDateTime.AddDays(nextday);
                var nextTimeWeek = GetWeekNumber(currentDateTime, currentCulture);
                var diffWeeks = nextTimeWeek - curWeekOfTheYear + 1; //Week 0 and Week1 is 1 week
                while (weeklySchedule.WeeksInterval > diffWeeks)//Check given weeks interval
                {
                    nextTime = nextTime.AddDays(7);//update 7 days interval
                    nextTimeWeek = GetWeekNumber(nextTime, currentCulture);
                    diffWeeks = nextTimeWeek - curWeekOfTheYear;
                }
                // The date is rebuilt from parts, so any fraction of a second in the configured
                // time is dropped.
                activeTrigger.StartBoundry = new DateTime(nextTime.Year, nextTime.Month, nextTime.Day, settingsTime.Hours, settingsTime.Minutes, settingsTime.Seconds);
            }
            if (activeTrigger.TriggerType == TriggerType.Monthly)
            {
                var monthlyTrigger = activeTrigger as Monthly;
                var settingsTime = activeTrigger.StartBoundry.TimeOfDay;
                int nextYear = activeTrigger.StartBoundry.Year;
                int nextMonth = activeTrigger.StartBoundry.Month;
                int nextDay = activeTrigger.StartBoundry.Day;
                var monthlyScheduler = monthlyTrigger.ScheduleType as ScheduleByMonth;
                var lastDay = monthlyScheduler.DaysOfMonth.IsSelectedDay("Last");
                // Each pass advances one month until the start is no longer before
                // currentDateTime.
                while (activeTrigger.StartBoundry < currentDateTime)
                {
                    // December wraps to January of the next year through the increment below.
                    if (nextMonth == 12)//Update monthes
                    {
                        nextYear++;
                        nextMonth = 0;
                    }
                    nextMonth++;
                    var currentMonth = GetMonthOfYear(nextMonth);
                    // An unselected month ends the search with false. StartBoundry keeps the value
                    // from the last completed pass.
                    if (!monthlyScheduler.MonthsOfYear.IsSelectedMonth(currentMonth))
                    {
                        return false;
                    }
                    var nextday = (currentDateTime.TimeOfDay > settingsTime) ? 1 : 0;//like if current=09-10,saved=09-09,then initialize nextday=1 otherwise 0
                    // The cap of 32 bounds the day search to about one month of candidates.
                    while (!monthlyScheduler.DaysOfMonth.IsSelectedDay(nextDay.ToString()) && nextday < 32)
                    {
                        nextday++;
                        try
                        {
                            nextDay = currentDateTime.AddDays(nextday).Day;
                        }
                        catch(System.ArgumentException)
                        {
                        }
                        
                    }
                    if (!monthlyScheduler.DaysOfMonth.IsSelectedDay(nextDay.ToString()))
                    {
                        // When no listed day matches, the "Last" option uses the month's final
                        // day.
                        if (lastDay == true)
                        {
                            nextDay = GetLastDayOfMonth(nextYear, nextMonth).Day;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    try
                    {
                        activeTrigger.StartBoundry = new DateTime(nextYear, nextMonth, nextDay, settingsTime.Hours, settingsTime.Minutes, settingsTime.Seconds);
                    }
                    catch(System.ArgumentException)
                    {
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Weeks are counted from DateTime.MinValue, not from New Year, so the difference of two week
        /// numbers stays right across the end of a year.
        /// </summary>
        private static int GetWeekNumber(DateTime currentDateTime, System.Globalization.CultureInfo currentCulture)
        {
            var daysIntoWeek = ((int)currentDateTime.DayOfWeek - (int)currentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            return (int)((currentDateTime.Ticks / TimeSpan.TicksPerDay - daysIntoWeek + 7) / 7);
        }

        /// <summary>
        /// The month is 1-based and indexes the enum values in ascending numeric order, so
        /// MonthOfYear must list January first.
        /// </summary>
        private static MonthOfYear GetMonthOfYear(int month)
        {
            Array months = Enum.GetValues(typeof(MonthOfYear));
            return (MonthOfYear)months.GetValue(month - 1);
        }

        /// <summary>
        /// For February of a leap year, this takes the first of March and steps back one day,
        /// giving the 29th.
        /// </summary>
        public static DateTime GetLastDayOfMonth(int iYear, int iMonth)
        {
            DateTime dtResult = new DateTime(iYear, iMonth, 1);
            dtResult = dtResult.AddMonths(1);
            dtResult = dtResult.AddDays(-dtResult.Day);
            return dtResult;
        }
    }
}
