/*
 * Declares downloading an image from a URI into a named folder, optionally with an ImageSource,
 * plus an event carrying DownloadEventArgs.
 */
using System;
using Xamarin.Forms;

namespace PelmeLin.Services
{
    public interface IDownload
    {
        void DownloadImage(string uri, string foldername);
        
        void DownloadImageSource(string uri, string foldername, ImageSource image);

        /// <summary>
        /// Both download methods return void, so any result must reach callers another way, such as
        /// this event.
        /// </summary>
        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
