// Shared fixture: the app on the phone stand-in against the BPM server stand-in, each test with its own phone storage.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using Xunit;

/// <summary>Tests that drive the app run one at a time: Xamarin.Forms and the app are one per process.</summary>
[CollectionDefinition("phone", DisableParallelization = true)]
public class PhoneCollection
{
}

/// <summary>
/// Starts the server stand-in on a free port and a phone whose BELTENIX_SERVER points at it and whose
/// BELTENIX_HOME is a new temporary folder. <see cref="Run"/> types one command and returns the screen.
/// </summary>
public sealed class PhoneHarness : IDisposable
{
    public PhoneHarness()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server.Start(port);
        Environment.SetEnvironmentVariable("BELTENIX_SERVER", "http://127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("BELTENIX_HOME", Home);
        Phone = Phone.Start();
    }

    public BpmServer.Server Server { get; } = new BpmServer.Server();

    public string Home { get; } = Path.Combine(Path.GetTempPath(), "beltenix-" + Guid.NewGuid().ToString("N"));

    public Phone Phone { get; private set; }

    public string Screen => Phone.Screen;

    public string Run(string command) => Phone.Run(command);

    /// <summary>Runs the command, then looks again until one of the texts shows (work on the thread pool shows late).</summary>
    public string Until(string command, params string[] any)
    {
        var screen = Run(command);
        for (var i = 0; i < 50 && !any.Any(screen.Contains); i++)
        {
            Thread.Sleep(100);
            screen = Run("show");
        }
        return screen;
    }

    public string SignIn(string login, string password)
    {
        Run("type txtlogin " + login);
        Run("type txtpass " + password);
        return Until("tap Вход", "tabs:", "Неверный");
    }

    /// <summary>Closes the app and starts it again on the same storage, as after a phone restart.</summary>
    public string Restart()
    {
        Phone.Dispose();
        Phone = Phone.Start();
        return Phone.Screen;
    }

    public void Dispose()
    {
        Phone.Dispose();
        Server.Stop();
        if (Directory.Exists(Home))
        {
            Directory.Delete(Home, true);
        }
    }
}
