// The binding of androidx.navigation.NavBackStackEntry, in the generator's form: the members this binding's
// users call (an entry made for a destination, its destination, arguments and id).
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace AndroidX.Navigation {
	// Metadata.xml XPath class reference: path="/api/package[@name='androidx.navigation']/class[@name='NavBackStackEntry']"
	[global::Android.Runtime.Register ("androidx/navigation/NavBackStackEntry", DoNotGenerateAcw=true)]
	public sealed partial class NavBackStackEntry : global::Java.Lang.Object {

		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/navigation/NavBackStackEntry", typeof (NavBackStackEntry));
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		internal NavBackStackEntry (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{}

		public unsafe global::Android.OS.Bundle? Arguments {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavBackStackEntry']/method[@name='getArguments' and count(parameter)=0]"
			[Register ("getArguments", "()Landroid/os/Bundle;", "")]
			get {
				const string __id = "getArguments.()Landroid/os/Bundle;";
				return global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (_members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		public unsafe global::AndroidX.Navigation.NavDestination Destination {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavBackStackEntry']/method[@name='getDestination' and count(parameter)=0]"
			[Register ("getDestination", "()Landroidx/navigation/NavDestination;", "")]
			get {
				const string __id = "getDestination.()Landroidx/navigation/NavDestination;";
				return global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavDestination> (_members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		public unsafe string Id {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavBackStackEntry']/method[@name='getId' and count(parameter)=0]"
			[Register ("getId", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getId.()Ljava/lang/String;";
				return JNIEnv.GetString (_members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		// The companion's create(context, destination, arguments, ...) with the host's parameters (context,
		// lifecycle state, view-model store, id, saved state) at their defaults.
		[Register ("create", "(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)Landroidx/navigation/NavBackStackEntry;", "")]
		public static unsafe global::AndroidX.Navigation.NavBackStackEntry Create (global::AndroidX.Navigation.NavDestination destination, global::Android.OS.Bundle? arguments)
		{
			const string __id = "create.(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)Landroidx/navigation/NavBackStackEntry;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((destination == null) ? IntPtr.Zero : ((global::Java.Lang.Object) destination).Handle);
				__args [1] = new JniArgumentValue ((arguments == null) ? IntPtr.Zero : ((global::Java.Lang.Object) arguments).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavBackStackEntry> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			} finally {
				global::System.GC.KeepAlive (destination);
				global::System.GC.KeepAlive (arguments);
			}
		}
	}
}
