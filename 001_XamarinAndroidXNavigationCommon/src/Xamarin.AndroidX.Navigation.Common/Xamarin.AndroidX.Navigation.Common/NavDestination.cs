// The binding of androidx.navigation.NavDestination, in the generator's form: the members this binding's
// users call (a destination made from managed code, its id, route and navigator name).
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace AndroidX.Navigation {
	// Metadata.xml XPath class reference: path="/api/package[@name='androidx.navigation']/class[@name='NavDestination']"
	[global::Android.Runtime.Register ("androidx/navigation/NavDestination", DoNotGenerateAcw=true)]
	public partial class NavDestination : global::Java.Lang.Object {

		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/navigation/NavDestination", typeof (NavDestination));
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

		protected NavDestination (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='androidx.navigation']/class[@name='NavDestination']/constructor[@name='NavDestination' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe NavDestination (string navigatorName) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Ljava/lang/String;)V";

			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			IntPtr native_navigatorName = JNIEnv.NewString ((string?)navigatorName);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_navigatorName);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_navigatorName);
			}
		}

		public unsafe int Id {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavDestination']/method[@name='getId' and count(parameter)=0]"
			[Register ("getId", "()I", "")]
			get {
				const string __id = "getId.()I";
				return _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavDestination']/method[@name='setId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setId", "(I)V", "")]
			set {
				const string __id = "setId.(I)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		public unsafe string NavigatorName {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavDestination']/method[@name='getNavigatorName' and count(parameter)=0]"
			[Register ("getNavigatorName", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getNavigatorName.()Ljava/lang/String;";
				return JNIEnv.GetString (_members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		public unsafe string? Route {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavDestination']/method[@name='getRoute' and count(parameter)=0]"
			[Register ("getRoute", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getRoute.()Ljava/lang/String;";
				return JNIEnv.GetString (_members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.navigation']/class[@name='NavDestination']/method[@name='setRoute' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setRoute", "(Ljava/lang/String;)V", "")]
			set {
				const string __id = "setRoute.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString ((string?)value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
	}
}
