// Stand-in for Microsoft.Maui.Hosting (MAUI cannot be had on this machine): the app builder with its service
// collection, and UseMauiApp registering the app class as the application singleton.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Maui.Hosting
{
    public sealed class MauiAppBuilder
    {
        internal MauiAppBuilder()
        {
        }

        public IServiceCollection Services { get; } = new ServiceCollection();

        public MauiApp Build() => new MauiApp(Services.BuildServiceProvider());
    }

    public sealed class MauiApp : IDisposable
    {
        readonly ServiceProvider services;

        internal MauiApp(ServiceProvider services)
        {
            this.services = services;
        }

        public IServiceProvider Services => services;

        public static MauiAppBuilder CreateBuilder(bool useDefaults = true) => new MauiAppBuilder();

        public void Dispose() => services.Dispose();
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    using Microsoft.Maui.Hosting;

    public static class AppHostBuilderExtensions
    {
        /// <summary>Registers TApp as the application singleton (as itself, IApplication and Application).</summary>
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : class, IApplication
        {
            builder.Services.TryAddSingleton<TApp>();
            builder.Services.TryAddSingleton<IApplication>(services => services.GetRequiredService<TApp>());
            if (typeof(Application).IsAssignableFrom(typeof(TApp)))
                builder.Services.TryAddSingleton<Application>(services => (Application)(object)services.GetRequiredService<TApp>());
            return builder;
        }
    }
}
