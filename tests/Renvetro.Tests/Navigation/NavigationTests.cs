using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using AndroidX.Navigation;
using Java.Interop;
using Xunit;

namespace Renvetro.Tests.Navigation;

public class NavigationTests
{
    const string Builder = "Landroidx/navigation/NavOptions$Builder;";
    const string Entry = "Landroidx/navigation/NavBackStackEntry;";

    /// <summary>A managed navigator's state; the Java side makes it by its registered name.</summary>
    [Register("renvetro/tests/TestNavigatorState")]
    class TestNavigatorState : NavigatorState
    {
        public readonly List<(NavDestination Destination, Bundle Arguments)> Created = new();

        public TestNavigatorState(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override NavBackStackEntry CreateBackStackEntry(NavDestination destination, Bundle arguments)
        {
            Created.Add((destination, arguments));
            return NavBackStackEntry.Create(destination, arguments);
        }
    }

    static TestNavigatorState NewState() =>
        Java.Lang.Object.GetObject<TestNavigatorState>(JavaSide.New("renvetro/tests/TestNavigatorState"), JniHandleOwnership.TransferLocalRef);

    static NavOptions Build(params (string Setter, object[] Args)[] calls)
    {
        IntPtr builder = JavaSide.New("androidx/navigation/NavOptions$Builder");
        foreach (var (setter, args) in calls)
            JavaSide.Call(builder, setter + Builder, args);
        return Java.Lang.Object.GetObject<NavOptions>((IntPtr)JavaSide.Call(builder, "build.()Landroidx/navigation/NavOptions;"), JniHandleOwnership.TransferLocalRef);
    }

    static string[] Routes(NavigatorState state) =>
        ((JavaList)state.BackStack.Value).Cast<NavBackStackEntry>().Select(e => e.Destination.Route).ToArray();

    static NavBackStackEntry NewEntry(NavigatorState state, string route) =>
        state.CreateBackStackEntry(new NavDestination("test") { Route = route }, null);

    [Fact]
    public void NavOptionsBuiltOnTheJavaSideAreReadThroughTheBinding()
    {
        var options = Build(("setLaunchSingleTop.(Z)", new object[] { true }), ("setRestoreState.(Z)", new object[] { true }),
            ("setPopUpTo.(IZZ)", new object[] { 42, true, true }), ("setEnterAnim.(I)", new object[] { 1 }),
            ("setExitAnim.(I)", new object[] { 2 }), ("setPopEnterAnim.(I)", new object[] { 3 }), ("setPopExitAnim.(I)", new object[] { 4 }));

        Assert.True(options.ShouldLaunchSingleTop());
        Assert.True(options.ShouldRestoreState());
        Assert.Equal(42, options.PopUpToId);
        Assert.Equal(42, options.PopUpTo);
        Assert.Null(options.PopUpToRoute);
        Assert.True(options.IsPopUpToInclusive);
        Assert.True(options.ShouldPopUpToSaveState());
        Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { options.EnterAnim, options.ExitAnim, options.PopEnterAnim, options.PopExitAnim });

        // Defaults, and a pop-up-to route (whose id is its internal route's Java hash code).
        var defaults = Build();
        Assert.False(defaults.ShouldLaunchSingleTop() || defaults.IsPopUpToInclusive || defaults.ShouldRestoreState());
        Assert.Equal(new[] { -1, -1, -1, -1, -1 }, new[] { defaults.PopUpToId, defaults.EnterAnim, defaults.ExitAnim, defaults.PopEnterAnim, defaults.PopExitAnim });
        Assert.Null(defaults.PopUpToRoute);
        var byRoute = Build(("setPopUpTo.(Ljava/lang/String;ZZ)", new object[] { "start", false, false }));
        Assert.Equal("start", byRoute.PopUpToRoute);
        Assert.Equal(unchecked((int)0xa2cd94f5), byRoute.PopUpToId);
    }

    [Fact]
    public void NavigatorStatePushesPopsAndNavigates()
    {
        var state = NewState();
        var (a, b, c) = (NewEntry(state, "a"), NewEntry(state, "b"), NewEntry(state, "c"));
        Assert.Empty(Routes(state));

        state.Push(a);
        state.PushWithTransition(b);
        state.Push(c);
        Assert.Equal(new[] { "a", "b", "c" }, Routes(state));
        var inTransition = (JavaSet)state.TransitionsInProgress.Value;
        Assert.Equal(2, inTransition.Count);
        Assert.True(inTransition.Contains(a) && inTransition.Contains(b));
        state.MarkTransitionComplete(a);
        state.MarkTransitionComplete(b);
        Assert.Equal(0, ((JavaSet)state.TransitionsInProgress.Value).Count);

        state.Pop(b, false);
        Assert.Equal(new[] { "a" }, Routes(state));
        Assert.Same(a, ((JavaList)state.BackStack.Value)[0]);

        Assert.False(state.Navigating);
        state.Navigating = true;
        Assert.True(state.Navigating);
    }

    [Fact]
    public void JavaSideCreateBackStackEntryReachesTheManagedOverride()
    {
        var state = NewState();
        IntPtr destination = JavaSide.New("androidx/navigation/NavDestination", "(Ljava/lang/String;)V", "fragment");
        JavaSide.Call(destination, "setRoute.(Ljava/lang/String;)V", "flights");
        IntPtr arguments = JavaSide.New("android/os/Bundle");
        JavaSide.Call(arguments, "putString.(Ljava/lang/String;Ljava/lang/String;)V", "club", "De Duif");

        var entryRef = (IntPtr)JavaSide.Call(state.Handle, "createBackStackEntry.(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)" + Entry, destination, arguments);
        JavaSide.Call(state.Handle, "push.(" + Entry + ")V", entryRef);

        var (createdFor, createdWith) = Assert.Single(state.Created);
        Assert.Equal("flights", createdFor.Route);
        Assert.Equal("fragment", createdFor.NavigatorName);
        Assert.Equal("De Duif", createdWith.GetString("club"));
        var entry = Java.Lang.Object.GetObject<NavBackStackEntry>(entryRef, JniHandleOwnership.TransferLocalRef);
        Assert.Same(createdFor, entry.Destination);
        Assert.Equal("De Duif", entry.Arguments.GetString("club"));
        Assert.Equal(new[] { "flights" }, Routes(state));
    }

    [Fact]
    public void NullEntriesReachTheJavaSideAsNull()
    {
        var state = NewState();
        state.Push(NewEntry(state, "a"));

        var push = Assert.Throws<Java.Lang.NullPointerException>(() => state.Push(null));
        Assert.Contains("androidx.navigation.NavigatorState.push, parameter backStackEntry", push.Message);
        var pop = Assert.Throws<Java.Lang.NullPointerException>(() => state.Pop(null, true));
        Assert.Contains("NavigatorState.pop, parameter popUpTo", pop.Message);
        Assert.Throws<Java.Lang.NullPointerException>(() => state.PushWithTransition(null));
        Assert.Equal(new[] { "a" }, Routes(state));
    }
}
