// Stands in for the phone (Android) that hosts the app: what its screen shows, as lines of text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using beltenix.Extensions;
using Xamarin.Forms;

/// <summary>Something on the screen a command can name: by its keys (x:Name, text, placeholder, title).</summary>
internal sealed class Target
{
    public string[] Keys;
    public Element Element;
    public Action Tap;
}

internal sealed class Screen
{
    /// <summary>
    /// A screenful is always ten rows here, while a phone shows as many rows as fit its screen
    /// height; with 25 items the list shows 1-10, then 11-20, then 16-25.
    /// </summary>
    private const int ListRows = 10;
    private static readonly ConditionalWeakTable<ListView, Window> windows = new ConditionalWeakTable<ListView, Window>();
    public readonly List<string> Lines = new List<string>();
    public readonly List<Target> Targets = new List<Target>();
    /// <summary>ItemAppearing to raise for list rows shown for the first time.</summary>
    public readonly List<Action> Appearing = new List<Action>();

    private sealed class Window
    {
        public int Top;
        public object Source;
        public HashSet<object> Shown = new HashSet<object>();
    }

    public void Add(int depth, string text, Element element, Action tap, params string[] keys)
    {
        if (text != null)
        {
            Lines.Add(new string(' ', 2 * depth) + text);
        }
        Targets.Add(new Target { Keys = keys.Where(k => !string.IsNullOrEmpty(k)).ToArray(), Element = element, Tap = tap });
    }

