/*
 * Converts Geofence objects between their managed projection and raw interface pointers so they
 * can cross the Windows Runtime boundary, either singly or as arrays. Each static method of the
 * struct forwards to the WinRT helpers MarshalInspectable and MarshalInterfaceHelper, and outgoing
 * references are tagged with the IGeofenceMethods interface ID. The calls come in matched sets: a
 * marshaler from CreateMarshaler is read with GetAbi and freed with DisposeMarshaler, while a raw
 * pointer from FromManaged goes with DisposeAbi. The attribute class lets the runtime build a
 * Geofence wrapper around an incoming inspectable object.
 */
namespace ABI.Windows.Devices.Geolocation.Geofencing
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Runtime.InteropServices;
    using global::WinRT;
    using global::WinRT.Interop;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public unsafe struct Geofence
    {
        /// <summary>
        /// A null Geofence gives a null reference instead of a marshaler, and GetAbi turns that
        /// null into IntPtr.Zero.
        /// </summary>
        public static IObjectReference CreateMarshaler([AllowNull] global::Windows.Devices.Geolocation.Geofencing.Geofence obj) => obj is not null ? MarshalInspectable<global::Windows.Devices.Geolocation.Geofencing.Geofence>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.Geofencing.IGeofenceMethods.IID, true) : null;

        /// <summary>
        /// There is no null check here, unlike CreateMarshaler: the object goes straight to the
        /// helper, and the result is a value type rather than an object reference.
        /// </summary>
        public static WinRT.ObjectReferenceValue CreateMarshaler2([AllowNull] global::Windows.Devices.Geolocation.Geofencing.Geofence obj) => MarshalInspectable<object>.CreateMarshaler2(obj, global::ABI.Windows.Devices.Geolocation.Geofencing.IGeofenceMethods.IID, true);

        public static nint GetAbi(IObjectReference value) => value is not null ? MarshalInterfaceHelper<object>.GetAbi(value) : IntPtr.Zero;

        public static global::Windows.Devices.Geolocation.Geofencing.Geofence FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geofencing.Geofence.FromAbi(thisPtr);

        /// <summary>
        /// Detach takes the pointer out of the marshaler value, so the caller now holds the
        /// reference and DisposeAbi is its counterpart. A null Geofence maps to IntPtr.Zero.
        /// </summary>
        public static nint FromManaged([AllowNull] global::Windows.Devices.Geolocation.Geofencing.Geofence obj) => obj is not null ? CreateMarshaler2(obj).Detach() : IntPtr.Zero;

        /// <summary>
        /// Each element gets its own CreateMarshaler2 value, and the whole array is released at
        /// once through DisposeMarshalerArray.
        /// </summary>
        public static MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.Geofence>.MarshalerArray CreateMarshalerArray([AllowNull] global::Windows.Devices.Geolocation.Geofencing.Geofence[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.Geofence>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));

        public static (int length, nint data) GetAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.Geofence>.GetAbiArray(box);

        /// <summary>
        /// Builds a new managed array from the boxed native data, turning each pointer into a
        /// Geofence with FromAbi.
        /// </summary>
        public static global::Windows.Devices.Geolocation.Geofencing.Geofence[] FromAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.Geofence>.FromAbiArray(box, FromAbi);

        /// <summary>
        /// Unlike FromAbiArray, this writes the converted elements into an array the caller already
        /// supplies.
        /// </summary>
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geofencing.Geofence[] array, object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.Geofence>.CopyAbiArray(array, box, FromAbi);

        /// <summary>
        /// Each element goes through FromManaged, so a null entry becomes IntPtr.Zero and each
        /// non-null entry becomes a detached reference. DisposeAbiArray is the matching release.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geofencing.Geofence[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.Geofence>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(IObjectReference value) => MarshalInspectable<object>.DisposeMarshaler(value);

        public static void DisposeMarshalerArray(MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.Geofence>.MarshalerArray array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.Geofence>.DisposeMarshalerArray(array);

        public static void DisposeAbi(nint abi) => MarshalInspectable<object>.DisposeAbi(abi);

        public static void DisposeAbiArray(object box) => MarshalInspectable<object>.DisposeAbiArray(box);

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class GeofenceRcwFactoryAttribute : WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Uses new to wrap the inspectable's object reference, so every call produces a fresh
        /// Geofence wrapper.
        /// </summary>
        public override object CreateInstance(IInspectable inspectable) => new global::Windows.Devices.Geolocation.Geofencing.Geofence(inspectable.ObjRef);
    }
}
