// Stand-in for Mono.Android's Android.Graphics Bitmap and BitmapFactory (Android cannot be had on this
// machine): a bitmap decoded from one of the app's drawable resources, known by its resource id (no pixels:
// nothing here draws it).
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics
{
    [Register("android/graphics/Bitmap", DoNotGenerateAcw = true)]
    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int resourceId)
        {
            ResourceId = resourceId;
        }

        internal int ResourceId { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>The drawable's bitmap; null when there is no such resource (id 0), as Android returns.</summary>
        public static Bitmap DecodeResource(Resources res, int id) => id == 0 ? null : new Bitmap(id);
    }
}
