namespace Renvetro.Helpers;
public static class ServiceHelper
{
    public static System.IServiceProvider Current => MauiApplication.Current.Services;

    public static T? GetService<T>()
        => Current.GetService<T>();
}
