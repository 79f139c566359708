// Stand-in for the FFImageLoading.Forms package (not served here): the cached image view with the
// members the app sets. It shows its Source as a plain Forms Image does; no cache is kept.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder { get; set; }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ErrorPlaceholder { get; set; }

        public bool DownsampleToViewSize { get; set; }

        public bool BitmapOptimizations { get; set; }

        public TimeSpan? CacheDuration { get; set; }

        public FFImageLoading.Cache.CacheType? CacheType { get; set; }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}