    /// <summary>The page on top: its title, its toolbar, its content, then the tab bar it sits in.</summary>
    public void Page(Page page, string mark, TabbedPage tabs, View content)
    {
        Lines.Add("== " + page.GetType().Name + mark + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title));
        foreach (var item in page.ToolbarItems)
        {
            Add(0, "[" + item.Text + "]", item, ((IMenuItemController)item).Activate, item.Text);
        }
        Walk(content, 0, null, null);
        if (tabs != null)
        {
            Lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(c => (c == tabs.CurrentPage ? "*" : "") + c.Title + (c.GetBadgeCount() > 0 ? $" ({c.GetBadgeCount()})" : ""))));
            foreach (var child in tabs.Children)
            {
                Add(0, null, child, () =>
                {
                    if (tabs.CurrentPage != child)
                    {
                        tabs.CurrentPage = child;
                    }
                    else if (child is NavigationPage nav)
                    {
                        nav.PopToRootAsync();
                    }
                }, child.Title);
            }
        }
    }

    public void Walk(Element e, int d, Element rowRoot, Action rowTap)
    {
        if (e == null || e is VisualElement ve && !ve.IsVisible)
        {
            return;
        }
        Action tap = () => Tap(e, rowRoot, rowTap);
        switch (e)
        {
            case Label l:
                foreach (var span in l.FormattedText?.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
                {
                    Add(d, null, l, () => Fire(span.GestureRecognizers, l), Flat(span.Text));
                }
                var text = Flat(l.FormattedText?.ToString() ?? l.Text);
                Add(d, text == "" ? null : text, l, tap, l.StyleId, text);
                return;
            case Button b:
                Add(d, "[" + (b.Text ?? b.StyleId) + "]" + (b.IsEnabled ? "" : " (disabled)"), b, tap, b.StyleId, b.Text);
                return;
            case InputView iv:
                var secret = (iv as Entry)?.IsPassword == true && !string.IsNullOrEmpty(iv.Text);
                Input(d, iv is Entry ? "entry" : iv is Editor ? "editor" : "search", iv, secret ? new string('*', iv.Text.Length) : iv.Text, iv.Placeholder, tap);
                return;
            case Picker p:
                Input(d, "picker", p, p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : null, p.Title, tap);
                return;
            case DatePicker dp:
                var empty = dp.GetType().GetProperty("NullableDate") is var nd && nd != null && nd.GetValue(dp) == null;
                // This ignores the picker's Format property and the device culture, so every date
                // shows as day.month.year, and a null NullableDate shows the empty placeholder.
                Input(d, "date", dp, empty ? "" : dp.Date.ToString("dd.MM.yyyy"), "", tap);
                return;
            case Switch sw:
                Add(d, (Check(sw.IsToggled) + " " + Name(sw)).TrimEnd(), sw, tap, sw.StyleId);
                return;
            case CheckBox cb:
                Add(d, (Check(cb.IsChecked) + " " + Name(cb)).TrimEnd(), cb, tap, cb.StyleId);
                return;
            case WebView w:
                // No page is loaded or drawn: the line shows the URL, or for HTML only its first
                // non-blank line, trimmed.
                var source = w.Source is UrlWebViewSource u ? u.Url : (w.Source as HtmlWebViewSource)?.Html?.Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s != "");
                Add(d, "[web] " + source, w, tap, w.StyleId);
                return;
            case Image i:
                var file = (i.Source as FileImageSource)?.File;
                // Unlike a phone, which draws every visible image, an image gets a line only when
                // it or a view above it within its row has a tap gesture; every image can still be
                // tapped by its file name, with or without extension.
                Add(d, file != null && Tappable(i, rowRoot) ? "<img " + file + ">" : null, i, tap, i.StyleId, file, file == null ? null : Path.GetFileNameWithoutExtension(file));
                return;
            case ListView lv:
                List(lv, d);
                return;
        }
        if (e is View && e.GetType().GetProperty("IsChecked")?.GetValue(e) is bool on)
        {
            var inner = new Screen();
            foreach (var c in ((IElementController)e).LogicalChildren)
            {
                inner.Walk(c, 0, rowRoot, rowTap);
            }
            var text = string.Join(" ", inner.Lines.Select(s => s.Trim()).Where(s => !s.StartsWith("<img")));
            Add(d, Check(on) + " " + text, e, tap, new[] { e.StyleId, text }.Concat(inner.Targets.SelectMany(t => t.Keys)).ToArray());
            return;
        }
        if (!string.IsNullOrEmpty(e.StyleId))
        {
            Add(d, null, e, tap, e.StyleId);
        }
        IEnumerable<Element> children = ((IElementController)e).LogicalChildren;
        if (e is Grid)
        {
            children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
        }
        foreach (var child in children.ToList())
        {
            Walk(child, d, rowRoot, rowTap);
        }
    }

    /// <summary>A list shows a screenful of rows from its scroll position, raising ItemAppearing for the newly shown.</summary>
    private void List(ListView list, int d)
    {
        var w = windows.GetOrCreateValue(list);
        if (w.Source != list.ItemsSource)
        {
            // A new source starts the list from its top.
            w.Source = list.ItemsSource;
            w.Top = 0;
        }
        var cells = list.TemplatedItems.ToList();
        int n = cells.Count;
        w.Top = Math.Max(0, Math.Min(w.Top, n - ListRows));
        int end = Math.Min(n, w.Top + ListRows);
        Add(d, "<list" + (string.IsNullOrEmpty(list.StyleId) ? "" : " " + list.StyleId) + ": " + (n == 0 ? "empty" : $"{w.Top + 1}-{end} of {n}") + (list.IsRefreshing ? ", refreshing" : "") + ">", list, null, list.StyleId);
        if (w.Top == 0)
        {
            Walk(list.HeaderElement, d, null, null);
        }
        var shown = new HashSet<object>();
        for (int i = w.Top; i < end; i++)
        {
            var cell = cells[i];
            var index = i;
            shown.Add(cell.BindingContext ?? cell);
            if (!w.Shown.Contains(cell.BindingContext ?? cell))
            {
                Appearing.Add(() => list.SendCellAppearing(cell));
            }
            Row(d, cell is ViewCell vc ? vc.View : cell, () => list.NotifyRowTapped(index, cell), cell.BindingContext);
        }
        w.Shown = shown;
        if (end == n)
        {
            Walk(list.FooterElement, d, null, null);
        }
    }

    private void Row(int d, Element root, Action rowTap, object item)
    {
        int start = Lines.Count;
        if (root is TextCell tc)
        {
            Add(d + 1, tc.Text, tc, rowTap, tc.Text);
            Add(d + 1, string.IsNullOrEmpty(tc.Detail) ? null : tc.Detail, tc, rowTap, tc.Detail);
        }
        else
        {
            Walk(root, d + 1, root, rowTap);
        }
        if (Lines.Count == start)
        {
            Add(d + 1, item?.ToString() ?? "", root, rowTap, item?.ToString());
        }
        Lines[start] = Lines[start].Substring(0, 2 * d) + "- " + Lines[start].Substring(2 * d + 2);
    }

    public static void Scroll(ListView list) => windows.GetOrCreateValue(list).Top += ListRows;

    /// <summary>A tap as the phone delivers it: to the control, else the nearest tap gesture, else the list row it is in.</summary>
    private static void Tap(Element e, Element rowRoot, Action rowTap)
    {
        switch (e)
        {
            case Button b:
                b.SendClicked();
                return;
            case Switch s:
                s.IsToggled ^= s.IsEnabled;
                return;
            case CheckBox c:
                c.IsChecked ^= c.IsEnabled;
                return;
        }
        for (var p = e; p != null && !(p is Page); p = p.Parent)
        {
            // A disabled view takes no part in hit testing: the tap goes to what lies under it.
            if (p is View v && v.IsEnabled && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                Fire(v.GestureRecognizers, v);
                return;
            }
            if (p == rowRoot)
            {
                break;
            }
        }
        rowTap?.Invoke();
    }

    private static void Fire(IEnumerable<IGestureRecognizer> gestures, View view)
    {
        foreach (var g in gestures.OfType<TapGestureRecognizer>().ToList())
        {
            g.SendTapped(view);
        }
    }

    private static bool Tappable(Element e, Element rowRoot)
    {
        for (var p = e; p != null && !(p is Page) && p != rowRoot; p = p.Parent)
        {
            if (p is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                return true;
            }
        }
        return false;
    }

    private void Input(int d, string kind, View view, string text, string placeholder, Action tap)
    {
        var owner = Owner(view);
        var name = string.IsNullOrEmpty(view.StyleId) ? owner?.StyleId : view.StyleId;
        Add(d, "<" + kind + (string.IsNullOrEmpty(name) ? "" : " " + name) + ": " + (string.IsNullOrEmpty(text) ? placeholder : text) + ">", view, tap,
            view.StyleId, owner?.StyleId, owner?.GetType().GetProperty("Title")?.GetValue(owner) as string, placeholder);
    }

    /// <summary>The custom control an input sits in (e.g. an entry with a title), which names it.</summary>
    private static Element Owner(Element e)
    {
        var p = e.Parent;
        for (int i = 0; i < 3 && p != null && !(p is Page) && !(p is Cell); i++, p = p.Parent)
        {
            if (p.GetType().Assembly != typeof(View).Assembly)
            {
                return p;
            }
        }
        return null;
    }

    private static string Name(Element e) => string.IsNullOrEmpty(e.StyleId) ? Owner(e)?.StyleId : e.StyleId;
    private static string Check(bool on) => on ? "(x)" : "( )";
    public static string Flat(string text) => Regex.Replace(text ?? "", @"\s*\r?\n\s*", " / ").Trim();
}
