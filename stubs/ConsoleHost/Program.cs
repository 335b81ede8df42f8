// The console host: stands in for the app's UWP head. It sets Xamarin.Forms going on the console
// platform, starts the app's own App, prints the page shown as text and takes typed commands.
// Alerts, action sheets and prompts are printed and answered at its prompt.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ConsoleHost
{
    public static class Program
    {
        private static readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
        private static readonly List<object> _controls = new List<object>();
        private static Page _shown;

        public static void Main(string[] args)
        {
            var stdin = Console.In;
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = stdin.ReadLine()) != null)
                    _lines.Add(line);
                _lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            Console.SetIn(new LineReader());

            ConsolePlatform.Init();
            SubscribeDialogs(new object());
            var app = new BrivoTia.App();
            Console.WriteLine("Comandi: tap N | type N testo | pick N indice | back | show | quit");

            var loop = ConsolePlatform.Loop;
            while (true)
            {
                loop.RunUntilIdle(500);
                Show(app, true);
                string command;
                while (!_lines.TryTake(out command, 50))
                {
                    if (_lines.IsCompleted)
                        return;
                    if (loop.RunOne(0))
                    {
                        loop.RunUntilIdle(500);
                        Show(app, false);
                    }
                }
                if (command.Trim() == "quit")
                    return;
                try
                {
                    Execute(app, command.Trim());
                }
                catch (Exception ee)
                {
                    Console.WriteLine("Comando non valido: " + ee.Message);
                }
            }
        }

        /// <summary>
        /// Standard input as the host reads it, so that a prompt of the app (the file picker)
        /// takes the next typed line.
        /// </summary>
        private class LineReader : TextReader
        {
            public override string ReadLine() => _lines.TryTake(out var line, -1) ? line : null;
        }

        private static string Ask(string question)
        {
            Console.Write(question + " > ");
            return Console.ReadLine()?.Trim();
        }

        private static void SubscribeDialogs(object host)
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(host, Page.AlertSignalName, (p, a) =>
            {
                Console.WriteLine($"*** {a.Title}: {a.Message}");
                if (a.Accept == null)
                {
                    Ask($"1) {a.Cancel}");
                    a.SetResult(false);
                    return;
                }
                var answer = Ask($"1) {a.Accept}  2) {a.Cancel}");
                a.SetResult(answer == "1" || string.Equals(answer, a.Accept, StringComparison.OrdinalIgnoreCase));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(host, Page.ActionSheetSignalName, (p, a) =>
            {
                var buttons = new List<string>(a.Buttons ?? new string[0]);
                if (a.Destruction != null) buttons.Add(a.Destruction);
                if (a.Cancel != null) buttons.Add(a.Cancel);
                Console.WriteLine($"*** {a.Title}");
                var answer = Ask(string.Join("  ", buttons.Select((b, i) => $"{i + 1}) {b}")));
                a.SetResult(int.TryParse(answer, out var n) && n >= 1 && n <= buttons.Count ? buttons[n - 1] : a.Cancel);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(host, Page.PromptSignalName, (p, a) =>
            {
                Console.WriteLine($"*** {a.Title}: {a.Message}");
                // An empty answer gives null, as Cancel does, where Xamarin.Forms gives an empty
                // string when an empty prompt is accepted, so an empty value cannot be entered
                // here.
                a.SetResult(Ask("(vuoto annulla)") is string s && s.Length > 0 ? s : null);
            });
        }

        /// <summary>
        /// The page on top: the last modal page, else the navigation page's current one, and
        /// inside a tabbed page its current tab.
        /// </summary>
        public static Page Current(Application app)
        {
            Page page = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            while (true)
            {
                if (page is NavigationPage nav) page = nav.CurrentPage;
                else if (page is TabbedPage tabs && tabs.CurrentPage != null) page = tabs.CurrentPage;
                else return page;
            }
        }

        private static readonly PropertyInfo _platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>
        /// What a renderer would do: marks every page as shown on the platform (so alerts reach
        /// the host) and sends Appearing and Disappearing as the page on top changes.
        /// </summary>
        public static void Sync(Application app)
        {
            var all = new List<Page> { app.MainPage };
            all.AddRange(app.MainPage.Navigation.ModalStack);
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i] is NavigationPage nav) all.AddRange(nav.Navigation.NavigationStack);
                if (all[i] is TabbedPage tabs) all.AddRange(tabs.Children);
                if (!all[i].IsPlatformEnabled)
                    _platformEnabled.SetValue(all[i], true);
            }
            var current = Current(app);
            if (current != _shown)
            {
                _shown?.SendDisappearing();
                _shown = current;
                current.SendAppearing();
            }
        }

        private static void Show(Application app, bool always)
        {
            var before = _shown;
            Sync(app);
            ConsolePlatform.Loop.RunUntilIdle(300);
            if (!always && before == _shown)
                return;
            _controls.Clear();
            var page = _shown;
            Console.WriteLine();
            Console.WriteLine("=== " + (page.Title ?? "") + " ===");
            var toolbar = page.ToolbarItems.ToList();
            if (page.Parent is TabbedPage tabbed)
            {
                foreach (var tab in tabbed.Children)
                    Console.WriteLine($"[{Add(tab)}] scheda: {tab.Title}{(tab == page ? " *" : "")}");
                toolbar.InsertRange(0, tabbed.ToolbarItems);
            }
            foreach (var t in toolbar)
                Console.WriteLine($"[{Add(t)}] ({t.Text})");
            if (page is ContentPage cp && cp.Content != null)
                Walk(cp.Content, 0);
        }

        private static int Add(object control)
        {
            _controls.Add(control);
            return _controls.Count;
        }

        private static void Walk(Element e, int depth)
        {
            if (e is VisualElement ve && !ve.IsVisible)
                return;
            var pad = new string(' ', depth * 2);
            switch (e)
            {
                case Label l:
                    var text = l.FormattedText?.ToString() ?? l.Text;
                    if (!string.IsNullOrWhiteSpace(text)) Console.WriteLine(pad + text);
                    return;
                case Button b:
                    var check = b.GetType().GetProperty("IsChecked");
                    var box = check == null ? "" : (bool?)check.GetValue(b) switch { true => "[x] ", false => "[ ] ", null => "[-] " };
                    Console.WriteLine($"{pad}[{Add(b)}] {box}<{b.Text ?? b.ImageSource?.ToString()}>");
                    return;
                case ImageButton ib:
                    Console.WriteLine($"{pad}[{Add(ib)}] <{ib.Source}>");
                    return;
                case InputView iv:
                    Console.WriteLine($"{pad}[{Add(iv)}] {iv.Placeholder}: \"{iv.Text}\"");
                    return;
                case Picker p:
                    var items = p.Items.Count > 0 ? p.Items.ToList() : new List<string>();
                    Console.WriteLine($"{pad}[{Add(p)}] {p.Title} scelta: {(p.SelectedIndex >= 0 && p.SelectedIndex < items.Count ? items[p.SelectedIndex] : "-")}  ({string.Join(", ", items.Select((s, i) => i + "=" + s))})");
                    return;
                case DatePicker d:
                    Console.WriteLine($"{pad}[{Add(d)}] data: {d.Date:d}");
                    return;
                case Switch s:
                    Console.WriteLine($"{pad}[{Add(s)}] interruttore: {(s.IsToggled ? "sì" : "no")}");
                    return;
                case CheckBox c:
                    Console.WriteLine($"{pad}[{Add(c)}] [{(c.IsChecked ? "x" : " ")}]");
                    return;
                case ListView lv:
                    Rows(lv, lv.ItemsSource, lv.ItemTemplate, depth);
                    return;
                case ItemsView itemsView:
                    Rows(itemsView, itemsView.ItemsSource, itemsView.ItemTemplate, depth);
                    return;
            }
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                Console.WriteLine($"{pad}[{Add(v)}] (tocca)");
            foreach (var child in ((IElementController)e).LogicalChildren)
                Walk(child, depth + 1);
        }

        /// <summary>
        /// A list's rows, each made from the list's template with its item, as a renderer makes
        /// them; a list view's row can be tapped.
        /// </summary>
        private static void Rows(Element owner, IEnumerable source, DataTemplate template, int depth)
        {
            if (source == null)
                return;
            var pad = new string(' ', depth * 2);
            int index = 0;
            foreach (var item in source)
            {
                var content = (template is DataTemplateSelector sel ? sel.SelectTemplate(item, owner) : template)?.CreateContent() as Element;
                string text = content == null ? item?.ToString() : "";
                if (content != null)
                {
                    content.Parent = owner;
                    content.BindingContext = item;
                    if (content is TextCell tc)
                        text = tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " - " + tc.Detail);
                }
                Console.WriteLine(owner is ListView lv ? $"{pad}[{Add((lv, index, item))}] riga {text}" : $"{pad}- {text}");
                if (((content as ViewCell)?.View ?? content as View) is View view)
                    Walk(view, depth + 1);
                index++;
            }
        }

        public static void Execute(Application app, string command)
        {
            var parts = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0] == "show")
                return;
            if (parts[0] == "back")
            {
                if (app.MainPage.Navigation.ModalStack.Count > 0)
                    app.MainPage.Navigation.PopModalAsync();
                else
                    app.MainPage.Navigation.PopAsync();
                return;
            }
            var control = _controls[int.Parse(parts[1]) - 1];
            switch (parts[0])
            {
                case "tap":
                    Tap(control);
                    break;
                case "type":
                    var value = parts.Length > 2 ? parts[2] : "";
                    // The typed value replaces the text all at once, so TextChanged is raised one
                    // time rather than once for each character, as happens on a real keyboard.
                    if (control is InputView iv) iv.Text = value;
                    else if (control is DatePicker d) d.Date = DateTime.Parse(value);
                    break;
                case "pick":
                    ((Picker)control).SelectedIndex = int.Parse(parts[2]);
                    break;
                default:
                    Console.WriteLine("Comando sconosciuto: " + parts[0]);
                    break;
            }
        }

        private static void Tap(object control)
        {
            switch (control)
            {
                // Only the button's command and Clicked event run here; the Pressed and Released
                // events that a tap on a rendered button also raises are not sent.
                case Button b: ((IButtonController)b).SendClicked(); break;
                case ImageButton ib: ((IButtonController)ib).SendClicked(); break;
                case ToolbarItem t: ((IMenuItemController)t).Activate(); break;
                case Page tab: ((TabbedPage)tab.Parent).CurrentPage = tab; break;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
                // Tapping an entry raises Completed, as pressing Enter in it would, whereas on a
                // real platform a tap only gives the entry focus.
                case Entry e: e.SendCompleted(); break;
                // The row is reported as tapped with no cell, where a rendered list view passes
                // the cell of the tapped row.
                case ValueTuple<ListView, int, object> row: row.Item1.NotifyRowTapped(row.Item2, null); break;
                case View v: foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>()) g.SendTapped(v); break;
            }
        }
    }
}
