// Stand-in for the Xamarin.KotlinX.Coroutines.Core binding's IStateFlow (the kotlinx-coroutines binding cannot
// be had on this machine; the navigation binding returns its back stack as one): a StateFlow's current value,
// read through the stand-in VM.
using System;
using Android.Runtime;
using Java.Interop;

namespace Xamarin.KotlinX.Coroutines.Flow
{
    public interface IStateFlow : IJavaObject
    {
        /// <summary>The current value (for the navigation back stack a java.util.List: Android.Runtime.JavaList).</summary>
        Java.Lang.Object Value { get; }
    }

    [Register("kotlinx/coroutines/flow/StateFlow", DoNotGenerateAcw = true)]
    internal class IStateFlowInvoker : Java.Lang.Object, IStateFlow
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("kotlinx/coroutines/flow/StateFlow", typeof(IStateFlowInvoker));

        public IStateFlowInvoker(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers => _members;

        public unsafe Java.Lang.Object Value =>
            GetObject<Java.Lang.Object>(_members.InstanceMethods.InvokeAbstractObjectMethod("getValue.()Ljava/lang/Object;", this, null).Handle,
                JniHandleOwnership.TransferLocalRef);
    }
}
