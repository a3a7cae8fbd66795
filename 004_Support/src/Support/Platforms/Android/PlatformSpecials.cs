/*
 * Tracks whether the app may manage all files on external storage. It opens the system settings
 * screen for this app's package to request that access, then rereads the grant when an activity
 * result with the matching request code arrives. The flag is static, so it is shared by every
 * instance.
 */
using Android.OS;
using Android.Provider;
using Android.Content;
using Android.App;

namespace Support
{
    public class PlatformSpecials
    {
        static bool isExternalAccessPermissionGranted = false;

        public static bool IsExternalAccessPermissionGranted
        {
            get 
            {
                return isExternalAccessPermissionGranted;
            }
        }

        public void RequestManageExternalAccessPermission()
        {
            const int ResultCodeRequestManageExternalAccessPermission = 3;

            // Below Android 11 (R) there is no all-files-access setting, so the flag becomes true
            // without asking.
            isExternalAccessPermissionGranted = Build.VERSION.SdkInt < BuildVersionCodes.R || Android.OS.Environment.IsExternalStorageManager;
            if (!isExternalAccessPermissionGranted)
            {
                var uri = Android.Net.Uri.Parse("package:" + Microsoft.Maui.ApplicationModel.AppInfo.Current.PackageName);
                var intent = new Intent(Android.Provider.Settings.ActionManageAppAllFilesAccessPermission, uri);

                // The answer only arrives later through OnActivityResult; until then the flag
                // stays false.
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivityForResult(intent, ResultCodeRequestManageExternalAccessPermission);
            }
        }

        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Must equal the code sent in RequestManageExternalAccessPermission, or the result is
            // ignored.
            const int ResultCodeRequestManageExternalAccessPermission = 3;

            if (requestCode == ResultCodeRequestManageExternalAccessPermission)
            {
                // The resultCode is not used; the grant is read back directly from
                // IsExternalStorageManager.
                isExternalAccessPermissionGranted = Android.OS.Environment.IsExternalStorageManager;
            }
        }
    }
}
