/*
 * Marshals PositionChangedEventArgs between the managed projection and Windows Runtime interface
 * pointers, both for single objects and for arrays. All members are static and stateless; each
 * forwards to MarshalInspectable or MarshalInterfaceHelper and passes along the
 * IPositionChangedEventArgsMethods interface ID for outgoing references. Callers pick a route and
 * stay with it: CreateMarshaler with GetAbi and DisposeMarshaler, FromManaged with DisposeAbi, or
 * the array forms with their own dispose methods. An attribute class gives the runtime a way to
 * wrap an incoming inspectable object as PositionChangedEventArgs.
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
    public unsafe struct PositionChangedEventArgs
    {
        /// <summary>
        /// Null input yields a null reference without creating a marshaler, and GetAbi maps that
        /// null to IntPtr.Zero.
        /// </summary>
        public static IObjectReference CreateMarshaler([AllowNull] global::Windows.Devices.Geolocation.PositionChangedEventArgs obj) => obj is not null ? MarshalInspectable<global::Windows.Devices.Geolocation.PositionChangedEventArgs>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.IPositionChangedEventArgsMethods.IID, true) : null;

        /// <summary>
        /// There is no null test here, so what happens to null is left to MarshalInspectable. This
        /// is the value-type route that FromManaged builds on.
        /// </summary>
        public static WinRT.ObjectReferenceValue CreateMarshaler2([AllowNull] global::Windows.Devices.Geolocation.PositionChangedEventArgs obj) => MarshalInspectable<object>.CreateMarshaler2(obj, global::ABI.Windows.Devices.Geolocation.IPositionChangedEventArgsMethods.IID, true);

        public static nint GetAbi(IObjectReference value) => value is not null ? MarshalInterfaceHelper<object>.GetAbi(value) : IntPtr.Zero;

        /// <summary>
        /// Delegates to the projected type's static FromAbi, so this struct adds nothing to how
        /// inbound pointers are wrapped.
        /// </summary>
        public static global::Windows.Devices.Geolocation.PositionChangedEventArgs FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.PositionChangedEventArgs.FromAbi(thisPtr);

        /// <summary>
        /// Detach pulls the pointer out of the short-lived marshaler value, so the reference passes
        /// to the caller and DisposeAbi is the matching release.
        /// </summary>
        public static nint FromManaged([AllowNull] global::Windows.Devices.Geolocation.PositionChangedEventArgs obj) => obj is not null ? CreateMarshaler2(obj).Detach() : IntPtr.Zero;

        /// <summary>
        /// Each element is marshaled independently through CreateMarshaler2, and
        /// DisposeMarshalerArray frees the whole set.
        /// </summary>
        public static MarshalInterfaceHelper<global::Windows.Devices.Geolocation.PositionChangedEventArgs>.MarshalerArray CreateMarshalerArray([AllowNull] global::Windows.Devices.Geolocation.PositionChangedEventArgs[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.PositionChangedEventArgs>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));

        public static (int length, nint data) GetAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.PositionChangedEventArgs>.GetAbiArray(box);

        /// <summary>
        /// Produces a new managed array from the box, converting each pointer with FromAbi.
        /// </summary>
        public static global::Windows.Devices.Geolocation.PositionChangedEventArgs[] FromAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.PositionChangedEventArgs>.FromAbiArray(box, FromAbi);

        /// <summary>
        /// Writes into an array the caller already has rather than creating one.
        /// </summary>
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.PositionChangedEventArgs[] array, object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.PositionChangedEventArgs>.CopyAbiArray(array, box, FromAbi);

        /// <summary>
        /// For example, an array holding one object and one null gives a detached pointer and
        /// IntPtr.Zero respectively, via FromManaged.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.PositionChangedEventArgs[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.PositionChangedEventArgs>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(IObjectReference value) => MarshalInspectable<object>.DisposeMarshaler(value);

        public static void DisposeMarshalerArray(MarshalInterfaceHelper<global::Windows.Devices.Geolocation.PositionChangedEventArgs>.MarshalerArray array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.PositionChangedEventArgs>.DisposeMarshalerArray(array);

        public static void DisposeAbi(nint abi) => MarshalInspectable<object>.DisposeAbi(abi);

        public static void DisposeAbiArray(object box) => MarshalInspectable<object>.DisposeAbiArray(box);

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class PositionChangedEventArgsRcwFactoryAttribute : WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Creates a new wrapper around the inspectable's ObjRef on every call.
        /// </summary>
        public override object CreateInstance(IInspectable inspectable) => new global::Windows.Devices.Geolocation.PositionChangedEventArgs(inspectable.ObjRef);
    }
}
