// Stands in for the phone (Android) that hosts the app: the device services the shared code asks DependencyService for.
using System;
using System.IO;
using beltenix.Helpers;
using Plugin.FirebasePushNotification;

/// <summary>Reads NAME.EXT from the Android head's Assets, the file the Android app ships.</summary>
internal sealed class ReadHtmlService : IReadHtmlService
{
    public string ReadHtml(string fileName, string ofType)
    {
        foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "beltenixDroid")))
                {
                    return File.ReadAllText(Path.Combine(dir.FullName, "beltenixDroid", "Assets", fileName + "." + ofType));
                }
            }
        }
        throw new FileNotFoundException(fileName + "." + ofType);
    }
}

/// <summary>Writes the bytes to the phone's Download folder and opens them; the saved path, or "" on failure.</summary>
internal sealed class DownloadService : IDownloadService
{
    public string DownloadFile(byte[] fileData, string fileName)
    {
        try
        {
            var path = Path.Combine(Phone.Home, "Download", fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, fileData);
            Xamarin.Forms.Device.OpenUri(new Uri(path));
            return path;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}

internal sealed class FirebaseRefresh : IFirebaseRefresh
{
    public void UpdateToken() => FirebasePushNotificationManager.Initialize(null, true);
}
