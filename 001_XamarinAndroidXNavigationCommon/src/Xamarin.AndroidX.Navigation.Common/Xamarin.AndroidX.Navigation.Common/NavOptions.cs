/*
 * Wraps an existing Java NavOptions object so managed code can read its navigation settings:
 * animation resource ids, the pop-up target (as two ints and as a route string), and three boolean
 * flags. Every member reads through the shared _members table into the matching Java getter, which
 * is identified by its name plus its JNI signature. Nothing is cached on the managed side, so each
 * read crosses into Java. Instances are created from Java handles through the internal
 * constructor.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace AndroidX.Navigation {
	// Metadata.xml XPath class reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']"
	[global::Android.Runtime.Register ("androidx/navigation/NavOptions", DoNotGenerateAcw=true)]
	public sealed partial class NavOptions : global::Java.Lang.Object {

		/// <summary>
		/// Binds the Java class name to this managed type. Every getter below looks up its Java
		/// method id through this one table, keyed by the __id strings, and the table caches those
		/// ids.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("androidx/navigation/NavOptions", typeof (NavOptions));
		/// <summary>
		/// Raw JNI handle of the Java class, taken from the peer type held in _members.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the binding runtime which Java class and managed
		/// type this wrapper level stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer decides whether the wrapper takes over the given
		/// reference or leaves it with the caller.
		/// </summary>
		internal NavOptions (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{}

		public unsafe int EnterAnim {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='getEnterAnim' and count(parameter)=0]"
			[Register ("getEnterAnim", "()I", "")]
			get {
				const string __id = "getEnterAnim.()I";
				// This is a nonvirtual call, so the Java getEnterAnim body itself runs with no
				// lookup of overrides; the other getters follow the same pattern.
				return _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			}
		}

		public unsafe int ExitAnim {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='getExitAnim' and count(parameter)=0]"
			[Register ("getExitAnim", "()I", "")]
			get {
				const string __id = "getExitAnim.()I";
				return _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			}
		}

		public unsafe bool IsPopUpToInclusive {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='isPopUpToInclusive' and count(parameter)=0]"
			[Register ("isPopUpToInclusive", "()Z", "")]
			get {
				// ()Z marks a boolean result, so the Boolean variant of the call is used; the
				// three Should methods below repeat this shape.
				const string __id = "isPopUpToInclusive.()Z";
				return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
			}
		}

		public unsafe int PopEnterAnim {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='getPopEnterAnim' and count(parameter)=0]"
			[Register ("getPopEnterAnim", "()I", "")]
			get {
				const string __id = "getPopEnterAnim.()I";
				return _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			}
		}

		public unsafe int PopExitAnim {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='getPopExitAnim' and count(parameter)=0]"
			[Register ("getPopExitAnim", "()I", "")]
			get {
				const string __id = "getPopExitAnim.()I";
				return _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			}
		}

		public unsafe int PopUpTo {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='getPopUpTo' and count(parameter)=0]"
			[Register ("getPopUpTo", "()I", "")]
			get {
				const string __id = "getPopUpTo.()I";
				// PopUpTo and PopUpToId read two separate Java getters, and each returns its own
				// int.
				return _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			}
		}

		public unsafe int PopUpToId {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='getPopUpToId' and count(parameter)=0]"
			[Register ("getPopUpToId", "()I", "")]
			get {
				const string __id = "getPopUpToId.()I";
				return _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			}
		}

		public unsafe string? PopUpToRoute {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='getPopUpToRoute' and count(parameter)=0]"
			[Register ("getPopUpToRoute", "()Ljava/lang/String;", "")]
			get {
				// The signature returns a Java String object, so the call yields a local object
				// reference instead of a primitive value.
				const string __id = "getPopUpToRoute.()Ljava/lang/String;";
				// GetString copies the Java string into a managed one, and TransferLocalRef
				// releases the local reference afterwards. The property is declared nullable, so
				// callers must handle a null route.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeNonvirtualObjectMethod   (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='shouldLaunchSingleTop' and count(parameter)=0]"
		[Register ("shouldLaunchSingleTop", "()Z", "")]
		public unsafe bool ShouldLaunchSingleTop ()
		{
			const string __id = "shouldLaunchSingleTop.()Z";
			return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='shouldPopUpToSaveState' and count(parameter)=0]"
		[Register ("shouldPopUpToSaveState", "()Z", "")]
		public unsafe bool ShouldPopUpToSaveState ()
		{
			const string __id = "shouldPopUpToSaveState.()Z";
			return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavOptions']/method[@name='shouldRestoreState' and count(parameter)=0]"
		[Register ("shouldRestoreState", "()Z", "")]
		public unsafe bool ShouldRestoreState ()
		{
			const string __id = "shouldRestoreState.()Z";
			return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
		}
	}
}
