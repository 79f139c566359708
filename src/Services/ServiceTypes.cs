using System;

namespace PelmeLin.Services
{
    /// <summary>
    /// Raised by IDownload when a download ends.
    /// </summary>
    public class DownloadEventArgs : EventArgs
    {
    }

    /// <summary>
    /// What IToPdfService.ToPdfAsync returns.
    /// </summary>
    public class ToFileResult
    {
    }
}
