/*
 * Formats countdown TimeSpans as short clock-style or unit-labelled text.
 */
using System;

namespace DraviBex.SharedLogic.Utils
{
  public static class TimeSpanUtils
  {
    public static string ToPrettyStringWithSeconds(this TimeSpan timeToRefill)
    {
      // Uses TotalHours, so days fold into hours: 1 day 2 h 3 m 4 s gives "26:03:04", while 5 m 9
      // s gives "05:09".
      if (timeToRefill.TotalHours >= 1)
      {
        return string.Format("{0}:{1:D2}:{2:D2}",
          (int)timeToRefill.TotalHours,
          timeToRefill.Minutes,
          timeToRefill.Seconds);
      }

      return string.Format("{0:D2}:{1:D2}",
        timeToRefill.Minutes,
        timeToRefill.Seconds);
    }

    /// <summary>
    /// Shows at most two units, starting at the largest non-zero one: 90 seconds gives "1M:30S",
    /// and a zero span gives "0S".
    /// </summary>
    public static string ToDaysPrettyString(this TimeSpan timeToRefill)
    {
      if (timeToRefill.Days > 0)
      {
        return string.Format("{0}D {1:D2}H:{2:D2}M",
          timeToRefill.Days,
          timeToRefill.Hours,
          timeToRefill.Minutes);
      }
      if (timeToRefill.Hours > 0)
      {
        return string.Format("{0}H:{1:D2}M",
          timeToRefill.Hours,
          timeToRefill.Minutes);
      }
      if (timeToRefill.Minutes > 0)
      {
        return string.Format("{0}M:{1:D2}S",
          timeToRefill.Minutes,
          timeToRefill.Seconds);
      }
      return string.Format("{0}S",
          timeToRefill.Seconds);
    }
  }
}
