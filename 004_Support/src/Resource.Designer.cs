// Generated from the Android resources by aapt.
namespace ValnoFen
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int road01wf = 0x7f020000;
            public const int road01wfinv = 0x7f020001;
        }
    }
}
