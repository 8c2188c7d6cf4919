// Stands in for the phone (Android) that hosts the app: starts it as MainActivity does and lets typed commands tap it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Refractored.XamForms.PullToRefresh;
using Rg.Plugins.Popup.Pages;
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
    private const int BusyMs = 3000;
    private const int CapMs = 15000;
    private readonly MainLoop main = new MainLoop();
    private readonly List<object> dialogs = new List<object>();
    private readonly List<string> notes = new List<string>();
    private List<Page> shown = new List<Page>();
    private PlatformServices services;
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
        var context = new CommandContext(main);
        SynchronizationContext.SetSynchronizationContext(context);
        try
        {
            Device.PlatformServices = services = new PlatformServices(main, uri => notes.Add("[open] " + uri));
            Ticker.SetDefault(null);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore());
            DependencyService.Register<beltenix.Helpers.IReadHtmlService, ReadHtmlService>();
            DependencyService.Register<beltenix.Helpers.IDownloadService, DownloadService>();
            DependencyService.Register<beltenix.Helpers.IFirebaseRefresh, FirebaseRefresh>();
            // A fresh app process: no messages heard by the pages of an app started before.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => dialogs.Add(a));
            MessagingCenter.Subscribe<object, string>(this, "Toast", (s, m) => notes.Add("~ " + m));
            var server = new Uri(Environment.GetEnvironmentVariable("BELTENIX_SERVER") ?? "http://127.0.0.1:5080").GetLeftPart(UriPartial.Authority);
            beltenix.Constants.serverUri = server + new Uri(beltenix.Constants.serverUri).PathAndQuery;
            beltenix.Constants.authServiceUri = server + new Uri(beltenix.Constants.authServiceUri).PathAndQuery;
            beltenix.Constants.restorePasswordUri = server + new Uri(beltenix.Constants.restorePasswordUri).PathAndQuery;
            // A fresh app process: no handlers or popups left by an app started before in this process.
            var push = CrossFirebasePushNotification.Current;
            foreach (var field in push.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
            {
                field.SetValue(push, null);
            }
            while (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
            }
            FirebasePushNotificationManager.Initialize(null, false);
            Application.SetCurrentApplication(new beltenix.App());
        }
        catch (Exception e)
        {
            notes.Add("!! " + e);
        }
        started.SetResult(Settle(context));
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
            // On a phone this stops the app; here it is shown on the next screen.
            notes.Add("!! " + e.GetType().Name + ": " + e.Message);
        }
    }

    private string Execute(string command)
    {
        var context = new CommandContext(main);
        SynchronizationContext.SetSynchronizationContext(context);
        var verb = command.Split(' ')[0];
        var rest = command.Substring(verb.Length).Trim();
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
                    error = Act(rest, t => { if (Up(t.Element, e => e is ListView) is ListView list) global::Screen.Scroll(list); });
                    break;
                case "pull":
                    error = Act(rest, t => Pull(Up(t.Element, e => e is PullToRefreshLayout || e is ListView l && l.IsPullToRefreshEnabled)));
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
        var screen = Settle(context);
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

    /// <summary>type TARGET TEXT: TARGET is "quoted", or the longest run of leading words that names something.</summary>
    private string Type(string rest)
    {
        var targets = Targets();
        var words = rest.Split(' ');
        Target target = null;
        string text = null;
        var quote = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : -1;
        if (quote > 0)
        {
            target = Find(targets, rest.Substring(1, quote - 1));
            text = rest.Substring(quote + 1).Trim();
        }
        for (int n = words.Length; n > 0 && target == null && quote < 0; n--)
        {
            target = Find(targets, string.Join(" ", words.Take(n)));
            text = string.Join(" ", words.Skip(n));
        }
        switch (target?.Element == null ? null : Inputs(target.Element).FirstOrDefault())
        {
            case null:
                return "? no " + rest;
            case InputView e:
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
        }
        return null;
    }

    /// <summary>The screen's targets now; rows that came into view meanwhile get their ItemAppearing.</summary>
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

    private static Element Up(Element e, Func<Element, bool> match)
    {
        while (e != null && !match(e))
        {
            e = e.Parent;
        }
        return e;
    }

    /// <summary>A pull: the refresh layout's Refresh, or a ListView's own pull-to-refresh.</summary>
    private static void Pull(Element e)
    {
        (e as PullToRefreshLayout)?.Refresh();
        (e as ListView)?.BeginRefresh();
    }

    #endregion

    #region Screen

    /// <summary>The pages now shown, from the root up: main page or top modal, into navigation and tab pages, then a popup.</summary>
    private List<Page> Chain()
    {
        var chain = new List<Page>();
        var root = Application.Current?.MainPage;
        foreach (var start in new[] { root?.Navigation.ModalStack.LastOrDefault() ?? root, PopupNavigation.Instance.PopupStack.LastOrDefault() })
        {
            for (var page = start; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                chain.Add(page);
            }
        }
        return chain;
    }

    /// <summary>As a platform does when pages are shown and hidden: Disappearing to those gone, Appearing to those come.</summary>
    private bool UpdatePages()
    {
        var chain = Chain();
        var gone = shown.Except(chain).Reverse().ToList();
        var come = chain.Except(shown).ToList();
        shown = chain;
        gone.ForEach(p => p.SendDisappearing());
        foreach (var page in come)
        {
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }
        return gone.Count + come.Count > 0;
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
        var menu = (top as MenuContainerPage)?.SlideMenu;
        var mark = menu?.IsShown == true ? " (menu)" : top is PopupPage ? " (popup)" : root.Navigation.ModalStack.Count > 0 ? " (modal)" : "";
        screen.Page(top, mark, mark == "" ? chain.OfType<TabbedPage>().LastOrDefault() : null, menu?.IsShown == true ? menu : (top as ContentPage)?.Content);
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
        var alert = dialog as AlertArguments;
        var sheet = dialog as ActionSheetArguments;
        screen.Lines.Add("! " + global::Screen.Flat(alert != null ? alert.Title : sheet.Title));
        if (alert != null)
        {
            screen.Lines.Add(global::Screen.Flat(alert.Message));
        }
        var buttons = alert != null ? new[] { alert.Accept, alert.Cancel } : sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel);
        foreach (var text in buttons.Where(b => b != null))
        {
            screen.Add(0, "[" + text + "]", null, () => Answer(text), text);
        }
    }

    /// <summary>Answers the dialog shown: with a button's text, or null for the back button.</summary>
    private void Answer(string button)
    {
        var dialog = dialogs[0];
        dialogs.RemoveAt(0);
        if (dialog is AlertArguments alert)
        {
            alert.SetResult(button != null && button == alert.Accept);
        }
        else if (dialog is ActionSheetArguments sheet)
        {
            sheet.SetResult(button ?? sheet.Cancel);
        }
    }

    /// <summary>The hardware back button: cancels a dialog, else closes the menu or popup, else goes to the page on top.</summary>
    private void Back()
    {
        var top = Chain().LastOrDefault();
        var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
        var root = Application.Current.MainPage;
        if (dialogs.Count > 0)
        {
            Answer(null);
        }
        else if (top is MenuContainerPage page && page.SlideMenu?.IsShown == true)
        {
            page.HideMenu();
        }
        else if (popup != null)
        {
            if (!popup.SendBackButtonPressed())
            {
                PopupNavigation.Instance.PopAsync();
            }
        }
        else
        {
            (root.Navigation.ModalStack.LastOrDefault() ?? root).SendBackButtonPressed();
        }
    }

    /// <summary>
    /// Runs the main queue until it has been quiet (no work but running timers, no HTTP in flight) for a
    /// while, longer while async handlers started by this command still run (unless a dialog waits for
    /// the user); sends page and list-row appearing as the screen changes; then the screen.
    /// </summary>
    private string Settle(CommandContext context)
    {
        var cap = Stopwatch.StartNew();
        var quiet = Stopwatch.StartNew();
        while (cap.ElapsedMilliseconds < CapMs)
        {
            var item = main.Take(20);
            RunItem(item);
            if (item?.Timer == false || PlatformServices.HttpActive > 0 || services?.Waiting > 0 || UpdatePages())
            {
                quiet.Restart();
            }
            if (quiet.ElapsedMilliseconds >= (context.Operations > 0 && dialogs.Count == 0 ? BusyMs : QuietMs))
            {
                var appearing = Build(false).Appearing;
                if (appearing.Count == 0)
                {
                    break;
                }
                appearing.ForEach(a => a());
                quiet.Restart();
            }
        }
        return string.Join("\n", Build(true).Lines);
    }

    #endregion
}
