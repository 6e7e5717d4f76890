/*
 * Fills a checkable list with one entry for each calendar of every node that has a calendar
 * service, and pre-checks the entries whose email and calendar ID pair is already enabled. After
 * the dialog closes, the checked entries are read back as email and ID pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Jallavik.Client.GoogleConnector
{
    /// <summary>
    /// Lets the user choose the calendars, of every signed-in account, whose events are used.
    /// </summary>
    internal partial class CalendarPicker : Form
    {
        private class CalendarItem
        {
            public string Email;
            public string Id;
            public string Summary;

            public override string ToString()
            {
                return Email + ": " + Summary;
            }
        }

        public CalendarPicker(List<SearchNode> nodes, List<Tuple<string, string>> enabledCalendars)
        {
            InitializeComponent();
            Text = Translations.IDS_GOOGLE_CALENDARPICKER_TITLE;
            infolabel.Text = Translations.IDS_GOOGLE_CALENDARPICKER_TEXT;
            ID_CANCEL.Text = Translations.ID_CANCEL;

            // GetCalendarSvc is called twice per node, once in the filter and once for the loop;
            // nodes where it returns null are skipped.
            foreach (var node in nodes.Where(x => x.GetCalendarSvc() != null))
            {
                foreach (var calendar in node.GetCalendarSvc().GetCalendars())
                {
                    // SummaryOverride wins over Summary when it is not null; ToString then shows
                    // the entry as email, colon and summary, for example "a@x: Work".
                    var item = new CalendarItem { Email = node._email, Id = calendar.Id, Summary = calendar.SummaryOverride ?? calendar.Summary };
                    // Pre-checking needs both email and ID to match, so the same calendar ID under
                    // another account stays unchecked.
                    calendars.Items.Add(item, enabledCalendars.Any(x => x.Item1 == item.Email && x.Item2 == item.Id));
                }
            }
        }

        public IEnumerable<Tuple<string, string>> GetSelectedItems()
        {
            // Returns a lazy query over CheckedItems, so enumerating it later reflects the check
            // state at that time.
            return calendars.CheckedItems.Cast<CalendarItem>().Select(x => new Tuple<string, string>(x.Email, x.Id));
        }
    }
}
