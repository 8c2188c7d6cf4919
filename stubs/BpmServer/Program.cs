// Stands in for the company's BPM server (OData v2 entity data service): the console program that runs it.
using System;
using System.Threading;

namespace BpmServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("BPM_PORT") ?? "5080");
            new Server().Start(port);
            Console.WriteLine($"BPM server stand-in on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
