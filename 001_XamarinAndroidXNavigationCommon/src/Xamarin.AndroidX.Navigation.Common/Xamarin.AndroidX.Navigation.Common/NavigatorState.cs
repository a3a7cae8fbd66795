/*
 * Binds the abstract Java NavigatorState so managed code can call it and subclass it. Calls to
 * Push, Pop, their transition variants, MarkTransitionComplete, OnLaunchSingleTop and the three
 * properties go through _members into Java. For overridable methods, the Register attribute names
 * a Get...Handler that returns a cached delegate to a static n_ method. When Java calls such a
 * method on an object backed by a managed subclass, that n_ method wraps the raw handles and calls
 * the managed override. NavigatorStateInvoker fills in the one abstract method by calling Java,
 * for Java objects wrapped without a managed subclass.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace AndroidX.Navigation {
	// Metadata.xml XPath class reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']"
	[global::Android.Runtime.Register ("androidx/navigation/NavigatorState", DoNotGenerateAcw=true)]
	public abstract partial class NavigatorState : global::Java.Lang.Object {

		/// <summary>
		/// Holds one native-callback delegate per overridable Java method. Each field is filled
		/// lazily by its matching Get...Handler and is shared by all instances.
		/// </summary>
		static Delegate? cb_createBackStackEntry_Landroidx_navigation_NavDestination_Landroid_os_Bundle_;
		static Delegate? cb_markTransitionComplete_Landroidx_navigation_NavBackStackEntry_;
		static Delegate? cb_onLaunchSingleTop_Landroidx_navigation_NavBackStackEntry_;
		static Delegate? cb_pop_Landroidx_navigation_NavBackStackEntry_Z;
		static Delegate? cb_popWithTransition_Landroidx_navigation_NavBackStackEntry_Z;
		static Delegate? cb_push_Landroidx_navigation_NavBackStackEntry_;
		static Delegate? cb_pushWithTransition_Landroidx_navigation_NavBackStackEntry_;

		/// <summary>
		/// Method ids for every managed-to-Java call in this class are resolved and cached through
		/// this table.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("androidx/navigation/NavigatorState", typeof (NavigatorState));
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// These report the Java class and managed type of this binding level. The virtual calls
		/// below compare the object's managed type with the type held in _members.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Protected handle constructor used when wrapping an existing Java object; transfer
		/// decides who owns the reference.
		/// </summary>
		protected NavigatorState (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{}

		public unsafe global::Xamarin.KotlinX.Coroutines.Flow.IStateFlow BackStack {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='getBackStack' and count(parameter)=0]"
			[Register ("getBackStack", "()Lkotlinx/coroutines/flow/StateFlow;", "")]
			get {
				const string __id = "getBackStack.()Lkotlinx/coroutines/flow/StateFlow;";
				// GetObject with TransferLocalRef takes over the local reference returned by the
				// call and returns a managed IStateFlow wrapper for it.
				return global::Java.Lang.Object.GetObject<global::Xamarin.KotlinX.Coroutines.Flow.IStateFlow> (_members.InstanceMethods.InvokeNonvirtualObjectMethod   (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		public unsafe bool Navigating {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='isNavigating' and count(parameter)=0]"
			[Register ("isNavigating", "()Z", "")]
			get {
				const string __id = "isNavigating.()Z";
				return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='setNavigating' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setNavigating", "(Z)V", "")]
			set {
				const string __id = "setNavigating.(Z)V";
				// One argument slot on the stack holds the bool for the (Z)V signature, so the
				// setter allocates nothing on the heap.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		public unsafe global::Xamarin.KotlinX.Coroutines.Flow.IStateFlow TransitionsInProgress {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='getTransitionsInProgress' and count(parameter)=0]"
			[Register ("getTransitionsInProgress", "()Lkotlinx/coroutines/flow/StateFlow;", "")]
			get {
				const string __id = "getTransitionsInProgress.()Lkotlinx/coroutines/flow/StateFlow;";
				// Uses the same conversion as BackStack: the returned local reference is handed to
				// a new IStateFlow wrapper.
				return global::Java.Lang.Object.GetObject<global::Xamarin.KotlinX.Coroutines.Flow.IStateFlow> (_members.InstanceMethods.InvokeNonvirtualObjectMethod   (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='createBackStackEntry' and count(parameter)=2 and parameter[1][@type='androidx.navigation.NavDestination'] and parameter[2][@type='android.os.Bundle']]"
		[Register ("createBackStackEntry", "(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)Landroidx/navigation/NavBackStackEntry;", "GetCreateBackStackEntry_Landroidx_navigation_NavDestination_Landroid_os_Bundle_Handler")]
		public abstract global::AndroidX.Navigation.NavBackStackEntry CreateBackStackEntry (global::AndroidX.Navigation.NavDestination p0, global::Android.OS.Bundle p1);

		/// <summary>
		/// Returns the delegate Java uses to reach a managed CreateBackStackEntry override. The
		/// delegate is made on the first request and kept in the static field for later
		/// registrations.
		/// </summary>
		static Delegate GetCreateBackStackEntry_Landroidx_navigation_NavDestination_Landroid_os_Bundle_Handler ()
		{
			if (cb_createBackStackEntry_Landroidx_navigation_NavDestination_Landroid_os_Bundle_ == null)
				cb_createBackStackEntry_Landroidx_navigation_NavDestination_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_CreateBackStackEntry_Landroidx_navigation_NavDestination_Landroid_os_Bundle_);
			return cb_createBackStackEntry_Landroidx_navigation_NavDestination_Landroid_os_Bundle_;
		}

		/// <summary>
		/// Runs when Java calls createBackStackEntry on an object backed by a managed subclass. It
		/// wraps the three handles, calls the override, and returns the result to Java as a new
		/// local reference.
		/// </summary>
		static IntPtr n_CreateBackStackEntry_Landroidx_navigation_NavDestination_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_navDestination, IntPtr native_args)
		{
			// DoNotTransfer is used because the handles belong to the Java caller, so the wrappers
			// must not release them. The ! on __this assumes the receiving object maps to a
			// managed NavigatorState.
			global::AndroidX.Navigation.NavigatorState __this = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavigatorState> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::AndroidX.Navigation.NavDestination? p0 = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavDestination> (native_navDestination, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Bundle? p1 = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_args, JniHandleOwnership.DoNotTransfer);
			// The ! operators only silence nullability warnings; a null Java argument still
			// reaches the override as null.
			var __ret = __this.CreateBackStackEntry (p0!, p1!);
			// ToLocalJniHandle gives Java a local reference it can use after this method returns;
			// a null result becomes a zero handle.
			return JNIEnv.ToLocalJniHandle (__ret);
		}

		/// <summary>
		/// Uses the same lazy create-and-cache pattern as above, here for markTransitionComplete;
		/// the other handler methods below follow it too.
		/// </summary>
		static Delegate GetMarkTransitionComplete_Landroidx_navigation_NavBackStackEntry_Handler ()
		{
			if (cb_markTransitionComplete_Landroidx_navigation_NavBackStackEntry_ == null)
				cb_markTransitionComplete_Landroidx_navigation_NavBackStackEntry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_MarkTransitionComplete_Landroidx_navigation_NavBackStackEntry_);
			return cb_markTransitionComplete_Landroidx_navigation_NavBackStackEntry_;
		}

		/// <summary>
		/// Java-to-managed entry point: the entry handle becomes a wrapper, or null, and is passed
		/// to the possibly overridden MarkTransitionComplete.
		/// </summary>
		static void n_MarkTransitionComplete_Landroidx_navigation_NavBackStackEntry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_entry)
		{
			global::AndroidX.Navigation.NavigatorState __this = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavigatorState> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::AndroidX.Navigation.NavBackStackEntry? p0 = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavBackStackEntry> (native_entry, JniHandleOwnership.DoNotTransfer);
			__this.MarkTransitionComplete (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='markTransitionComplete' and count(parameter)=1 and parameter[1][@type='androidx.navigation.NavBackStackEntry']]"
		[Register ("markTransitionComplete", "(Landroidx/navigation/NavBackStackEntry;)V", "GetMarkTransitionComplete_Landroidx_navigation_NavBackStackEntry_Handler")]
		public virtual unsafe void MarkTransitionComplete (global::AndroidX.Navigation.NavBackStackEntry? p0)
		{
			// Shows the shared managed-to-Java call shape: one argument slot, with a null wrapper
			// sent as a zero handle, which Java receives as null.
			const string __id = "markTransitionComplete.(Landroidx/navigation/NavBackStackEntry;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// InvokeVirtualVoidMethod dispatches through Java when this object's type is the
				// declaring type. Otherwise it calls the Java implementation nonvirtually, so a
				// managed override that calls base reaches Java's body instead of looping back
				// through the n_ callback.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// KeepAlive holds p0's wrapper until the Java call has returned, so finalization
				// cannot release its handle while Java is still using it.
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetOnLaunchSingleTop_Landroidx_navigation_NavBackStackEntry_Handler ()
		{
			if (cb_onLaunchSingleTop_Landroidx_navigation_NavBackStackEntry_ == null)
				cb_onLaunchSingleTop_Landroidx_navigation_NavBackStackEntry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnLaunchSingleTop_Landroidx_navigation_NavBackStackEntry_);
			return cb_onLaunchSingleTop_Landroidx_navigation_NavBackStackEntry_;
		}

		/// <summary>
		/// Forwards Java's onLaunchSingleTop to the managed method, wrapping the entry handle
		/// without taking ownership.
		/// </summary>
		static void n_OnLaunchSingleTop_Landroidx_navigation_NavBackStackEntry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_backStackEntry)
		{
			global::AndroidX.Navigation.NavigatorState __this = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavigatorState> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::AndroidX.Navigation.NavBackStackEntry? p0 = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavBackStackEntry> (native_backStackEntry, JniHandleOwnership.DoNotTransfer);
			__this.OnLaunchSingleTop (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='onLaunchSingleTop' and count(parameter)=1 and parameter[1][@type='androidx.navigation.NavBackStackEntry']]"
		[Register ("onLaunchSingleTop", "(Landroidx/navigation/NavBackStackEntry;)V", "GetOnLaunchSingleTop_Landroidx_navigation_NavBackStackEntry_Handler")]
		public virtual unsafe void OnLaunchSingleTop (global::AndroidX.Navigation.NavBackStackEntry? p0)
		{
			const string __id = "onLaunchSingleTop.(Landroidx/navigation/NavBackStackEntry;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Handler for pop; the cast picks the delegate type that matches n_Pop's parameters,
		/// including the trailing bool.
		/// </summary>
		static Delegate GetPop_Landroidx_navigation_NavBackStackEntry_ZHandler ()
		{
			if (cb_pop_Landroidx_navigation_NavBackStackEntry_Z == null)
				cb_pop_Landroidx_navigation_NavBackStackEntry_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLZ_V) n_Pop_Landroidx_navigation_NavBackStackEntry_Z);
			return cb_pop_Landroidx_navigation_NavBackStackEntry_Z;
		}

		/// <summary>
		/// Java's boolean arrives as a plain bool and is passed through unchanged as saveState.
		/// </summary>
		static void n_Pop_Landroidx_navigation_NavBackStackEntry_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_popUpTo, bool saveState)
		{
			global::AndroidX.Navigation.NavigatorState __this = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavigatorState> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// native_popUpTo is the entry handed over by Java; it reaches Pop as p0.
			global::AndroidX.Navigation.NavBackStackEntry? p0 = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavBackStackEntry> (native_popUpTo, JniHandleOwnership.DoNotTransfer);
			__this.Pop (p0, saveState);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='pop' and count(parameter)=2 and parameter[1][@type='androidx.navigation.NavBackStackEntry'] and parameter[2][@type='boolean']]"
		[Register ("pop", "(Landroidx/navigation/NavBackStackEntry;Z)V", "GetPop_Landroidx_navigation_NavBackStackEntry_ZHandler")]
		public virtual unsafe void Pop (global::AndroidX.Navigation.NavBackStackEntry? p0, bool p1)
		{
			// Fills two argument slots in signature order: the entry handle (zero for null), then
			// the bool.
			const string __id = "pop.(Landroidx/navigation/NavBackStackEntry;Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetPopWithTransition_Landroidx_navigation_NavBackStackEntry_ZHandler ()
		{
			if (cb_popWithTransition_Landroidx_navigation_NavBackStackEntry_Z == null)
				cb_popWithTransition_Landroidx_navigation_NavBackStackEntry_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLZ_V) n_PopWithTransition_Landroidx_navigation_NavBackStackEntry_Z);
			return cb_popWithTransition_Landroidx_navigation_NavBackStackEntry_Z;
		}

		static void n_PopWithTransition_Landroidx_navigation_NavBackStackEntry_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_popUpTo, bool saveState)
		{
			global::AndroidX.Navigation.NavigatorState __this = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavigatorState> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::AndroidX.Navigation.NavBackStackEntry? p0 = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavBackStackEntry> (native_popUpTo, JniHandleOwnership.DoNotTransfer);
			__this.PopWithTransition (p0, saveState);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='popWithTransition' and count(parameter)=2 and parameter[1][@type='androidx.navigation.NavBackStackEntry'] and parameter[2][@type='boolean']]"
		[Register ("popWithTransition", "(Landroidx/navigation/NavBackStackEntry;Z)V", "GetPopWithTransition_Landroidx_navigation_NavBackStackEntry_ZHandler")]
		public virtual unsafe void PopWithTransition (global::AndroidX.Navigation.NavBackStackEntry? p0, bool p1)
		{
			// The transition variant uses the same argument shape and dispatch as Pop; only the
			// Java method it names differs.
			const string __id = "popWithTransition.(Landroidx/navigation/NavBackStackEntry;Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetPush_Landroidx_navigation_NavBackStackEntry_Handler ()
		{
			if (cb_push_Landroidx_navigation_NavBackStackEntry_ == null)
				cb_push_Landroidx_navigation_NavBackStackEntry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Push_Landroidx_navigation_NavBackStackEntry_);
			return cb_push_Landroidx_navigation_NavBackStackEntry_;
		}

		/// <summary>
		/// Forwards Java's push to the managed method; nothing is returned to Java.
		/// </summary>
		static void n_Push_Landroidx_navigation_NavBackStackEntry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_backStackEntry)
		{
			global::AndroidX.Navigation.NavigatorState __this = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavigatorState> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::AndroidX.Navigation.NavBackStackEntry? p0 = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavBackStackEntry> (native_backStackEntry, JniHandleOwnership.DoNotTransfer);
			__this.Push (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='push' and count(parameter)=1 and parameter[1][@type='androidx.navigation.NavBackStackEntry']]"
		[Register ("push", "(Landroidx/navigation/NavBackStackEntry;)V", "GetPush_Landroidx_navigation_NavBackStackEntry_Handler")]
		public virtual unsafe void Push (global::AndroidX.Navigation.NavBackStackEntry? p0)
		{
			const string __id = "push.(Landroidx/navigation/NavBackStackEntry;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetPushWithTransition_Landroidx_navigation_NavBackStackEntry_Handler ()
		{
			if (cb_pushWithTransition_Landroidx_navigation_NavBackStackEntry_ == null)
				cb_pushWithTransition_Landroidx_navigation_NavBackStackEntry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_PushWithTransition_Landroidx_navigation_NavBackStackEntry_);
			return cb_pushWithTransition_Landroidx_navigation_NavBackStackEntry_;
		}

		/// <summary>
		/// Forwards pushWithTransition. Like every n_ method here, it gets the receiver with
		/// DoNotTransfer so Java keeps its own references.
		/// </summary>
		static void n_PushWithTransition_Landroidx_navigation_NavBackStackEntry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_backStackEntry)
		{
			global::AndroidX.Navigation.NavigatorState __this = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavigatorState> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::AndroidX.Navigation.NavBackStackEntry? p0 = global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavBackStackEntry> (native_backStackEntry, JniHandleOwnership.DoNotTransfer);
			__this.PushWithTransition (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='pushWithTransition' and count(parameter)=1 and parameter[1][@type='androidx.navigation.NavBackStackEntry']]"
		[Register ("pushWithTransition", "(Landroidx/navigation/NavBackStackEntry;)V", "GetPushWithTransition_Landroidx_navigation_NavBackStackEntry_Handler")]
		public virtual unsafe void PushWithTransition (global::AndroidX.Navigation.NavBackStackEntry? p0)
		{
			// Identical to Push apart from the Java method named in the id.
			const string __id = "pushWithTransition.(Landroidx/navigation/NavBackStackEntry;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}
	}

	[global::Android.Runtime.Register ("androidx/navigation/NavigatorState", DoNotGenerateAcw=true)]
	internal partial class NavigatorStateInvoker : NavigatorState {

		/// <summary>
		/// The runtime uses this concrete class to wrap a Java NavigatorState that has no managed
		/// subclass, because the abstract type cannot be instantiated. Its own member table is
		/// keyed to the invoker type, so virtual calls on an invoker instance dispatch through Java
		/// normally.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/navigation/NavigatorState", typeof (NavigatorStateInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Public handle constructor so the runtime can create the wrapper directly from a raw
		/// handle.
		/// </summary>
		public NavigatorStateInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavigatorState']/method[@name='createBackStackEntry' and count(parameter)=2 and parameter[1][@type='androidx.navigation.NavDestination'] and parameter[2][@type='android.os.Bundle']]"
		[Register ("createBackStackEntry", "(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)Landroidx/navigation/NavBackStackEntry;", "GetCreateBackStackEntry_Landroidx_navigation_NavDestination_Landroid_os_Bundle_Handler")]
		public override unsafe global::AndroidX.Navigation.NavBackStackEntry CreateBackStackEntry (global::AndroidX.Navigation.NavDestination p0, global::Android.OS.Bundle p1)
		{
			// Overrides the abstract method by calling the Java implementation of
			// createBackStackEntry; both arguments become handles, zero for null.
			const string __id = "createBackStackEntry.(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)Landroidx/navigation/NavBackStackEntry;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// InvokeAbstractObjectMethod dispatches virtually through Java, since there is no
				// managed base body to fall back on. It returns a local reference to the new
				// entry.
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
				// TransferLocalRef lets the new wrapper take over that local reference; the !
				// assumes Java returned a non-null entry.
				return global::Java.Lang.Object.GetObject<global::AndroidX.Navigation.NavBackStackEntry> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			} finally {
				// Both argument wrappers are kept alive until the Java call has finished.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

	}
}
