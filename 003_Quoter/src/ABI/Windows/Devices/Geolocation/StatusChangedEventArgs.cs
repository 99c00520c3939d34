/*
 * Converts StatusChangedEventArgs between managed objects and Windows Runtime interface pointers
 * so they can cross the native boundary, singly or in arrays. The struct carries no fields; each
 * static member forwards to MarshalInspectable or MarshalInterfaceHelper and supplies the
 * IStatusChangedEventArgsMethods interface ID for outgoing references. Resources made by one
 * method are freed by a partner: DisposeMarshaler for CreateMarshaler, DisposeAbi for FromManaged,
 * DisposeMarshalerArray for CreateMarshalerArray, and DisposeAbiArray for the boxed arrays. An
 * attribute class lets the runtime wrap inspectable objects from native code as
 * StatusChangedEventArgs.
 */
namespace ABI.Windows.Devices.Geolocation
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Runtime.InteropServices;
    using global::WinRT;
    using global::WinRT.Interop;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public unsafe struct StatusChangedEventArgs
    {
        /// <summary>
        /// Skips marshaler creation for null and returns null, which GetAbi then reports as
        /// IntPtr.Zero.
        /// </summary>
        public static IObjectReference CreateMarshaler([AllowNull] global::Windows.Devices.Geolocation.StatusChangedEventArgs obj) => obj is not null ? MarshalInspectable<global::Windows.Devices.Geolocation.StatusChangedEventArgs>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.IStatusChangedEventArgsMethods.IID, true) : null;

        /// <summary>
        /// Passes the object to the helper unchecked and returns an ObjectReferenceValue.
        /// FromManaged and CreateMarshalerArray depend on this route.
        /// </summary>
        public static WinRT.ObjectReferenceValue CreateMarshaler2([AllowNull] global::Windows.Devices.Geolocation.StatusChangedEventArgs obj) => MarshalInspectable<object>.CreateMarshaler2(obj, global::ABI.Windows.Devices.Geolocation.IStatusChangedEventArgsMethods.IID, true);

        public static nint GetAbi(IObjectReference value) => value is not null ? MarshalInterfaceHelper<object>.GetAbi(value) : IntPtr.Zero;

        /// <summary>
        /// Inbound conversion is left wholly to the projected class's FromAbi.
        /// </summary>
        public static global::Windows.Devices.Geolocation.StatusChangedEventArgs FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.StatusChangedEventArgs.FromAbi(thisPtr);

        /// <summary>
        /// After Detach the caller holds the reference, which DisposeAbi can later release. Null
        /// maps to IntPtr.Zero without touching the helper.
        /// </summary>
        public static nint FromManaged([AllowNull] global::Windows.Devices.Geolocation.StatusChangedEventArgs obj) => obj is not null ? CreateMarshaler2(obj).Detach() : IntPtr.Zero;

        /// <summary>
        /// The lambda marshals each element through CreateMarshaler2. The returned MarshalerArray
        /// goes to DisposeMarshalerArray when done.
        /// </summary>
        public static MarshalInterfaceHelper<global::Windows.Devices.Geolocation.StatusChangedEventArgs>.MarshalerArray CreateMarshalerArray([AllowNull] global::Windows.Devices.Geolocation.StatusChangedEventArgs[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.StatusChangedEventArgs>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));

        public static (int length, nint data) GetAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.StatusChangedEventArgs>.GetAbiArray(box);

        /// <summary>
        /// Returns a newly allocated array, filled by applying FromAbi to each boxed pointer.
        /// </summary>
        public static global::Windows.Devices.Geolocation.StatusChangedEventArgs[] FromAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.StatusChangedEventArgs>.FromAbiArray(box, FromAbi);

        /// <summary>
        /// Converts into the supplied array instead of allocating one.
        /// </summary>
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.StatusChangedEventArgs[] array, object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.StatusChangedEventArgs>.CopyAbiArray(array, box, FromAbi);

        /// <summary>
        /// Applies FromManaged per element, so nulls become IntPtr.Zero and DisposeAbiArray
        /// releases the result.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.StatusChangedEventArgs[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.StatusChangedEventArgs>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(IObjectReference value) => MarshalInspectable<object>.DisposeMarshaler(value);

        public static void DisposeMarshalerArray(MarshalInterfaceHelper<global::Windows.Devices.Geolocation.StatusChangedEventArgs>.MarshalerArray array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.StatusChangedEventArgs>.DisposeMarshalerArray(array);

        public static void DisposeAbi(nint abi) => MarshalInspectable<object>.DisposeAbi(abi);

        public static void DisposeAbiArray(object box) => MarshalInspectable<object>.DisposeAbiArray(box);

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class StatusChangedEventArgsRcwFactoryAttribute : WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Wraps inspectable.ObjRef in a newly constructed StatusChangedEventArgs each time.
        /// </summary>
        public override object CreateInstance(IInspectable inspectable) => new global::Windows.Devices.Geolocation.StatusChangedEventArgs(inspectable.ObjRef);
    }
}
