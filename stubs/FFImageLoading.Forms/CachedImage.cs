// Stand-in for FFImageLoading's CachedImage: an Image whose source the host shows by name.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
    }
}
