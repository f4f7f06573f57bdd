/*
 * Queues URLs and downloads them in the background into local folders chosen by the URL's
 * extension. Two static accessors each lazily create their own instance, one for images and one
 * for GPX, and each instance starts its polling thread in the constructor. AddUrl appends to
 * pendingDownloads under lockObj. The polling thread takes up to ten of the most recently added
 * URLs per pass and hands each to DownloadUrl through a GenericAsyncTask. It then waits until
 * every completion callback has fired and removes the finished URLs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Threading;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.App;


namespace telverio
{
    public class DownloadManager
    {
        /// <summary>
        /// Instance used for image URLs, created on the first AddImgUrlToDownload call.
        /// </summary>
        private static DownloadManager _imgDwnlMgr = null;

        /// <summary>
        /// Set together with mMetrics by PrepareResources; a non-null mMetrics marks that setup as
        /// done.
        /// </summary>
        private Android.Content.Res.Resources mResources;
        private Android.Util.DisplayMetrics mMetrics;

        /// <summary>
        /// lockObj guards list changes in AddUrl and in the removal step of ManageDownload;
        /// lockFile makes file writes in DownloadUrl take turns within one instance.
        /// </summary>
        public object lockObj = new object();
        public object lockFile = new object();
        /// <summary>
        /// Upper bound on how many URLs one polling pass starts.
        /// </summary>
        int nbDownloadsMax = 10;

        /// <summary>
        /// Each instance gets its own polling thread, whose loop in ManageDownload never exits.
        /// </summary>
        public DownloadManager()
        {
            Thread managerThread = new Thread(ManageDownload);
            managerThread.Start();
        }

        /// <summary>
        /// Separate instance for GPX URLs, so it keeps its own queue and thread apart from the
        /// image instance.
        /// </summary>
        static DownloadManager _gpxDwnlMgr = null;

        public static bool AddImgUrlToDownload(String url)
        {
            if (_imgDwnlMgr == null)
            {
                _imgDwnlMgr = new DownloadManager();
            }

            // Returns false when the URL is already queued on that instance.
            return _imgDwnlMgr.AddUrl(url);
        }

        public static bool AddGPXUrlToDownload(String url)
        {
            if (_gpxDwnlMgr == null)
            {
                _gpxDwnlMgr = new DownloadManager();
            }

            return _gpxDwnlMgr.AddUrl(url);
        }

        public List<String> pendingDownloads = new List<string>();

        /// <summary>
        /// Polls once a second and works in batches: start up to nbDownloadsMax tasks, wait for all
        /// of them, then drop the finished URLs from the queue.
        /// </summary>
        private void ManageDownload()
        {
            while (true)
            {
                // While the main activity reports it is paused, no batch starts and queued URLs
                // simply wait.
                if (pendingDownloads.Count > 0 && !Main.mainActivityInterface.isPaused())
                {
                    int downloadFinish = 0;
                    // With 14 queued URLs and a maximum of 10, nbDownloads is 10 and refDownload
                    // is 14, so indices 13 down to 4 are taken.
                    int nbDownloads = Math.Min(nbDownloadsMax, pendingDownloads.Count);
                    int refDownload = pendingDownloads.Count;

                    List<String> urlToRemove = new List<string>();
                    for (int i = 0; i < nbDownloads; ++i)
                    {
                        // Reads from the end of the list, so the newest URLs are downloaded first.
                        string url = pendingDownloads[refDownload - 1 - i];
                        GenericAsyncTask getTask = new GenericAsyncTask((string p) =>
                        {
                            string url2 = p;
                            Console.WriteLine("Start Dowload for " + i + "/" + nbDownloads + " of " + refDownload + " elements");
                            return DownloadUrl(url2);
                        },
                        (object result) =>
                        {
                            // DownloadUrl returns its input URL even when the download failed, so
                            // the result is always the URL. Failed URLs are therefore removed from
                            // the queue too.
                            string url2 = result as string;
                            urlToRemove.Add(url2);
                            Console.WriteLine("Dowload Finish for " + url2);

                            // This counter is what the wait loop below watches to know the batch
                            // is done.
                            ++downloadFinish;

                        });
                        getTask.Execute(url);
                    }

                    // Removal waits for every callback in the batch. URLs added meanwhile stay
                    // queued because removal goes by value.
                    while (downloadFinish < nbDownloads) { Thread.Sleep(0); }

                    lock (lockObj)
                    {
                        foreach (string url in urlToRemove)
                        {
                            pendingDownloads.Remove(url);
                        }
                    }

                }
                Thread.Sleep(1000);
            }

        }

        /// <summary>
        /// Builds a Resources object from the context's assets, the display metrics and the current
        /// configuration. The cast means the context must be an Activity.
        /// </summary>
        void PrepareResources(Android.Content.Context context)
        {
            if (mMetrics != null)
                return;

            mMetrics = new Android.Util.DisplayMetrics();

            ((Android.App.Activity)context).WindowManager.DefaultDisplay.GetMetrics(mMetrics);
            Android.Content.Res.AssetManager am = context.Assets;
            mResources = new Android.Content.Res.Resources(am, mMetrics, context.Resources.Configuration);
        }

        public BitmapDrawable LoadDrawableFromFile(string filename)
        {
            BitmapDrawable result = null;
            try
            {
                // The first call sets up resources from Main.mainActivity.
                if (mResources == null)
                    PrepareResources(Main.mainActivity);
                using (Bitmap bitmap = UITools.DecodeBitmap(filename, -1))
                {
                    result = new BitmapDrawable(mResources, bitmap);
                }
            }
            catch (Exception) { }

            // Null when resource setup or decoding throws.
            return result;
        }


        public bool AddUrl(String url)
        {
            lock (lockObj)
            {
                if (pendingDownloads.Contains(url))
                {
                    return false;
                }

                Console.WriteLine("Add url : " + url);
                pendingDownloads.Add(url);
            }
            return true;
        }

        /// <summary>
        /// Downloads a file from the web and saves it to the local filesystem.
        /// </summary>
        /// <param name="url">The URL of the file to download.</param>
        public String DownloadUrl(String url)
        {
            // Illustrations is the default folder. The .gpx, .db and .zip checks match the
            // substring anywhere in the URL and are tried in that order.
            String path = Path.Combine(ResourceManager.GetRootPath(), ResourceManager.GetFolder(ResourceManager.DIRECTORY.ILLUSTRATIONS));
            if (url.Contains(".gpx"))
            {
                path = Path.Combine(ResourceManager.GetRootPath(), ResourceManager.GetFolder(ResourceManager.DIRECTORY.GPX));
            } else if (url.Contains(".db"))
            {
                path = Path.Combine(ResourceManager.GetRootPath(), ResourceManager.GetFolder(ResourceManager.DIRECTORY.TILES));
            }
            else if (url.Contains(".zip"))
            {
                path = Path.Combine(ResourceManager.GetRootPath(), ResourceManager.GetFolder(ResourceManager.DIRECTORY.TILES));
            }


            byte[] img = null;
            // The local name is the last path segment of the URL, placed in the chosen folder.
            String filename = Path.Combine(path, Path.GetFileName(url));
            try
            {
                Console.WriteLine("Dowload " + url);
                var webClient = new WebClient();
                img = webClient.DownloadData(url);

                lock (lockFile)
                {
                    // The old file is deleted first because the writes below open with
                    // OpenOrCreate, which does not truncate. Otherwise a shorter new file would
                    // keep trailing bytes of the old one.
                    if (File.Exists(filename))
                        File.Delete(filename);
                    
                    // Data files are stored byte for byte with no decoding.
                    if (url.Contains(".gpx") || url.Contains(".db") || url.Contains(".zip"))
                    {
                        using (FileStream stream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                        {
                            using (BinaryWriter writer = new BinaryWriter(stream))
                            {
                                writer.Write(img);
                                writer.Close();
                            }
                            stream.Close();
                        }
                    }
                    else
                    {
                        Android.Graphics.BitmapFactory.Options opt = new Android.Graphics.BitmapFactory.Options();
                        // InMutable asks BitmapFactory for a mutable bitmap.
                        opt.InMutable = true;
                        using (var bitmapImg = Android.Graphics.BitmapFactory.DecodeByteArray(img, 0, img.Length, opt))
                        {
                            // When the bytes are not a decodable image, nothing is written for it,
                            // yet the URL is still returned as handled.
                            if (bitmapImg != null)
                            {
                                DisplayMetrics metrics = Main.mainActivity.Resources.DisplayMetrics;
                                // Images wider than the screen are scaled to screen width keeping
                                // the aspect ratio. On a 1080-pixel screen, a 2160x1440 image
                                // gives newHeight = 1080*1440/2160 = 720.
                                if (bitmapImg.Width > metrics.WidthPixels)
                                {
                                    float w = bitmapImg.Width;
                                    float h = bitmapImg.Height;
                                    Android.Util.Log.Debug(Application.LOGCAT, "w: " + w + " h: " + h + " " + url);
                                    int newWidth = metrics.WidthPixels;
                                    int newHeight = (int)(newWidth * h / w);
                                    // The large copy is named after the original with "_big"
                                    // before the extension.
                                    using (var scaled = Bitmap.CreateScaledBitmap(bitmapImg, newWidth, newHeight, false))
                                    using (FileStream scaledStream = new FileStream(Path.Combine(path, Path.GetFileNameWithoutExtension(filename) + "_big" + Path.GetExtension(filename)), FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                                    {
                                        // Both scaled copies are written as JPEG at quality 85,
                                        // whatever the original extension.
                                        scaled.Compress(Bitmap.CompressFormat.Jpeg, 85, scaledStream);
                                        scaled.Recycle();
                                    }
                                }
                                else
                                {
                                    // Images no wider than the screen keep their original bytes in
                                    // the "_big" copy.
                                    using (FileStream stream = new FileStream(Path.Combine(path, Path.GetFileNameWithoutExtension(filename) + "_big" + Path.GetExtension(filename)), FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                                    using (BinaryWriter writer = new BinaryWriter(stream))
                                    {
                                        writer.Write(img);
                                        writer.Close();
                                        stream.Close();
                                    }
                                }



                                //Low Resolution during navigation :
                                if (bitmapImg.Width > 128)
                                {
                                    float w = bitmapImg.Width;
                                    float h = bitmapImg.Height;
                                    Android.Util.Log.Debug(Application.LOGCAT, "w: " + w + " h: " + h + " " + url);
                                    // The small copy used during navigation is 128 pixels wide.
                                    // For a 2160x1440 image, newHeight = (int)(128*1440/2160) =
                                    // 85.
                                    int newWidth = 128;
                                    int newHeight = (int)(newWidth * h / w);
                                    using (var scaled = Bitmap.CreateScaledBitmap(bitmapImg, newWidth, newHeight, false))
                                    using (FileStream scaledStream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                                    {
                                        // The small copy takes the plain file name, so it is the
                                        // file found at the original name.
                                        scaled.Compress(Bitmap.CompressFormat.Jpeg, 85, scaledStream);
                                        scaled.Recycle();
                                    }
                                }
                                else
                                {
                                    // Low ressolution not riquestes, copy original
                                    using (FileStream stream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                                    {
                                        using (BinaryWriter writer = new BinaryWriter(stream))
                                        {
                                            writer.Write(img);
                                            writer.Close();
                                        }
                                        stream.Close();
                                    }
                                }

                                // Freed only after both copies have been produced from it.
                                bitmapImg.Recycle();
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                img = null;
                // Errors are only logged; the caller still gets the URL back.
                Console.WriteLine("Download Error: " + e.ToString());
            }
            finally
            {
                img = null;
            }

            // Always returns the input URL, which the completion callback in ManageDownload uses
            // to pick the entry to remove.
            return url;
        }
    }
}
