// Stand-in for the device side of Microsoft.Maui.Essentials (MAUI cannot be had on this machine): this machine acts
// as one Android phone; its network, position, permission answers and browser are kept here and switched by the
// console screen (Microsoft.Maui.Hosting.ConsoleScreen) or a test.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;

namespace Microsoft.Maui.Devices
{
    /// <summary>The state of the device that the user or a test controls.</summary>
    internal static class DeviceState
    {
        static readonly object gate = new object();
        static readonly Dictionary<Type, PermissionStatus> answers = new Dictionary<Type, PermissionStatus>();
        static readonly Dictionary<Type, PermissionStatus> statuses = new Dictionary<Type, PermissionStatus>();
        static readonly List<string> openedUrls = new List<string>();

        public static readonly Location DefaultLocation = new Location(50.8503, 4.3517);

        public static bool NetworkAvailable { get; set; } = true;
        public static Location Location { get; set; } = DefaultLocation;

        /// <summary>Where the device prints what the user would see outside the app (browser, permission dialogs).</summary>
        public static Action<string> Print = line => { };

        public static IReadOnlyList<string> OpenedUrls
        {
            get
            {
                lock (gate)
                    return openedUrls.ToArray();
            }
        }

        public static void OpenUrl(string url)
        {
            lock (gate)
                openedUrls.Add(url);
            Print($"[browser] {url}");
        }

        /// <summary>The status a permission has now (Denied until it was asked for and granted).</summary>
        public static PermissionStatus GetStatus(Type permission)
        {
            lock (gate)
                return statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Denied;
        }

        /// <summary>Asks the user for a permission not granted yet: the answer set for it, Granted by default.</summary>
        public static PermissionStatus Request(Type permission)
        {
            PermissionStatus status;
            lock (gate)
            {
                if (statuses.TryGetValue(permission, out var granted) && granted == PermissionStatus.Granted)
                    return granted;
                status = answers.TryGetValue(permission, out var answer) ? answer : PermissionStatus.Granted;
                statuses[permission] = status;
            }
            Print($"[permission] {permission.Name}: {status}");
            return status;
        }

        public static void SetAnswer(Type permission, PermissionStatus status)
        {
            lock (gate)
            {
                answers[permission] = status;
                if (statuses.ContainsKey(permission))
                    statuses[permission] = status;
            }
        }

        public static void Reset()
        {
            lock (gate)
            {
                answers.Clear();
                statuses.Clear();
                openedUrls.Clear();
            }
            NetworkAvailable = true;
            Location = DefaultLocation;
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform WinUI { get; } = new DevicePlatform("WinUI");

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
        public override string ToString() => name ?? string.Empty;
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string name;

        DeviceIdiom(string name)
        {
            this.name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public bool Equals(DeviceIdiom other) => string.Equals(name, other.name, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();
        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
        public override string ToString() => name ?? string.Empty;
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual,
    }

    public interface IDeviceInfo
    {
        string Model { get; }
        string Name { get; }
        string VersionString { get; }
        Version Version { get; }
        DevicePlatform Platform { get; }
        DeviceIdiom Idiom { get; }
        DeviceType DeviceType { get; }
    }

    /// <summary>This machine seen as a physical Android phone.</summary>
    public static class DeviceInfo
    {
        public static IDeviceInfo Current { get; } = new ConsoleDeviceInfo();

        public static string Model => Current.Model;
        public static string Name => Current.Name;
        public static string VersionString => Current.VersionString;
        public static Version Version => Current.Version;
        public static DevicePlatform Platform => Current.Platform;
        public static DeviceIdiom Idiom => Current.Idiom;
        public static DeviceType DeviceType => Current.DeviceType;

        sealed class ConsoleDeviceInfo : IDeviceInfo
        {
            public string Model => "Console";
            public string Name => Environment.MachineName;
            public string VersionString => Version.ToString();
            public Version Version { get; } = new Version(14, 0);
            public DevicePlatform Platform => DevicePlatform.Android;
            public DeviceIdiom Idiom => DeviceIdiom.Phone;
            public DeviceType DeviceType => DeviceType.Physical;
        }
    }
}

namespace Microsoft.Maui.Networking
{
    using Microsoft.Maui.Devices;

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet,
    }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static IConnectivity Current { get; } = new DeviceConnectivity();

        /// <summary>Internet, unless the network of the device was switched off.</summary>
        public static NetworkAccess NetworkAccess => Current.NetworkAccess;

        sealed class DeviceConnectivity : IConnectivity
        {
            public NetworkAccess NetworkAccess => DeviceState.NetworkAvailable ? NetworkAccess.Internet : NetworkAccess.None;
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    using System.Threading.Tasks;
    using Microsoft.Maui.Devices;
    using Microsoft.Maui.Graphics;

    public interface IAppInfo
    {
        string PackageName { get; }
        string Name { get; }
        string VersionString { get; }
        string BuildString { get; }
    }

    /// <summary>
    /// The app's identity, read from the app's assembly (its Application subclass once it started, else the entry
    /// assembly): AssemblyMetadata "ApplicationId", "ApplicationTitle", "ApplicationDisplayVersion" and "ApplicationVersion"
    /// where present (the values a MAUI project file gives), else the assembly's name and version.
    /// </summary>
    public static class AppInfo
    {
        public static IAppInfo Current { get; } = new AssemblyAppInfo();

        public static string PackageName => Current.PackageName;
        public static string Name => Current.Name;
        public static string VersionString => Current.VersionString;
        public static string BuildString => Current.BuildString;

        sealed class AssemblyAppInfo : IAppInfo
        {
            static Assembly AppAssembly => Microsoft.Maui.Controls.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly;

            static string Metadata(string key) => AppAssembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key)?.Value;

            public string PackageName => Metadata("ApplicationId") ?? AppAssembly.GetName().Name.ToLowerInvariant();
            public string Name => Metadata("ApplicationTitle") ?? AppAssembly.GetName().Name;
            public string BuildString => Metadata("ApplicationVersion") ?? (AppAssembly.GetName().Version?.Revision ?? 0).ToString();

            public string VersionString
            {
                get
                {
                    var display = Metadata("ApplicationDisplayVersion");
                    if (display != null)
                        return display;
                    var informational = AppAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                    if (informational != null)
                        return informational.Split('+')[0];
                    return AppAssembly.GetName().Version?.ToString(3) ?? "1.0.0";
                }
            }
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External,
    }

    public class BrowserLaunchOptions
    {
        public Color PreferredToolbarColor { get; set; }
        public BrowserLaunchMode LaunchMode { get; set; } = BrowserLaunchMode.SystemPreferred;
    }

    public interface IBrowser
    {
        Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options);
    }

    /// <summary>The device's browser: the opened address is printed on the screen and recorded.</summary>
    public static class Browser
    {
        public static IBrowser Default { get; } = new DeviceBrowser();

        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode) => Default.OpenAsync(uri, launchMode);
        public static Task<bool> OpenAsync(string uri, BrowserLaunchOptions options) => Default.OpenAsync(new Uri(uri), options);

        sealed class DeviceBrowser : IBrowser
        {
            public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
            {
                if (uri == null)
                    throw new ArgumentNullException(nameof(uri));
                DeviceState.OpenUrl(uri.AbsoluteUri);
                return Task.FromResult(true);
            }
        }
    }

