// The program that plays the phone: starts the app's launcher activity, shows the screen as text and carries out the commands of DESIGN.md "The screen".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ActivityAttribute = Android.App.ActivityAttribute;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Display = Android.StandIn.Screen;

namespace Android.StandIn
{
    public class Handset
    {
        static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);
        readonly List<KeyValuePair<string, Element>> shown = new List<KeyValuePair<string, Element>>();
        bool settled;

        // Starts the app as the phone's launcher does, with its app-data folder at dataDir, and waits until it settles.
        public static Handset Boot(string dataDir = null)
        {
            if (dataDir != null)
                Phone.DataDir = dataDir;
            var launcher = Assembly.Load("SelteFen.Droid").GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Display.Launch(launcher);
            var handset = new Handset();
            handset.Settle();
            return handset;
        }

        public bool Closed => Display.Closed;

        public string Screen => MainThread.Instance.Invoke(Draw);

        // Carries out one command line and returns the screen once the app has settled.
        public string Run(string command)
        {
            string error = null;
            try
            {
                MainThread.Instance.Invoke(() => Do(command.Trim()));
            }
            catch (Exception e)
            {
                error = "?? " + (e is TargetInvocationException ? e.InnerException : e).Message;
            }
            Settle();
            return (error == null ? "" : error + "\n") + Screen;
        }

        // An element of the screen by id, else by x:Name anywhere on the page shown, visible or not.
        public T Find<T>(string name) where T : Element => MainThread.Instance.Invoke(() =>
        {
            Draw();
            return (T)(shown.FirstOrDefault(s => s.Key == name).Value ?? Descendants(Chain(Display.Page).LastOrDefault()).FirstOrDefault(e => e.StyleId == name));
        });

        public void Quit() => MainThread.Instance.Stop();

        void Settle() => settled = MainThread.Instance.WaitSettled(() => Display.AlertOpen, Patience);

