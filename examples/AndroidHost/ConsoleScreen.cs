using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using InputKit = Plugin.InputKit.Shared.Controls;

namespace AndroidHost
{
    /// <summary>
    /// The device's touch screen and keyboard on the console: each line read from standard input runs on the main loop.
    ///   screen              the page on top (a popup, else the shown page): its title, tabs, toolbar items and its visible
    ///                       entries, buttons, switches, check boxes, radio buttons, pickers (with their items), date/time
    ///                       pickers, sliders, combo boxes, segmented controls, grid rows, labels, web views (their page's text),
    ///                       tappable and named views, numbered
    ///   type VIEW TEXT      types the text into an entry (it takes focus, gets the text a key at a time, done, loses focus);
    ///                       chooses the item with this text or number in a picker, combo box, segmented control or radio
    ///                       button group; sets a date picker (2027-01-05), time picker (14:30) or slider (7)
    ///   tap VIEW            presses a button or image button, flips a switch or check box, checks a radio button, taps a grid
    ///                       row, a view's tap gesture, a tab, a toolbar item
    ///   answer BUTTON       the next alert or action sheet is answered with this button
    ///   back                the device's back button
    /// VIEW is a number from the last screen, an x:Name, a text or a placeholder ("quoted" when it has spaces).
    /// </summary>
    public static class ConsoleScreen
    {
        // A name scope's element-to-x:Name map (INameScope only finds by name).
        static readonly FieldInfo NamesField = typeof(NameScope).GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly List<Page> Popups = new List<Page>();
        static List<object> numbered = new List<object>();

        static Page Top => Popups.LastOrDefault() ?? HeadlessPlatform.CurrentPage;

