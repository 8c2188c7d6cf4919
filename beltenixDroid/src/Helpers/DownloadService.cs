/*
 * Saves a byte array as a file in the public Downloads folder, then launches an activity to view
 * it. The MIME type sent with the view intent is chosen from the file's extension. Everything from
 * writing to launching runs inside one try block, so any exception skips the remaining steps.
 */
using System;
using System.IO;
using Android.Content;
using Android.Net;
using Norvavia_Helpers = beltenix.Helpers;

namespace beltenix.Droid.Helpers
{
    public class DownloadService : Norvavia_Helpers.IDownloadService
    {
        /// <summary>
        /// Writes the bytes to the public Downloads folder, replacing any file of that name, then
        /// opens a viewer. Returns the saved path, or an empty string on any failure.
        /// </summary>
        public string DownloadFile(byte[] fileData, string fileName)
        {
            var context = Android.App.Application.Context;

            try
            {
                // For fileName "report.pdf" this gives the storage root path followed by
                // "/Download/report.pdf".
                string path = Android.OS.Environment.ExternalStorageDirectory.Path + "/" + Android.OS.Environment.DirectoryDownloads + "/" + fileName;
                System.IO.File.WriteAllBytes(path, fileData);

                var file = new Java.IO.File(path);
                file.SetReadable(true);

                string mimeType = "";
                var ext = System.IO.Path.GetExtension(path).ToLower();
                switch (ext)
                {
                    case ".txt":
                        mimeType = "text/plain";
                        break;
                    // The old and new Word extensions are sent with the same type, as are the two
                    // Excel extensions below.
                    case ".doc":
                    case ".docx":
                        mimeType = "application/msword";
                        break;
                    case ".pdf":
                        mimeType = "application/pdf";
                        break;
                    case ".xls":
                    case ".xlsx":
                        mimeType = "application/vnd.ms-excel";
                        break;
                    case ".jpg":
                    case ".jpeg":
                        mimeType = "image/jpeg";
                        break;
                    case ".png":
                        mimeType = "image/png";
                        break;
                    default:
                        mimeType = "*/*";
                        break;
                }

                var uri = Android.Net.Uri.FromFile(file);
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, mimeType);
                // NewTask is needed because the activity is started from the application context,
                // not from an activity.
                intent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
                context.StartActivity(intent);

                return path;
            }
            catch (Exception)
            {
                // Also reached when the file was already written but starting the viewer failed,
                // so an empty result does not mean nothing was saved.
                return string.Empty;
            }
        }
    }
}
