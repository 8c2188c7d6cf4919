// Stands in for the phone (Android) that hosts the app: starts it as MainActivity does and lets typed commands tap it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Refractored.XamForms.PullToRefresh;
using Rg.Plugins.Popup.Services;
using SlideOverKit;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

/// <summary>
/// The phone with the app on it. <see cref="Run"/> takes one command (show, type, tap, back, scroll,
/// pull, notify, quit), lets the app settle and returns the screen.
/// </summary>
public sealed class Phone : IDisposable
{
    private const int QuietMs = 200;
    private const int CapMs = 15000;
    private readonly MainLoop main = new MainLoop();
    private readonly List<object> dialogs = new List<object>();
    private readonly List<string> notes = new List<string>();
    private List<Page> shown = new List<Page>();
    private bool quit;

    private Phone()
    {
    }

    /// <summary>The phone's storage folder: BELTENIX_HOME, or ~/.beltenix.</summary>
    public static string Home => Environment.GetEnvironmentVariable("BELTENIX_HOME")
        ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".beltenix");

    /// <summary>The screen after the last command (after start, the app's first screen).</summary>
    public string Screen { get; private set; }

    /// <summary>Starts the app on a new phone (its own main thread) and waits for its first screen.</summary>
    public static Phone Start()
    {
        var phone = new Phone();
        var started = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        phone.main.Thread = new Thread(() => phone.Main(started)) { IsBackground = true, Name = "main" };
        phone.main.Thread.Start();
        phone.Screen = started.Task.GetAwaiter().GetResult();
        return phone;
    }

    /// <summary>Runs one command as the user would and returns the screen once the app has settled.</summary>
    public string Run(string command)
    {
        if (quit)
        {
            return "";
        }
        var done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        main.Post(() => done.SetResult(Execute(command.Trim())));
        return Screen = done.Task.GetAwaiter().GetResult();
    }

    public void Dispose() => Run("quit");

    private void Main(TaskCompletionSource<string> started)
    {
        SynchronizationContext.SetSynchronizationContext(main);
        try
        {
            Device.PlatformServices = new PlatformServices(main, uri => notes.Add("[open] " + uri));
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore());
            DependencyService.Register<beltenix.Helpers.IReadHtmlService, ReadHtmlService>();
            DependencyService.Register<beltenix.Helpers.IDownloadService, DownloadService>();
            DependencyService.Register<beltenix.Helpers.IFirebaseRefresh, FirebaseRefresh>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => dialogs.Add(a));
            MessagingCenter.Subscribe<object, string>(this, "Toast", (s, m) => notes.Add("~ " + m));
            var server = new Uri(Environment.GetEnvironmentVariable("BELTENIX_SERVER") ?? "http://127.0.0.1:5080").GetLeftPart(UriPartial.Authority);
            beltenix.Constants.serverUri = server + new Uri(beltenix.Constants.serverUri).PathAndQuery;
            beltenix.Constants.authServiceUri = server + new Uri(beltenix.Constants.authServiceUri).PathAndQuery;
            beltenix.Constants.restorePasswordUri = server + new Uri(beltenix.Constants.restorePasswordUri).PathAndQuery;
            Application.SetCurrentApplication(new beltenix.App());
        }
        catch (Exception e)
        {
            notes.Add("!! " + e);
        }
        started.SetResult(Settle());
        while (!quit)
        {
            RunItem(main.Take(Timeout.Infinite));
        }
        MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
        MessagingCenter.Unsubscribe<object, string>(this, "Toast");
    }

    private void RunItem((Action Action, bool Timer)? item)
    {
        try
        {
            item?.Action();
        }
        catch (Exception e)
        {
            // On a phone this would stop the app; here it is shown on the next screen.
            notes.Add("!! " + e.GetType().Name + ": " + e.Message);
        }
    }

    private string Execute(string command)
    {
        var space = command.IndexOf(' ');
        var verb = space < 0 ? command : command.Substring(0, space);
        var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
        string error = null;
        try
        {
            switch (verb)
            {
                case "show":
                case "":
                    break;
                case "quit":
                    quit = true;
                    return "";
                case "back":
                    Back();
                    break;
                case "tap":
                    error = Act(rest, t => t.Tap?.Invoke());
                    break;
                case "type":
                    error = Type(rest);
                    break;
                case "scroll":
                    error = Act(rest, t => Scroll(t.Element));
                    break;
                case "pull":
                    error = Act(rest, t => Pull(t.Element));
                    break;
                case "notify":
                    CrossFirebasePushNotification.Current.OpenNotification(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => (object)(p.Length > 1 ? p[1] : "")));
                    break;
                default:
                    error = "? unknown command " + verb;
                    break;
            }
        }
        catch (Exception e)
        {
            notes.Add("!! " + e.GetType().Name + ": " + e.Message);
        }
        var screen = Settle();
        return error == null ? screen : error + "\n" + screen;
    }

    #region Targets

    private string Act(string name, Action<Target> act)
    {
        var target = Find(Targets(), name);
        if (target == null)
        {
            return "? no " + name;
        }
        act(target);
        return null;
    }

    /// <summary>type TARGET TEXT: TARGET is the longest run of leading words that names something (or "quoted").</summary>
    private string Type(string rest)
    {
        var targets = Targets();
        var words = rest.Split(' ');
        Target target = null;
        string text = null;
        if (rest.StartsWith("\"") && rest.IndexOf('"', 1) > 0)
        {
            target = Find(targets, rest.Substring(1, rest.IndexOf('"', 1) - 1));
            text = rest.Substring(rest.IndexOf('"', 1) + 1).Trim();
        }
        for (int n = words.Length; n > 0 && target == null; n--)
        {
            target = Find(targets, string.Join(" ", words.Take(n)));
            text = string.Join(" ", words.Skip(n));
        }
        if (target == null)
        {
            return "? no " + words[0];
        }
        var input = Inputs(target.Element).FirstOrDefault();
        switch (input)
        {
            case Entry e:
                e.Text = text;
                break;
            case Editor e:
                e.Text = text;
                break;
            case SearchBar e:
                e.Text = text;
                break;
            case DatePicker e:
                e.Date = DateTime.ParseExact(text, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                break;
            case Picker e:
                var index = e.Items.IndexOf(text);
                index = index >= 0 ? index : e.Items.ToList().FindIndex(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    return "? no " + text + " in " + (e.StyleId ?? e.Title);
                }
                e.SelectedIndex = index;
                break;
            default:
                return "? no input " + words[0];
        }
        return null;
    }

    private List<Target> Targets()
    {
        var screen = Build(false);
        screen.Appearing.ForEach(a => a());
        return screen.Targets;
    }

    private static IEnumerable<View> Inputs(Element e)
    {
        if (e is InputView || e is Picker || e is DatePicker)
        {
            return new[] { (View)e };
        }
        return ((IElementController)e).LogicalChildren.Where(c => !(c is VisualElement v) || v.IsVisible).SelectMany(Inputs);
    }

    private static Target Find(List<Target> targets, string name) =>
        targets.FirstOrDefault(t => t.Keys.Contains(name))
        ?? targets.FirstOrDefault(t => t.Keys.Any(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)));

    private static void Scroll(Element e)
    {
        for (; e != null && !(e is ListView || e is ItemsView); e = e.Parent)
        {
        }
        global::Screen.Scroll(e);
    }

    private static void Pull(Element e)
    {
        for (; e != null; e = e.Parent)
        {
            if (e is PullToRefreshLayout layout)
            {
                layout.Refresh();
                return;
            }
            if (e is ListView list && list.IsPullToRefreshEnabled)
            {
                list.BeginRefresh();
                return;
            }
        }
    }

    #endregion

    #region Screen

    /// <summary>The pages now shown, from the root to the top: main page or top modal, into navigation and tab pages, then a popup.</summary>
    private List<Page> Chain()
    {
        var chain = new List<Page>();
        void Add(Page page)
        {
            for (; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                chain.Add(page);
            }
        }
        var root = Application.Current?.MainPage;
        Add(root?.Navigation.ModalStack.LastOrDefault() ?? root);
        Add(PopupNavigation.Instance.PopupStack.LastOrDefault());
        return chain;
    }

    /// <summary>As a platform does when pages are shown and hidden: Disappearing to those gone, Appearing to those come.</summary>
    private bool UpdatePages()
    {
        var chain = Chain();
        var changed = false;
        foreach (var page in shown.Except(chain).Reverse())
        {
            page.SendDisappearing();
            changed = true;
        }
        foreach (var page in chain.Except(shown))
        {
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            changed = true;
        }
        shown = chain;
        return changed;
    }

    private Screen Build(bool final)
    {
        var screen = new Screen();
        var chain = Chain();
        var top = chain.LastOrDefault();
        if (top == null)
        {
            screen.Lines.Add("== (nothing)");
            return screen;
        }
        var root = Application.Current.MainPage;
        var mark = top is Rg.Plugins.Popup.Pages.PopupPage ? " (popup)" : root.Navigation.ModalStack.Count > 0 ? " (modal)" : "";
        var menu = (top as MenuContainerPage)?.SlideMenu;
        if (menu?.IsShown == true)
        {
            mark = " (menu)";
        }
        var content = menu?.IsShown == true ? menu : (top as ContentPage)?.Content;
        screen.Page(top, mark, mark == "" ? chain.OfType<TabbedPage>().LastOrDefault() : null, content);
        if (dialogs.Count > 0)
        {
            // A dialog is modal: only its buttons take taps.
            screen.Targets.Clear();
            Dialog(screen, dialogs[0]);
        }
        if (chain.Append(root).Any(p => p.IsBusy))
        {
            screen.Lines.Add("(busy)");
        }
        screen.Lines.AddRange(notes);
        if (final)
        {
            notes.Clear();
        }
        return screen;
    }

    private void Dialog(Screen screen, object dialog)
    {
        void Button(string text, Action answer)
        {
            if (text != null)
            {
                screen.Add(0, "[" + text + "]", null, () => { dialogs.Remove(dialog); answer(); }, text);
            }
        }
        if (dialog is AlertArguments alert)
        {
            screen.Lines.Add("! " + global::Screen.Flat(alert.Title));
            screen.Lines.Add(global::Screen.Flat(alert.Message));
            Button(alert.Accept, () => alert.SetResult(true));
            Button(alert.Cancel, () => alert.SetResult(false));
        }
        else if (dialog is ActionSheetArguments sheet)
        {
            screen.Lines.Add("! " + global::Screen.Flat(sheet.Title));
            foreach (var b in sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel))
            {
                Button(b, () => sheet.SetResult(b));
            }
        }
    }

    /// <summary>The hardware back button: cancels a dialog, else closes the menu or popup, else goes to the page on top.</summary>
    private void Back()
    {
        if (dialogs.Count > 0)
        {
            var dialog = dialogs[0];
            dialogs.RemoveAt(0);
            (dialog as AlertArguments)?.SetResult(false);
            (dialog as ActionSheetArguments)?.SetResult((dialog as ActionSheetArguments).Cancel);
            return;
        }
        var top = Chain().LastOrDefault();
        if (top is MenuContainerPage menuPage && menuPage.SlideMenu?.IsShown == true)
        {
            menuPage.HideMenu();
            return;
        }
        var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
        if (popup != null)
        {
            if (!popup.SendBackButtonPressed())
            {
                PopupNavigation.Instance.PopAsync();
            }
            return;
        }
        var root = Application.Current.MainPage;
        (root.Navigation.ModalStack.LastOrDefault() ?? root).SendBackButtonPressed();
    }

    /// <summary>
    /// Runs the main queue until it has been quiet (no work, no HTTP in flight) for a while, sending
    /// page and list-row appearing as the screen changes; then the screen.
    /// </summary>
    private string Settle()
    {
        var cap = Stopwatch.StartNew();
        var quiet = Stopwatch.StartNew();
        while (true)
        {
            var item = main.Take(20);
            if (item != null)
            {
                RunItem(item);
                if (!item.Value.Timer)
                {
                    quiet.Restart();
                }
                continue;
            }
            if (PlatformServices.HttpActive > 0 || UpdatePages())
            {
                quiet.Restart();
            }
            if (quiet.ElapsedMilliseconds >= QuietMs || cap.ElapsedMilliseconds > CapMs)
            {
                var screen = Build(false);
                if (screen.Appearing.Count == 0 || cap.ElapsedMilliseconds > CapMs)
                {
                    return string.Join("\n", Build(true).Lines);
                }
                screen.Appearing.ForEach(a => a());
                quiet.Restart();
            }
        }
    }

    #endregion
}