        void Do(string command)
        {
            Draw();
            var words = command.Split(new[] { ' ' }, 3);
            string x = words.Length > 1 ? words[1] : null, rest = command.Substring(words[0].Length).Trim(), arg = words.Length > 2 ? words[2] : "";
            switch (words[0])
            {
                case "tap": Tap(Resolve(x)); break;
                case "type": Type(Resolve(x), arg); break;
                case "done": Done(Resolve(x)); break;
                case "pick": Pick(Resolve(x), arg); break;
                case "select": Select(Resolve(x), int.Parse(arg)); break;
                case "toggle": Toggle(Resolve(x)); break;
                case "date": SetDate(Resolve(x), DateTime.ParseExact(arg, "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
                case "scan": (Phone.Camera ?? throw new InvalidOperationException("no scanner is shown"))(rest); break;
                case "answer": if (!Display.Answer(rest)) throw new InvalidOperationException("no open dialog has " + rest); break;
                case "menu": (Chain(Display.Page).OfType<MasterDetailPage>().FirstOrDefault() ?? throw new InvalidOperationException("this page has no side menu")).IsPresented = true; break;
                case "back": Display.Activity?.OnBackPressed(); break;
                case "sleep": Application.Current.SendSleep(); break;
                case "resume": Application.Current.SendResume(); break;
                case "gps": Phone.GpsEnabled = x == "on"; break;
                default: throw new InvalidOperationException("unknown command " + words[0]);
            }
        }

        #region Commands

        static object Control(Element element) =>
            element is VisualElement visual && Platform.GetRenderer(visual) is object renderer ? renderer.GetType().GetProperty("Control")?.GetValue(renderer) : null;

        static void Tap(Element element)
        {
            if (Control(element) is Views.View control && control.PerformClick())
                return;
            if (element is IButtonController button)
            {
                button.SendClicked();
                return;
            }
            for (var e = element; e != null; e = e.Parent)
            {
                var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps?.Count > 0)
                {
                    taps.ForEach(t => t.SendTapped((View)e));
                    return;
                }
            }
            throw new InvalidOperationException("nothing to tap there");
        }

        static void Type(Element element, string text)
        {
            if (Control(element) is Widget.TextView field)
                field.Text = text;
            else
                Property(element, "Text").SetValue(element, text);
        }

        static void Done(Element element)
        {
            if (Control(element) is Widget.TextView field)
                field.OnEditorAction(field.ImeOptions == 0 ? Views.InputMethods.ImeAction.Done : field.ImeOptions);
            else
                ((IEntryController)element).SendCompleted();
        }

        static void Pick(Element element, string item)
        {
            if (element is Picker picker)
            {
                picker.SelectedIndex = IndexOf(picker.Items, item);
                return;
            }
            var items = ((IEnumerable)Property(element, "DataSource").GetValue(element)).Cast<object>().ToList();
            Property(element, "SelectedItem").SetValue(element, items[IndexOf(items.Select(i => i.ToString()).ToList(), item)]);
        }

        static int IndexOf(IList<string> items, string item)
        {
            int index = items.IndexOf(item);
            if (index < 0)
                index = items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? index : throw new InvalidOperationException("no item " + item);
        }

        static void Select(Element element, int row)
        {
            var list = (ListView)element;
            list.NotifyRowTapped(row - 1, list.TemplatedItems[row - 1]);
        }

        static void Toggle(Element element)
        {
            if (element is Switch toggle)
                toggle.IsToggled = !toggle.IsToggled;
            else if (element is CheckBox box)
                box.IsChecked = !box.IsChecked;
            else
                Tap(element);
        }

        static void SetDate(Element element, DateTime date)
        {
            if (element is DatePicker picker)
                picker.Date = date;
            else
                Property(element, "SelectedDate").SetValue(element, date);
        }

        static PropertyInfo Property(Element element, string name) =>
            element.GetType().GetProperty(name) ?? throw new InvalidOperationException(element.GetType().Name + " has no " + name);

        #endregion

        #region Screen

        Element Resolve(string id)
        {
            return shown.FirstOrDefault(s => s.Key == id).Value ?? throw new InvalidOperationException("nothing shown is called " + id);
        }

        static IEnumerable<Page> Chain(Page page)
        {
            for (; page != null; page = page is MasterDetailPage md ? md.Detail : (page as IPageContainer<Page>)?.CurrentPage)
                yield return page;
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var e in Descendants(child))
                    yield return e;
        }

        string Draw()
        {
            Display.Render();
            shown.Clear();
            var lines = new List<string>();
            if (Display.Closed)
                return "(the app is closed)";
            var chain = Chain(Display.Page).ToList();
            if (chain.Count == 0)
                return "(no page yet)";
            var page = chain.Last();
            lines.Add("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ==");
            var menu = chain.OfType<MasterDetailPage>().FirstOrDefault(md => md.IsPresented);
            if (menu != null)
            {
                lines.Add("-- menu --");
                Walk(menu.Master, lines);
                lines.Add("-- page --");
            }
            Walk(page, lines);
            lines.AddRange(Display.DialogLines());
            lines.AddRange(Phone.Shown.Select(s => "opened: " + s));
            if (!settled)
                lines.Add("(still busy after 30 s)");
            return string.Join("\n", lines);
        }

        void Walk(Element element, List<string> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var text = Describe(element);
            if (text != null)
            {
                var id = string.IsNullOrEmpty(element.StyleId) ? (shown.Count(s => s.Key.All(char.IsDigit)) + 1).ToString() : element.StyleId;
                shown.Add(new KeyValuePair<string, Element>(id, element));
                lines.Add(string.Format(text, id));
            }
            if (element is ListView list)
            {
                int row = 0;
                foreach (Cell cell in list.TemplatedItems)
                    lines.Add("  " + ++row + ". " + Texts(cell));
                return;
            }
            var children = ((IElementController)element).LogicalChildren.AsEnumerable();
            if (element is Grid)
                children = children.OrderBy(c => Grid.GetRow((BindableObject)c)).ThenBy(c => Grid.GetColumn((BindableObject)c));
            foreach (var child in children.ToList())
                Walk(child, lines);
        }