        public static void Start()
        {
            Application.Current.PageAppearing += (s, page) => { if (page is PopupPage) Popups.Add(page); };
            Application.Current.PageDisappearing += (s, page) => Popups.Remove(page);
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var command = line.Trim();
                    MainLoop.Post(() => Run(command));
                }
            }) { IsBackground = true }.Start();
        }

        static void Run(string line)
        {
            var verb = line.Split(' ')[0];
            var rest = line.Substring(verb.Length).Trim();
            switch (verb)
            {
                case "":
                    break;
                case "screen":
                    Show();
                    break;
                case "answer":
                    HeadlessPlatform.Answers.Enqueue(rest);
                    break;
                case "back":
                    Back();
                    break;
                case "tap":
                    Act(Find(Unquote(rest)), null);
                    break;
                case "type":
                    var target = rest.StartsWith("\"") ? rest.Substring(0, rest.IndexOf('"', 1) + 1) : rest.Split(' ')[0];
                    Act(Find(Unquote(target)), rest.Substring(target.Length).TrimStart());
                    break;
                default:
                    Console.WriteLine("[Screen] commands: screen | type VIEW TEXT | tap VIEW | answer BUTTON | back");
                    break;
            }
        }

        static string Unquote(string text) => text.Trim('"');

        /// <summary>What the page on top shows: the items a person can read or touch, numbered.</summary>
        static void Show()
        {
            var page = Top;
            numbered = new List<object>();
            Console.WriteLine("[Screen] " + page.GetType().Name + " \"" + page.Title + "\"");
            foreach (var item in Tabs(page).Cast<object>().Concat(Toolbar(page)).Concat(Visible(page).Skip(1)))
            {
                var text = Describe(item, page);
                if (text == null)
                    continue;
                numbered.Add(item);
                Console.WriteLine("  " + numbered.Count + ". " + text);
            }
        }

        static IEnumerable<Page> Tabs(Page page) => page.Parent is TabbedPage tabbed ? tabbed.Children : Enumerable.Empty<Page>();

        static IEnumerable<ToolbarItem> Toolbar(Page page) =>
            page.ToolbarItems.Concat(page.Parent is Page parent ? parent.ToolbarItems : Enumerable.Empty<ToolbarItem>());

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToArray())
            {
                if (!(child is Page))
                    foreach (var shown in Visible(child))
                        yield return shown;
            }
        }

        static string NameOf(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (NameScope.GetNameScope(e) is NameScope scope && ((Dictionary<object, string>)NamesField.GetValue(scope)).TryGetValue(element, out var name))
                    return name;
            }
            return null;
        }

        static bool Tappable(Element element) => element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        // A control shown (and touched) as one item; the views it is made of are not listed.
        static bool Whole(Element element) => element is InputKit.CheckBox || element is InputKit.RadioButton || element is SfComboBox
            || element is SfSegmentedControl || GridRow(element);

        static bool Part(Element element) => element.Parent != null && (Whole(element.Parent) || Part(element.Parent));

        // A data grid's header or item row (the grid's scroll view holds a stack of rows).
        static bool GridRow(Element element) => element is Grid && element.Parent?.Parent?.Parent is SfDataGrid;

        static string Choices(string chosen, IEnumerable<string> items) => " = \"" + chosen + "\" (" + string.Join(" | ", items) + ")";

        // The position of the item with this text, else of the item with this number (from 1); -1 when none.
        static int Choose(string text, IList<string> items)
        {
            var index = items.ToList().FindIndex(i => string.Equals(i, Unquote(text), StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? index : int.TryParse(text, out var number) && number >= 1 && number <= items.Count ? number - 1 : -1;
        }

        static List<Button> Segments(SfSegmentedControl segments) => Visible(segments).OfType<Button>().ToList();

        static List<InputKit.RadioButton> Radios(InputKit.RadioButtonGroupView group) => Visible(group).OfType<InputKit.RadioButton>().ToList();

        static string Describe(object item, Page page)
        {
            string Quoted(string text) => string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"";
            if (item is Page tab)
                return "Tab" + Quoted(tab.Title) + (tab == page ? " (shown)" : "");
            if (item is ToolbarItem tool)
                return "ToolbarItem" + Quoted(tool.Text);
            var element = (Element)item;
            if (Part(element))
                return null;
            var head = element.GetType().Name + (NameOf(element) is string name ? " " + name : "");
            switch (element)
            {
                case InputView input:
                    var text = input is Entry entry && entry.IsPassword ? new string('*', input.Text?.Length ?? 0) : input.Text;
                    return head + " [" + input.Placeholder + "] = \"" + text + "\"";
                case Button button:
                    return head + Quoted(button.Text) + (button.IsEnabled ? "" : " (disabled)");
                case Switch toggle:
                    return head + (toggle.IsToggled ? " on" : " off");
                case CheckBox check:
                    return head + (check.IsChecked ? " checked" : " unchecked");
                case InputKit.CheckBox check:
                    return head + Quoted(check.Text) + (check.IsChecked ? " checked" : " unchecked");
                case InputKit.RadioButton radio:
                    return head + Quoted(radio.Text) + (radio.IsChecked ? " checked" : " unchecked");
                case InputKit.RadioButtonGroupView group:
                    return head + Choices(Radios(group).FirstOrDefault(r => r.IsChecked)?.Text, Radios(group).Select(r => r.Text));
                case Picker picker:
                    return head + " [" + picker.Title + "]" + Choices(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "", picker.Items);
                case SfComboBox combo:
                    var inner = (Picker)combo.Content;
                    return head + " [" + combo.Text + "]" + Choices(inner.SelectedIndex >= 0 ? inner.Items[inner.SelectedIndex] : "", inner.Items);
                case SfSegmentedControl segments:
                    var buttons = Segments(segments);
                    return head + Choices(segments.SelectedIndex >= 0 && segments.SelectedIndex < buttons.Count ? buttons[segments.SelectedIndex].Text : "", buttons.Select(b => b.Text));
                case DatePicker date:
                    return head + " = " + date.Date.ToString("yyyy-MM-dd");
                case TimePicker time:
                    return head + " = " + time.Time.ToString(@"hh\:mm");
                case Slider slider:
                    return head + " = " + slider.Value + " (" + slider.Minimum + " to " + slider.Maximum + ")";
                case ImageButton image:
                    return head + Quoted((image.Source as FileImageSource)?.File) + (image.IsEnabled ? "" : " (disabled)");
                case RefreshView refresh:
                    return head + (refresh.IsRefreshing ? " refreshing" : " (pull)");
                case Grid row when GridRow(row):
                    return "Row" + Quoted(string.Join(" | ", row.Children.OfType<Label>().Select(l => l.Text))) + (Tappable(row) ? " (tap)" : "");
                case WebView web:
                    // The page as read: an HTML source's text, else the address loaded.
                    return head + Quoted(web.Source is HtmlWebViewSource html ? WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html.Html ?? "", "<[^>]*>", " "), @"\s+", " ")).Trim() : (web.Source as UrlWebViewSource)?.Url);
                case Label label:
                    var shown = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrEmpty(shown) && !Tappable(label) ? null : head + Quoted(shown) + (Tappable(label) ? " (tap)" : "");
                default:
                    return element != page && (NameOf(element) != null || Tappable(element)) ? head + (Tappable(element) ? " (tap)" : "") : null;
            }
        }

        /// <summary>The item on the page on top with this number (from the last screen), x:Name, text or placeholder.</summary>
        static object Find(string key)
        {
            var page = Top;
            if (int.TryParse(key, out var number) && number >= 1 && number <= numbered.Count)
                return numbered[number - 1];
            bool Is(string text) => string.Equals(text, key, StringComparison.OrdinalIgnoreCase);
            return Tabs(page).FirstOrDefault(t => Is(t.Title))
                ?? Toolbar(page).FirstOrDefault(t => Is(t.Text))
                ?? (object)Visible(page).FirstOrDefault(e => Is(NameOf(e)))
                ?? Visible(page).FirstOrDefault(e => e is InputView i && Is(i.Placeholder) || e is Picker p && Is(p.Title))
                ?? Visible(page).FirstOrDefault(e => e is Button b && Is(b.Text) || e is Label l && Is(l.FormattedText?.ToString() ?? l.Text));
        }

        /// <summary>A touch on the item, or with text, typing into it.</summary>
        static void Act(object item, string text)
        {
            switch (item)
            {
                case null:
                    Console.WriteLine("[Screen] no such view on " + Top.GetType().Name + " (see screen)");
                    break;
                case InputView input when text != null:
                    IElementController controller = input;
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    for (int i = 0; i <= text.Length; i++)
                        input.Text = text.Substring(0, i);
                    (input as IEntryController)?.SendCompleted();
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    break;
                case Picker picker when text != null && Choose(text, picker.Items) is var index && index >= 0:
                    Enter(picker, Picker.SelectedIndexProperty, index);
                    break;
                case SfComboBox combo when text != null:
                    // The combo box's list is its picker.
                    Act(combo.Content, text);
                    break;
                case SfSegmentedControl segments when text != null && Choose(text, Segments(segments).Select(b => b.Text).ToList()) is var index && index >= 0:
                    Act(Segments(segments)[index], null);
                    break;
                case InputKit.RadioButtonGroupView group when text != null && Choose(text, Radios(group).Select(r => r.Text).ToList()) is var index && index >= 0:
                    Act(Radios(group)[index], null);
                    break;
                case DatePicker date when text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day):
                    Enter(date, DatePicker.DateProperty, day);
                    break;
                case TimePicker time when text != null && TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var clock):
                    Enter(time, TimePicker.TimeProperty, clock);
                    break;
                case Slider slider when text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value):
                    Enter(slider, Slider.ValueProperty, value);
                    break;
                case var _ when text != null:
                    Console.WriteLine("[Screen] that view takes no such text (see screen)");
                    break;
                case Page tab:
                    ((TabbedPage)tab.Parent).CurrentPage = tab;
                    break;
                case ToolbarItem tool:
                    ((IMenuItemController)tool).Activate();
                    break;
                case Button button when button.IsEnabled:
                    ((IButtonController)button).SendPressed();
                    ((IButtonController)button).SendReleased();
                    ((IButtonController)button).SendClicked();
                    break;
                case ImageButton image when image.IsEnabled:
                    ((IButtonController)image).SendPressed();
                    ((IButtonController)image).SendReleased();
                    ((IButtonController)image).SendClicked();
                    break;
                case Switch toggle when toggle.IsEnabled:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox check when check.IsEnabled:
                    check.IsChecked = !check.IsChecked;
                    break;
                case RefreshView refresh when refresh.IsEnabled:
                    refresh.IsRefreshing = true;
                    break;
                default:
                    // A tap lands on the view and goes to the nearest one (itself or a parent) with a tap gesture.
                    for (var e = item as Element; e != null; e = e.Parent)
                    {
                        if (Tappable(e))
                        {
                            foreach (var tap in ((View)e).GestureRecognizers.OfType<TapGestureRecognizer>().ToArray())
                                tap.SendTapped((View)e);
                            return;
                        }
                    }
                    Console.WriteLine("[Screen] nothing happens");
                    break;
            }
        }

        /// <summary>A value chosen in the view's dialog: it takes focus, the dialog's value is set as its renderer sets it, it loses focus.</summary>
        static void Enter(VisualElement view, BindableProperty property, object value)
        {
            IElementController controller = view;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            controller.SetValueFromRenderer(property, value);
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        /// <summary>The back button: the popup on top closes, else the pages get it (a navigation page pops); a modal page not keeping it closes.</summary>
        static void Back()
        {
            if (Popups.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
                return;
            }
            var top = HeadlessPlatform.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            if (top.SendBackButtonPressed())
                return;
            if (top != Application.Current.MainPage)
                Application.Current.MainPage.Navigation.PopModalAsync();
            else
                Console.WriteLine("[Screen] nothing to go back to");
        }
    }
}