    public static class BrowserExtensions
    {
        public static Task<bool> OpenAsync(this IBrowser browser, string uri, BrowserLaunchMode launchMode)
            => browser.OpenAsync(new Uri(uri), new BrowserLaunchOptions { LaunchMode = launchMode });
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted,
        Limited,
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }

    /// <summary>Permissions: a request asks the user (the answer set on the device, Granted by default).</summary>
    public static partial class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(DeviceState.GetStatus(GetType()));

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(DeviceState.Request(GetType()));
        }

        public class LocationWhenInUse : BasePermission
        {
        }
    }
}

namespace Microsoft.Maui.Devices.Sensors
{
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Maui.ApplicationModel;

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public Location(Location point)
        {
            Latitude = point.Latitude;
            Longitude = point.Longitude;
            Accuracy = point.Accuracy;
            Timestamp = point.Timestamp;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "Latitude: {0}, Longitude: {1}", Latitude, Longitude);
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5,
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) : this(accuracy)
        {
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; } = GeolocationAccuracy.Default;
        public TimeSpan Timeout { get; set; }
    }

    public interface IGeolocation
    {
        Task<Location> GetLastKnownLocationAsync();
        Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken);
    }

    /// <summary>The device's position (settable on the console screen); reading it needs the location permission.</summary>
    public static class Geolocation
    {
        public static IGeolocation Default { get; } = new DeviceGeolocation();

        public static Task<Location> GetLastKnownLocationAsync() => Default.GetLastKnownLocationAsync();

        sealed class DeviceGeolocation : IGeolocation
        {
            public async Task<Location> GetLastKnownLocationAsync()
            {
                await EnsureGrantedAsync();
                return Fix();
            }

            public async Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
            {
                await EnsureGrantedAsync();
                cancelToken.ThrowIfCancellationRequested();
                return Fix();
            }

            static Location Fix()
            {
                var position = DeviceState.Location;
                return position == null ? null : new Location(position) { Timestamp = DateTimeOffset.UtcNow, Accuracy = 10 };
            }

            static async Task EnsureGrantedAsync()
            {
                var status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                if (status != PermissionStatus.Granted && status != PermissionStatus.Restricted)
                    throw new PermissionException($"LocationWhenInUse permission was not granted: {status}");
            }
        }
    }

    public static class GeolocationExtensions
    {
        public static Task<Location> GetLocationAsync(this IGeolocation geolocation, GeolocationRequest request)
            => geolocation.GetLocationAsync(request ?? new GeolocationRequest(), CancellationToken.None);
    }
}