        // The element's line with {0} for its id, or null for what shows nothing itself.
        static string Describe(Element element)
        {
            bool tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            string Show(string body) => tappable ? "<{0}: " + Escape(body) + ">" : "{0}: " + Escape(body);
            var type = element.GetType();
            switch (element)
            {
                case Label label: return Show(label.Text ?? label.FormattedText?.ToString());
                case Entry entry: return Field(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text, entry.Placeholder);
                case Editor editor: return Field(editor.Text, editor.Placeholder);
                case SearchBar search: return Field(search.Text, search.Placeholder);
                case Button button: return "<{0}: " + Escape(button.Text) + ">";
                case ImageButton button: return "<{0}: image " + Escape(Source(button.Source)) + ">";
                case Image image: return Show("image " + Source(image.Source));
                case Switch toggle: return "{0}: switch " + (toggle.IsToggled ? "on" : "off");
                case CheckBox box: return "{0}: [" + (box.IsChecked ? "x" : " ") + "]";
                case Picker picker: return "{0}: picker [" + Escape(picker.SelectedItem?.ToString() ?? (picker.SelectedIndex < 0 ? "" : picker.Items[picker.SelectedIndex])) + "] items: " + Escape(string.Join(" | ", picker.Items));
                case DatePicker date: return "{0}: date " + date.Date.ToString("yyyy-MM-dd");
                case ListView _: return "{0}: list";
            }
            if (type.GetProperty("DataSource") != null)
                return Field((string)type.GetProperty("Text")?.GetValue(element), null) + " suggestions: " + Escape(string.Join(" | ", ((IEnumerable)type.GetProperty("FilteredItems")?.GetValue(element) ?? new object[0]).Cast<object>()))
                    + " selected: " + Escape(type.GetProperty("SelectedValue")?.GetValue(element)?.ToString());
            if (type.GetProperty("SelectedDate")?.GetValue(element) is DateTime day)
                return "{0}: calendar " + day.ToString("yyyy-MM-dd") + " " + Month(element, day);
            if (type.GetProperty("IsChecked") is PropertyInfo isChecked)
            {
                bool on = isChecked.GetValue(element) as bool? == true;
                var label = type.GetProperty("Text")?.GetValue(element) as string;
                return label == null ? "{0}: [" + (on ? "x" : " ") + "]" : "{0}: (" + (on ? "o" : " ") + ") " + Escape(label);
            }
            return tappable ? Show(Texts(element)) : null;
        }

        // The calendar's month of days: the selected day in brackets, a day outside MinDate..MaxDate as "-".
        static string Month(Element calendar, DateTime day)
        {
            DateTime min = (DateTime)Property(calendar, "MinDate").GetValue(calendar), max = (DateTime)Property(calendar, "MaxDate").GetValue(calendar);
            var days = Enumerable.Range(1, DateTime.DaysInMonth(day.Year, day.Month)).Select(d => new DateTime(day.Year, day.Month, d))
                .Select(d => d == day.Date ? "[" + d.Day + "]" : d < min.Date || d > max.Date ? "-" : d.Day.ToString());
            return "(" + day.ToString("yyyy-MM", CultureInfo.InvariantCulture) + ": " + string.Join(" ", days) + ")";
        }

        static string Field(string text, string placeholder) =>
            "[{0}: " + Escape(text) + "]" + (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(placeholder) ? " (" + Escape(placeholder) + ")" : "");

        static string Source(ImageSource source) => (source as FileImageSource)?.File ?? (source as UriImageSource)?.Uri?.ToString() ?? "";

        static string Escape(string text) => (text ?? "").Replace("{", "{{").Replace("}", "}}").Replace("\n", " ");

        // The texts a row or a tappable area shows, joined.
        static string Texts(Element element)
        {
            var texts = new List<string>();
            if (element is TextCell textCell)
                texts.AddRange(new[] { textCell.Text, textCell.Detail });
            foreach (var e in Descendants(element is ViewCell viewCell ? viewCell.View : element))
                if (!(e is VisualElement v) || v.IsVisible)
                    texts.Add((e as Label)?.Text ?? (e as Entry)?.Text ?? (e as Button)?.Text);
            return string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));
        }

        #endregion
    }
}
