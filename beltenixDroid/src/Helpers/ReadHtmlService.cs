/*
 * Reads a text file bundled in the Android app's assets, named from a base name and extension, and
 * returns its whole contents.
 */
using System.IO;
using NORVAVIA_Helpers = beltenix.Helpers;

namespace beltenix.Droid.Helpers
{
    public class ReadHtmlService : NORVAVIA_Helpers.IReadHtmlService
    {
        public string ReadHtml(string fileName, string ofType)
        {
            var file = fileName + "." + ofType;
            using (StreamReader reader = new StreamReader(Android.App.Application.Context.Assets.Open(file)))
                return reader.ReadToEnd();
        }
    }
}
