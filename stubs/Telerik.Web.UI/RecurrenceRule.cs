// Stand-in for the commercial Telerik UI for ASP.NET AJAX control suite (Telerik.Web.UI), written
// from this code's callers (controls/module/calendarEvent.ascx.cs): only the members they call.
//
// A rule is kept as plain text, one iCalendar-style line each:
//   DTSTART:20240105T090000Z
//   DURATION:P0DT1H30M0S
//   RRULE:FREQ=WEEKLY;INTERVAL=2;COUNT=10          (or ;UNTIL=20240630T235959Z, or no end)
//   EXDATE:20240112T090000Z,20240119T090000Z        (only when there are exceptions)
// Times are written as given (no time zone conversion) and read back with DateTimeKind.Utc.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Keeps a rule as a frequency, an interval of at least 1, a range and a list of exception
    /// dates. ToString turns it into text, and TryParse reads that text back: it takes the lines in
    /// any order, builds the rule from the RRULE line, and then adds the start, duration and
    /// exceptions. Any line name, RRULE part or date not in the shape ToString writes makes
    /// TryParse fail, so parts Telerik's rules support, such as BYDAY weekdays, are not read. A
    /// rule with both COUNT and UNTIL is also refused.
    /// </summary>
    internal enum RecurrenceFrequency
    {
        Daily,
        Weekly,
        Monthly,
        Yearly
    }

    /// <summary>When a recurring event starts, how long each occurrence lasts, and when the series ends.</summary>
    public class RecurrenceRange
    {
        public DateTime Start { get; set; }
        public TimeSpan EventDuration { get; set; }

        // The series' end: a number of occurrences, a last date, or neither (no end).
        internal int? MaxOccurrences { get; set; }
        internal DateTime? RecursUntil { get; set; }
    }

    /// <summary>A daily, weekly, monthly or yearly repetition of an event, with its exceptions.</summary>
    public class RecurrenceRule
    {
        private const string DateFormat = "yyyyMMdd'T'HHmmss'Z'";

        private readonly RecurrenceRange range = new RecurrenceRange();
        private readonly List<DateTime> exceptions = new List<DateTime>();

        internal RecurrenceRule(RecurrenceFrequency frequency, int interval)
        {
            Frequency = frequency;
            Interval = interval < 1 ? 1 : interval;
        }

        internal RecurrenceFrequency Frequency { get; private set; }
        internal int Interval { get; private set; }

        public RecurrenceRange Range
        {
            get { return range; }
        }

        /// <summary>Start times of occurrences that are left out of the series.</summary>
        public IList<DateTime> Exceptions
        {
            get { return exceptions; }
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.Append("DTSTART:").Append(FormatDate(range.Start)).Append("\r\n");
            text.Append("DURATION:").Append(FormatDuration(range.EventDuration)).Append("\r\n");
            text.Append("RRULE:FREQ=").Append(Frequency.ToString().ToUpperInvariant())
                .Append(";INTERVAL=").Append(Interval.ToString(CultureInfo.InvariantCulture));
            if (range.MaxOccurrences.HasValue)
                text.Append(";COUNT=").Append(range.MaxOccurrences.Value.ToString(CultureInfo.InvariantCulture));
            else if (range.RecursUntil.HasValue)
                text.Append(";UNTIL=").Append(FormatDate(range.RecursUntil.Value));
            text.Append("\r\n");
            if (exceptions.Count > 0)
            {
                List<string> dates = new List<string>();
                foreach (DateTime exception in exceptions)
                    dates.Add(FormatDate(exception));
                text.Append("EXDATE:").Append(string.Join(",", dates.ToArray())).Append("\r\n");
            }
            return text.ToString();
        }

        /// <summary>Reads the text written by ToString. False (and a null rule) when it is not a rule.</summary>
        public static bool TryParse(string input, out RecurrenceRule rule)
        {
            rule = null;
            if (string.IsNullOrEmpty(input)) return false;

            DateTime start = DateTime.MinValue;
            TimeSpan duration = TimeSpan.Zero;
            RecurrenceRule parsed = null;
            List<DateTime> exceptionDates = new List<DateTime>();

            foreach (string rawLine in input.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string line = rawLine.Trim();
                if (line.Length == 0) continue;
                int colon = line.IndexOf(':');
                if (colon < 0) return false;
                string name = line.Substring(0, colon).Trim().ToUpperInvariant();
                string value = line.Substring(colon + 1).Trim();

                switch (name)
                {
                    case "DTSTART":
                        if (!TryParseDate(value, out start)) return false;
                        break;
                    case "DURATION":
                        if (!TryParseDuration(value, out duration)) return false;
                        break;
                    case "RRULE":
                        parsed = ParseRRule(value);
                        if (parsed == null) return false;
                        break;
                    case "EXDATE":
                        foreach (string part in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            DateTime date;
                            if (!TryParseDate(part.Trim(), out date)) return false;
                            exceptionDates.Add(date);
                        }
                        break;
                    default:
                        return false;
                }
            }

            if (parsed == null) return false;
            parsed.range.Start = start;
            parsed.range.EventDuration = duration;
            parsed.exceptions.AddRange(exceptionDates);
            rule = parsed;
            return true;
        }

        // FREQ=...;INTERVAL=n[;COUNT=n|;UNTIL=date]
        private static RecurrenceRule ParseRRule(string value)
        {
            RecurrenceFrequency? frequency = null;
            int interval = 1;
            int? count = null;
            DateTime? until = null;

            foreach (string part in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = part.IndexOf('=');
                if (equals < 0) return null;
                string key = part.Substring(0, equals).Trim().ToUpperInvariant();
                string val = part.Substring(equals + 1).Trim();
                switch (key)
                {
                    case "FREQ":
                        switch (val.ToUpperInvariant())
                        {
                            case "DAILY": frequency = RecurrenceFrequency.Daily; break;
                            case "WEEKLY": frequency = RecurrenceFrequency.Weekly; break;
                            case "MONTHLY": frequency = RecurrenceFrequency.Monthly; break;
                            case "YEARLY": frequency = RecurrenceFrequency.Yearly; break;
                            default: return null;
                        }
                        break;
                    case "INTERVAL":
                        if (!int.TryParse(val, NumberStyles.None, CultureInfo.InvariantCulture, out interval) || interval < 1) return null;
                        break;
                    case "COUNT":
                        int c;
                        if (!int.TryParse(val, NumberStyles.None, CultureInfo.InvariantCulture, out c) || c < 1) return null;
                        count = c;
                        break;
                    case "UNTIL":
                        DateTime u;
                        if (!TryParseDate(val, out u)) return null;
                        until = u;
                        break;
                    default:
                        return null;
                }
            }

            if (!frequency.HasValue || (count.HasValue && until.HasValue)) return null;
            RecurrenceRule rule = new RecurrenceRule(frequency.Value, interval);
            rule.range.MaxOccurrences = count;
            rule.range.RecursUntil = until;
            return rule;
        }

        private static string FormatDate(DateTime date)
        {
            return date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        private static bool TryParseDate(string text, out DateTime date)
        {
            bool ok = DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
            if (ok) date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
            return ok;
        }

        // ISO 8601 / iCalendar duration: [-]P{days}DT{hours}H{minutes}M{seconds}S
        private static string FormatDuration(TimeSpan duration)
        {
            string sign = duration < TimeSpan.Zero ? "-" : "";
            TimeSpan d = duration.Duration();
            return string.Format(CultureInfo.InvariantCulture, "{0}P{1}DT{2}H{3}M{4}S",
                sign, d.Days, d.Hours, d.Minutes, d.Seconds);
        }

        private static readonly Regex DurationPattern = new Regex(
            @"^(?<sign>[+-])?P(?:(?<w>\d+)W)?(?:(?<d>\d+)D)?(?:T(?:(?<h>\d+)H)?(?:(?<m>\d+)M)?(?:(?<s>\d+)S)?)?$",
            RegexOptions.CultureInvariant);

        private static bool TryParseDuration(string text, out TimeSpan duration)
        {
            duration = TimeSpan.Zero;
            Match match = DurationPattern.Match(text.ToUpperInvariant());
            if (!match.Success) return false;
            long seconds = Part(match, "w") * 7 * 86400 + Part(match, "d") * 86400
                           + Part(match, "h") * 3600 + Part(match, "m") * 60 + Part(match, "s");
            duration = TimeSpan.FromSeconds(match.Groups["sign"].Value == "-" ? -seconds : seconds);
            return true;
        }

        private static long Part(Match match, string group)
        {
            Group g = match.Groups[group];
            return g.Success ? long.Parse(g.Value, CultureInfo.InvariantCulture) : 0;
        }
    }
}
