/*
 * Downloads a URL's bytes asynchronously with a WebClient, writes them into the app's Personal
 * folder, and passes the saved path to the callback once the download completes.
 */
using System;
using System.IO;
using System.Net;

namespace telverio
{
    class ImageTools
    {
        public delegate void onImageCompleteDownload(string localFilePath);

        public static void DownloadImage(string url, onImageCompleteDownload callback)
        {
            WebClient wc = new WebClient();
            // If the download failed, no file is written and callback is called with null.
            wc.DownloadDataCompleted += (s,e) => {
                wc.Dispose();
                if (e.Error != null)
                {
                    callback (null);
                    return;
                }
                byte[] bytes = e.Result;
                string folder = Environment.GetFolderPath(
                        Environment.SpecialFolder.Personal);

                // The name is the text after the URL's last slash, so URLs ending alike overwrite
                // one file through WriteAllBytes.
                string filename = Path.GetFileName (url);

                // Combine the strings into a file path
                string path = Path.Combine (folder, filename);

                File.WriteAllBytes(path, bytes);

                callback (path);

                e = null;
            };
            // An invalid URL throws here, before the callback can run.
            Uri uri = new Uri(url);
            wc.DownloadDataAsync(uri);
        }
    }
}
