// Stand-in for Outlook as the program that loads the add-in: builds the in-memory Outlook, starts
// ThisAddIn through the VSTO stand-in in the order Outlook and VSTO use, opens the add-in's ribbons
// for the explorer and for each inspector, and carries out typed commands on the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using VelbeNia;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace OutlookHost
{
    public class Host : IServiceProvider
    {
        private readonly ApplicationClass application = new ApplicationClass();
        private readonly Dictionary<object, List<RibbonBase>> ribbons = new Dictionary<object, List<RibbonBase>>();
        private readonly List<Type> inspectorRibbonTypes = new List<Type>();
        private SynchronizationContext context;
        private Explorer explorer;
        private ThisAddIn addIn;

        public Application Application
        {
            get { return application; }
        }

        public ThisAddIn AddIn
        {
            get { return addIn; }
        }

        /// <summary>
        /// The open ribbons of each window (the explorer, the inspectors).
        /// </summary>
        public IDictionary<object, List<RibbonBase>> Ribbons
        {
            get { return ribbons; }
        }

        /// <summary>
        /// Starts Outlook and the add-in on the calling thread, which then runs the message loop.
        /// </summary>
        public static Host Start()
        {
            Host host = new Host();
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            host.context = SynchronizationContext.Current;
            // The explorer opens on the calendar folder, whereas Outlook by default starts on the
            // Inbox.
            host.explorer = host.application.Explorers.Add(host.application.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar));
            host.addIn = new ThisAddIn(new Factory(), host);
            host.addIn.HostInitialize();
            foreach (Type type in OutlookAddInBase.RibbonTypes(typeof(ThisAddIn).Assembly))
            {
                RibbonBase ribbon = (RibbonBase)Activator.CreateInstance(type);
                if (ribbon.RibbonType == "Microsoft.Outlook.Explorer")
                {
                    host.OpenRibbon(ribbon, host.explorer);
                }
                else
                {
                    host.inspectorRibbonTypes.Add(type);
                    ribbon.Dispose();
                }
            }
            host.addIn.HostFinishInitialization();
            host.application.Inspectors.NewInspector += host.Inspectors_NewInspector;
            return host;
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(Application) ? application : null;
        }

        /// <summary>
        /// Carries out one command on the UI thread and answers it.
        /// </summary>
        public string Send(string line)
        {
            string answer = null;
            context.Send(s => answer = Execute(line), null);
            return answer;
        }

        private void OpenRibbon(RibbonBase ribbon, object window)
        {
            if (!ribbons.ContainsKey(window))
                ribbons[window] = new List<RibbonBase>();
            ribbons[window].Add(ribbon);
            RibbonHost.Open(ribbon, window);
        }

        private void CloseRibbons(object window)
        {
            if (!ribbons.ContainsKey(window))
                return;
            foreach (RibbonBase ribbon in ribbons[window])
                RibbonHost.Close(ribbon);
            ribbons.Remove(window);
        }

        private void Inspectors_NewInspector(Inspector inspector)
        {
            ((InspectorEvents_10_Event)inspector).Close += () => CloseRibbons(inspector);
            foreach (Type type in inspectorRibbonTypes)
                OpenRibbon((RibbonBase)Activator.CreateInstance(type), inspector);
        }

        private CustomTaskPaneCollection TaskPanes
        {
            get { return ribbons[explorer].OfType<MainRibbon>().First().CustomTaskPanes; }
        }

        private Inspector Inspector
        {
            get { return application.ActiveInspector(); }
        }

        private AppointmentItem CurrentItem
        {
            get
            {
                if (Inspector == null)
                    throw new InvalidOperationException("no appointment is open");
                return (AppointmentItem)Inspector.CurrentItem;
            }
        }

        private string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            try
            {
                switch (words[0])
                {
                    case "ribbon":
                        return DescribeRibbons();
                    case "click":
                        if (rest.StartsWith("togglebutton "))
                            return RibbonHost.Click(FindToggleButton(rest.Substring("togglebutton ".Length).Trim())) ? "ok" : "not clickable";
                        return RibbonHost.Click(FindControl<RibbonControl>(rest)) ? "ok" : "not clickable";
                    case "select":
                        RibbonDropDown dropDown = AllControls().OfType<RibbonDropDown>().FirstOrDefault(d => d.Visible && rest.StartsWith(d.Label.Trim() + " "));
                        if (dropDown == null)
                            return "no drop-down for: " + rest;
                        string label = rest.Substring(dropDown.Label.Trim().Length).Trim();
                        RibbonDropDownItem item = dropDown.Items.FirstOrDefault(i => i.Label == label);
                        return item != null && RibbonHost.Select(dropDown, item) ? "ok" : "no item " + label;
                    case "launcher":
                        return RibbonHost.ClickDialogLauncher(FindControl<RibbonGroup>(rest)) ? "ok" : "no launcher";
                    case "new":
                        string[] fields = (rest + "||||").Split('|');
                        AppointmentItem appointment = application.CreateItem(OlItemType.olAppointmentItem);
                        appointment.Subject = fields[0];
                        appointment.Start = ParseDate(fields[1]);
                        appointment.End = ParseDate(fields[2]);
                        appointment.Display();
                        if (fields[3].Length > 0)
                            appointment.RequiredAttendees = fields[3];
                        if (fields[4].Length > 0)
                            appointment.OptionalAttendees = fields[4];
                        return "ok";
                    case "open":
                        AppointmentItem found = Calendar().FirstOrDefault(a => a.Subject == rest);
                        if (found == null)
                            return "no appointment " + rest;
                        found.Display();
                        return "ok";
                    case "set":
                        return Set(rest);
                    case "save":
                        CurrentItem.Save();
                        return "ok";
                    case "send":
                        CurrentItem.Send();
                        return Inspector == null ? "sent" : "not sent";
                    case "delete":
                        Inspector inspector = Inspector;
                        CurrentItem.Delete();
                        inspector?.Close(OlInspectorClose.olDiscard);
                        return "ok";
                    case "close":
                        CurrentItem.Close(OlInspectorClose.olDiscard);
                        return "ok";
                    case "items":
                        return string.Join(Environment.NewLine, Calendar().Select(a => string.Format(CultureInfo.InvariantCulture,
                            "{0} | {1:yyyy-MM-dd HH:mm} | {2:yyyy-MM-dd HH:mm} | {3}{4}", a.Subject, a.Start, a.End, a.EntryID, a.IsRecurring ? " | recurring" : "")));
                    case "panes":
                        return string.Join(Environment.NewLine, TaskPanes.Select(p => string.Format("{0} | visible={1} | dock={2} | {3}x{4} | {5}",
                            p.Title, p.Visible, p.DockPosition, p.Width, p.Height, p.Window is Inspector ? "inspector" : "explorer")));
                    case "pane":
                        return Pane(rest);
                    case "message":
                        if (Inspector == null || !addIn.InspectorWrappers.ContainsKey(Inspector))
                            return "no attendees page";
                        addIn.InspectorWrappers[Inspector].AttendeesUC.WebView.CoreWebView2.PostWebMessageFromPage(rest);
                        return "ok";
                    case "quit":
                        Quit();
                        return "bye";
                    default:
                        return "unknown command: " + words[0];
                }
            }
            catch (System.Exception ex)
            {
                return "error: " + ex.Message;
            }
        }

        private static DateTime ParseDate(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        private IEnumerable<AppointmentItem> Calendar()
        {
            return application.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar).Items.OfType<AppointmentItem>();
        }

        private string Set(string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, 2);
            string value = words.Length > 1 ? words[1] : string.Empty;
            AppointmentItem item = CurrentItem;
            switch (words[0])
            {
                case "Subject": item.Subject = value; break;
                case "Location": item.Location = value; break;
                case "Start": item.Start = ParseDate(value); break;
                case "End": item.End = ParseDate(value); break;
                case "RequiredAttendees": item.RequiredAttendees = value; break;
                case "OptionalAttendees": item.OptionalAttendees = value; break;
                case "Recurrence":
                    string[] pattern = value.Split(' ');
                    RecurrencePattern recurrence = item.GetRecurrencePattern();
                    recurrence.RecurrenceType = pattern[0] == "weekly" ? OlRecurrenceType.olRecursWeekly : OlRecurrenceType.olRecursDaily;
                    recurrence.Occurrences = int.Parse(pattern[1]);
                    break;
                default: return "unknown property: " + words[0];
            }
            return "ok";
        }

        private string Pane(string rest)
        {
            foreach (CustomTaskPane pane in TaskPanes)
            {
                if (!rest.StartsWith(pane.Title + " "))
                    continue;
                string[] words = rest.Substring(pane.Title.Length).Trim().Split(' ');
                if (words[0] == "dock")
                    pane.DockPosition = (MsoCTPDockPosition)Enum.Parse(typeof(MsoCTPDockPosition), "msoCTPDockPosition" + words[1], true);
                else
                {
                    pane.Width = int.Parse(words[1]);
                    pane.Height = int.Parse(words[2]);
                }
                return "ok";
            }
            return "no pane for: " + rest;
        }

        private void Quit()
        {
            application.Quit();
            while (Inspector != null)
                Inspector.Close(OlInspectorClose.olDiscard);
            CloseRibbons(explorer);
            addIn.HostShutdown();
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// The controls of the active window's ribbons (the open inspector's, else the explorer's).
        /// </summary>
        private IEnumerable<RibbonControl> AllControls()
        {
            object window = (object)Inspector ?? explorer;
            if (!ribbons.ContainsKey(window))
                return Enumerable.Empty<RibbonControl>();
            return ribbons[window].SelectMany(r => r.Tabs).SelectMany(t => new RibbonControl[] { t }.Concat(t.Groups.SelectMany(g => Flatten(g))));
        }

        private static IEnumerable<RibbonControl> Flatten(RibbonControl control)
        {
            yield return control;
            IList<RibbonControl> children = (control as RibbonGroup)?.Items ?? (control as RibbonMenu)?.Items;
            if (children != null)
                foreach (RibbonControl child in children.ToList())
                    foreach (RibbonControl c in Flatten(child))
                        yield return c;
        }

        private IEnumerable<T> VisibleControls<T>(string label) where T : RibbonControl
        {
            return AllControls().OfType<T>().Where(c => c.Visible && (c.Label ?? string.Empty).Trim() == label);
        }

        /// <summary>
        /// The first visible control with that label; a menu's button comes before a toggle button
        /// of the same label (the status menu's "In" before the My Status button showing "In").
        /// </summary>
        private T FindControl<T>(string label) where T : RibbonControl
        {
            List<T> found = VisibleControls<T>(label).ToList();
            T control = found.FirstOrDefault(c => !(c is RibbonToggleButton)) ?? found.FirstOrDefault();
            if (control == null)
                throw new InvalidOperationException("no visible control labelled " + label);
            return control;
        }

        /// <summary>
        /// The visible toggle button with that label, the toolbar's before the More menu's.
        /// </summary>
        private RibbonToggleButton FindToggleButton(string label)
        {
            RibbonToggleButton control = VisibleControls<RibbonToggleButton>(label).OrderBy(c => c.Parent is RibbonMenu).FirstOrDefault();
            if (control == null)
                throw new InvalidOperationException("no visible toggle button labelled " + label);
            return control;
        }

        private string DescribeRibbons()
        {
            StringBuilder text = new StringBuilder();
            foreach (RibbonControl control in AllControls())
            {
                int depth = control is RibbonTab ? 0 : control is RibbonGroup ? 1 : 2;
                for (object parent = control.Parent; parent is RibbonMenu; parent = ((RibbonControl)parent).Parent)
                    depth++;
                text.Append(new string(' ', depth * 2)).Append(control.GetType().Name.Replace("Ribbon", "").ToLowerInvariant())
                    .Append(" \"").Append(control.Label).Append('"');
                if (!control.Visible) text.Append(" hidden");
                if (!control.Enabled) text.Append(" disabled");
                if ((control as RibbonToggleButton)?.Checked == true || (control as RibbonCheckBox)?.Checked == true) text.Append(" checked");
                if ((control as RibbonButton)?.Image != null || (control as RibbonMenu)?.Image != null) text.Append(" image");
                if ((control as RibbonGroup)?.DialogLauncher?.Visible == true) text.Append(" launcher");
                text.AppendLine();
                if (control is RibbonDropDown dropDown)
                    foreach (RibbonDropDownItem item in dropDown.Items)
                        text.Append(new string(' ', depth * 2 + 2)).Append("item \"").Append(item.Label).Append('"')
                            .Append(item == dropDown.SelectedItem ? " selected" : "").AppendLine();
            }
            return text.ToString().TrimEnd();
        }
    }
}
