// Stand-in for the commercial Telerik UI for ASP.NET AJAX control suite (Telerik.Web.UI), written
// from this code's callers (controls/module/calendarEvent.ascx.cs): only the members they call.
//
// The user picks no recurrence or a daily/weekly/monthly/yearly repetition, its interval, and its
// end (none, after a number of occurrences, or by a date). The child controls keep the choice across
// postbacks (view state and posted values).
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Builds its inputs as an HTML select, number and date fields, and the RecurrenceRule getter
    /// reads a new rule from their current values on each call. A bad or missing interval becomes
    /// 1, and a bad count or date becomes no end, rather than an error. The getter leaves the
    /// rule's start and duration at their defaults (DateTime.MinValue and zero). Unlike Telerik's
    /// editor, it offers no hourly repetition and no choice of weekdays or days of the month.
    /// </summary>
    public class RadSchedulerRecurrenceEditor : CompositeControl
    {
        private const string UntilFormat = "yyyy-MM-dd"; // what a browser's date input posts

        private HtmlSelect frequency;
        private HtmlInputText interval;
        private HtmlSelect end;
        private HtmlInputText count;
        private HtmlInputText until;

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>The chosen rule, or null for no recurrence. Setting it shows a saved rule.</summary>
        public RecurrenceRule RecurrenceRule
        {
            get
            {
                EnsureChildControls();
                RecurrenceFrequency freq;
                switch (SelectedValue(frequency))
                {
                    case "DAILY": freq = RecurrenceFrequency.Daily; break;
                    case "WEEKLY": freq = RecurrenceFrequency.Weekly; break;
                    case "MONTHLY": freq = RecurrenceFrequency.Monthly; break;
                    case "YEARLY": freq = RecurrenceFrequency.Yearly; break;
                    default: return null;
                }

                int every;
                if (!int.TryParse(interval.Value, NumberStyles.None, CultureInfo.InvariantCulture, out every) || every < 1)
                    every = 1;
                RecurrenceRule rule = new RecurrenceRule(freq, every);

                string endKind = SelectedValue(end);
                if (endKind == "COUNT")
                {
                    int n;
                    if (int.TryParse(count.Value, NumberStyles.None, CultureInfo.InvariantCulture, out n) && n > 0)
                        rule.Range.MaxOccurrences = n;
                }
                else if (endKind == "UNTIL")
                {
                    DateTime date;
                    if (DateTime.TryParseExact(until.Value, UntilFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        // the whole last day is in the series
                        rule.Range.RecursUntil = DateTime.SpecifyKind(date.Date.AddDays(1).AddSeconds(-1), DateTimeKind.Utc);
                }
                return rule;
            }
            set
            {
                EnsureChildControls();
                frequency.Value = "";
                end.Value = "";
                interval.Value = "1";
                count.Value = "";
                until.Value = "";
                if (value == null) return;

                frequency.Value = value.Frequency.ToString().ToUpperInvariant();
                interval.Value = value.Interval.ToString(CultureInfo.InvariantCulture);
                if (value.Range.MaxOccurrences.HasValue)
                {
                    end.Value = "COUNT";
                    count.Value = value.Range.MaxOccurrences.Value.ToString(CultureInfo.InvariantCulture);
                }
                else if (value.Range.RecursUntil.HasValue)
                {
                    end.Value = "UNTIL";
                    until.Value = value.Range.RecursUntil.Value.Date.ToString(UntilFormat, CultureInfo.InvariantCulture);
                }
            }
        }

        private static string SelectedValue(HtmlSelect select)
        {
            foreach (ListItem item in select.Items)
                if (item.Selected) return item.Value;
            return "";
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();

            frequency = new HtmlSelect { ID = "Frequency" };
            frequency.Items.Add(new ListItem("No recurrence", ""));
            frequency.Items.Add(new ListItem("Daily", "DAILY"));
            frequency.Items.Add(new ListItem("Weekly", "WEEKLY"));
            frequency.Items.Add(new ListItem("Monthly", "MONTHLY"));
            frequency.Items.Add(new ListItem("Yearly", "YEARLY"));

            interval = new HtmlInputText("number") { ID = "Interval", Value = "1" };
            interval.Attributes["min"] = "1";

            end = new HtmlSelect { ID = "End" };
            end.Items.Add(new ListItem("No end date", ""));
            end.Items.Add(new ListItem("End after (occurrences)", "COUNT"));
            end.Items.Add(new ListItem("End by (date)", "UNTIL"));

            count = new HtmlInputText("number") { ID = "Count" };
            count.Attributes["min"] = "1";

            until = new HtmlInputText("date") { ID = "Until" };

            Controls.Add(new LiteralControl("<label>Repeat</label> "));
            Controls.Add(frequency);
            Controls.Add(new LiteralControl(" <label>every</label> "));
            Controls.Add(interval);
            Controls.Add(new LiteralControl(" <label>End</label> "));
            Controls.Add(end);
            Controls.Add(new LiteralControl(" "));
            Controls.Add(count);
            Controls.Add(new LiteralControl(" "));
            Controls.Add(until);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            EnsureChildControls();
            frequency.Disabled = !Enabled;
            end.Disabled = !Enabled;
            interval.Disabled = !Enabled;
            count.Disabled = !Enabled;
            until.Disabled = !Enabled;
        }
    }
}
