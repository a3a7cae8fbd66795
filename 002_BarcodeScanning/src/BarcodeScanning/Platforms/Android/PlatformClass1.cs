/*
 * Declares an empty public class with no members in this namespace.
 */
namespace BarcodeScanning
{
    public class PlatformClass1
    {
    }
}
