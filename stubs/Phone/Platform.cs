// Stands in for the phone (Android) that hosts the app: the platform services Xamarin.Forms and the app ask for.
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

/// <summary>The main (UI) thread's queue.</summary>
internal sealed class MainLoop
{
    private readonly Queue<(Action Action, bool Timer)> queue = new Queue<(Action, bool)>();
    public Thread Thread;

    public void Post(Action action, bool timer = false)
    {
        lock (queue)
        {
            queue.Enqueue((action, timer));
            Monitor.Pulse(queue);
        }
    }

    /// <summary>The next queued action, waiting up to <paramref name="wait"/> ms for one; null if none came.</summary>
    public (Action Action, bool Timer)? Take(int wait)
    {
        lock (queue)
        {
            if (queue.Count == 0)
            {
                Monitor.Wait(queue, wait);
            }
            return queue.Count > 0 ? queue.Dequeue() : ((Action, bool)?)null;
        }
    }
}

/// <summary>
/// The main thread's SynchronizationContext while one command runs, so awaits resume on the main queue.
/// It counts the async void methods (event handlers, commands) started under it and not yet finished:
/// a command waits for its own, not for one an earlier command left running (a picker's spinner ends
/// only at the end of its turn, after the picker has closed).
/// </summary>
internal sealed class CommandContext : SynchronizationContext
{
    private readonly MainLoop main;
    private int operations;

    public CommandContext(MainLoop main) => this.main = main;

    public int Operations => Volatile.Read(ref operations);

    public override void Post(SendOrPostCallback d, object state) => main.Post(() => d(state));

    public override SynchronizationContext CreateCopy() => this;

    public override void OperationStarted() => Interlocked.Increment(ref operations);

    public override void OperationCompleted() => Interlocked.Decrement(ref operations);
}

internal sealed class PlatformServices : IPlatformServices
{
    private static int httpActive;
    private static MeterListener httpMeter;
    private readonly MainLoop main;
    private readonly Action<string> open;
    private readonly HashSet<Timer> timers = new HashSet<Timer>();
    private int waiting;

    public PlatformServices(MainLoop main, Action<string> open)
    {
        this.main = main;
        this.open = open;
        if (httpMeter == null)
        {
            httpMeter = new MeterListener
            {
                InstrumentPublished = (i, l) => { if (i.Meter.Name == "System.Net.Http" && i.Name == "http.client.active_requests") l.EnableMeasurementEvents(i); }
            };
            httpMeter.SetMeasurementEventCallback<long>((i, v, t, s) => Interlocked.Add(ref httpActive, (int)v));
            httpMeter.Start();
        }
    }

    /// <summary>HTTP requests the app has in flight.</summary>
    public static int HttpActive => Volatile.Read(ref httpActive);

    public bool IsInvokeRequired => Thread.CurrentThread != main.Thread;
    public OSAppTheme RequestedTheme => OSAppTheme.Light;
    public string RuntimePlatform => Device.Android;

    public void BeginInvokeOnMainThread(Action action) => main.Post(action);
    public Ticker CreateTicker() => new FrameTicker(main);
    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
    public string GetHash(string input) => GetMD5Hash(input);
    public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
    public Color GetNamedColor(string name) => Color.Default;
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
    public void OpenUriAction(Uri uri) => open(uri.OriginalString);
    public void QuitApplication() { }
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(Math.Min(widthConstraint, 360), 40));

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
        NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14
    };

    /// <summary>Timers not yet fired once: a delayed action is work still to come.</summary>
    public int Waiting => Volatile.Read(ref waiting);

    /// <summary>Real time: the callback runs on the main thread at each interval while it returns true.</summary>
    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        Timer timer = null;
        var fired = false;
        var stopped = false;
        Interlocked.Increment(ref waiting);
        timer = new Timer(_ => main.Post(() =>
        {
            if (!fired)
            {
                fired = true;
                Interlocked.Decrement(ref waiting);
            }
            if (!stopped && !callback())
            {
                stopped = true;
                lock (timers) { timers.Remove(timer); }
                timer.Dispose();
            }
        }, true));
        lock (timers) { timers.Add(timer); }
        timer.Change(interval, interval);
    }

    /// <summary>Animation frames at 60 per second on the main thread.</summary>
    private sealed class FrameTicker : Ticker, IDisposable
    {
        private readonly MainLoop main;
        private Timer timer;

        public FrameTicker(MainLoop main) => this.main = main;

        protected override void EnableTimer() => timer = new Timer(_ => main.Post(() => SendSignals(), true), null, 16, 16);

        protected override void DisableTimer() => timer?.Dispose();

        public void Dispose() => DisableTimer();
    }
}

internal sealed class PhoneInfo : DeviceInfo
{
    public override Size PixelScreenSize => new Size(1080, 1920);
    public override Size ScaledScreenSize => new Size(411, 731);
    public override double ScalingFactor => 2.625;
}

internal sealed class SystemResources : ISystemResourcesProvider
{
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}

/// <summary>Application.Properties, kept in memory while the app runs.</summary>
internal sealed class PropertiesStore : IDeserializer
{
    private IDictionary<string, object> saved = new Dictionary<string, object>();

    public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));

    public Task SerializePropertiesAsync(IDictionary<string, object> properties)
    {
        saved = new Dictionary<string, object>(properties);
        return Task.CompletedTask;
    }
}
