// Example of the AndroidX navigation binding (part 001). The Java side (what a NavController does on Android)
// is played through JavaSide: it builds NavOptions, makes the navigator's state (whose managed subclass is
// then activated), asks it for back stack entries and pushes and pops them; the managed side reads all of it
// through the binding.
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;
using AndroidX.Navigation;
using Java.Interop;

const string Builder = "Landroidx/navigation/NavOptions$Builder;";
const string Entry = "Landroidx/navigation/NavBackStackEntry;";

// NavOptions built on the Java side, read through the binding.
IntPtr builder = JavaSide.New("androidx/navigation/NavOptions$Builder");
JavaSide.Call(builder, "setLaunchSingleTop.(Z)" + Builder, true);
JavaSide.Call(builder, "setPopUpTo.(Ljava/lang/String;ZZ)" + Builder, "start", true, false);
JavaSide.Call(builder, "setEnterAnim.(I)" + Builder, 0x7f010001);
JavaSide.Call(builder, "setPopExitAnim.(I)" + Builder, 0x7f010002);
var options = Java.Lang.Object.GetObject<NavOptions>((IntPtr)JavaSide.Call(builder, "build.()Landroidx/navigation/NavOptions;"), JniHandleOwnership.TransferLocalRef);
Console.WriteLine("NavOptions from the Java side:");
Console.WriteLine($"  singleTop={options.ShouldLaunchSingleTop()} restoreState={options.ShouldRestoreState()}");
Console.WriteLine($"  popUpToRoute={options.PopUpToRoute} popUpToId=0x{options.PopUpToId:x} inclusive={options.IsPopUpToInclusive} saveState={options.ShouldPopUpToSaveState()}");
Console.WriteLine($"  enterAnim=0x{options.EnterAnim:x} exitAnim={options.ExitAnim} popEnterAnim={options.PopEnterAnim} popExitAnim=0x{options.PopExitAnim:x}");

// The Java side makes the state and asks it for an entry: the managed CreateBackStackEntry answers.
var state = Java.Lang.Object.GetObject<PrintingNavigatorState>(JavaSide.New("example/PrintingNavigatorState"), JniHandleOwnership.TransferLocalRef);
IntPtr flights = JavaSide.New("androidx/navigation/NavDestination", "(Ljava/lang/String;)V", "fragment");
JavaSide.Call(flights, "setRoute.(Ljava/lang/String;)V", "flights");
IntPtr arguments = JavaSide.New("android/os/Bundle");
JavaSide.Call(arguments, "putString.(Ljava/lang/String;Ljava/lang/String;)V", "club", "De Duif");
Console.WriteLine("Java side: createBackStackEntry(flights, args), then pushWithTransition(entry):");
var flightsEntry = (IntPtr)JavaSide.Call(state.Handle, "createBackStackEntry.(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)" + Entry, flights, arguments);
JavaSide.Call(state.Handle, "pushWithTransition.(" + Entry + ")V", flightsEntry);
Print(state);

// The managed side pushes, completes transitions, navigates and pops.
Console.WriteLine("Managed side: MarkTransitionComplete(flights), Push(details), PushWithTransition(releases):");
state.MarkTransitionComplete(Entries(state)[0]);
var details = state.CreateBackStackEntry(new NavDestination("fragment") { Route = "details" }, null);
var releases = state.CreateBackStackEntry(new NavDestination("fragment") { Route = "releases" }, null);
state.Push(details);
state.PushWithTransition(releases);
Print(state);
state.Navigating = true;
Console.WriteLine($"Navigating={state.Navigating}; PopWithTransition(details) takes details and everything above it:");
state.PopWithTransition(details, false);
Print(state);
state.Navigating = false;
Console.WriteLine($"Navigating={state.Navigating}; the flights entry's arguments: club={Entries(state)[0].Arguments?.GetString("club")}");

static NavBackStackEntry[] Entries(NavigatorState state) => ((JavaList)state.BackStack.Value).Cast<NavBackStackEntry>().ToArray();

static void Print(NavigatorState state)
{
    var inTransition = (JavaSet)state.TransitionsInProgress.Value;
    Console.WriteLine("  back stack: " + string.Join(" > ", Entries(state).Select(e => e.Destination.Route))
        + $" ({inTransition.Count} in transition)");
}

/// <summary>The navigator's state of a managed navigator: its entries are made here, and pushes are shown.</summary>
[Register("example/PrintingNavigatorState")]
class PrintingNavigatorState : NavigatorState
{
    public PrintingNavigatorState(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
    {
    }

    public override NavBackStackEntry CreateBackStackEntry(NavDestination destination, Bundle arguments)
    {
        var entry = NavBackStackEntry.Create(destination, arguments);
        Console.WriteLine($"  managed CreateBackStackEntry: {entry} with {arguments?.ToString() ?? "no arguments"}");
        return entry;
    }

    public override void Push(NavBackStackEntry entry)
    {
        Console.WriteLine($"  managed Push({entry?.Destination.Route})");
        base.Push(entry);
    }
}
