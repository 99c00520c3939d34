/*
 * Moves GeofenceMonitor instances across the Windows Runtime boundary by turning managed
 * projections into interface pointers and back again, one at a time or in arrays. The struct holds
 * no state of its own; every member is a static one-line forward to MarshalInspectable or
 * MarshalInterfaceHelper, and the IGeofenceMonitorMethods interface ID picks which interface the
 * outgoing reference exposes. The single-object path runs CreateMarshaler, then GetAbi, then
 * DisposeMarshaler, or FromManaged followed by DisposeAbi, and the array methods mirror those
 * pairs. A factory attribute wraps inspectable objects that arrive from native code in a
 * GeofenceMonitor.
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
    public unsafe struct GeofenceMonitor
    {
        /// <summary>
        /// Returns null for a null monitor, so no marshaler is created. GetAbi accepts that null
        /// and reports IntPtr.Zero.
        /// </summary>
        public static IObjectReference CreateMarshaler([AllowNull] global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor obj) => obj is not null ? MarshalInspectable<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.Geofencing.IGeofenceMonitorMethods.IID, true) : null;

        /// <summary>
        /// This variant has no null guard of its own and hands back an ObjectReferenceValue struct,
        /// which FromManaged and CreateMarshalerArray rely on.
        /// </summary>
        public static WinRT.ObjectReferenceValue CreateMarshaler2([AllowNull] global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor obj) => MarshalInspectable<object>.CreateMarshaler2(obj, global::ABI.Windows.Devices.Geolocation.Geofencing.IGeofenceMonitorMethods.IID, true);

        public static nint GetAbi(IObjectReference value) => value is not null ? MarshalInterfaceHelper<object>.GetAbi(value) : IntPtr.Zero;

        /// <summary>
        /// Defers entirely to the projected class's own FromAbi, so how an incoming pointer becomes
        /// a GeofenceMonitor is decided there.
        /// </summary>
        public static global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor.FromAbi(thisPtr);

        /// <summary>
        /// Calling Detach hands the reference over to the caller instead of leaving it inside the
        /// marshaler value. DisposeAbi takes the resulting nint back.
        /// </summary>
        public static nint FromManaged([AllowNull] global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor obj) => obj is not null ? CreateMarshaler2(obj).Detach() : IntPtr.Zero;

        /// <summary>
        /// The lambda applies CreateMarshaler2 to each element in turn, and DisposeMarshalerArray
        /// accepts the returned MarshalerArray for cleanup.
        /// </summary>
        public static MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor>.MarshalerArray CreateMarshalerArray([AllowNull] global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));

        public static (int length, nint data) GetAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor>.GetAbiArray(box);

        public static global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor[] FromAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor>.FromAbiArray(box, FromAbi);

        /// <summary>
        /// Fills the caller's existing array from the box instead of allocating a new one as
        /// FromAbiArray does, and FromAbi converts each pointer.
        /// </summary>
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor[] array, object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor>.CopyAbiArray(array, box, FromAbi);

        /// <summary>
        /// For a two-element array whose second entry is null, the lambda gives a detached pointer
        /// for the first element and IntPtr.Zero for the second.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(IObjectReference value) => MarshalInspectable<object>.DisposeMarshaler(value);

        public static void DisposeMarshalerArray(MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor>.MarshalerArray array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor>.DisposeMarshalerArray(array);

        public static void DisposeAbi(nint abi) => MarshalInspectable<object>.DisposeAbi(abi);

        public static void DisposeAbiArray(object box) => MarshalInspectable<object>.DisposeAbiArray(box);

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class GeofenceMonitorRcwFactoryAttribute : WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Each call creates a new GeofenceMonitor around inspectable.ObjRef and never reuses an
        /// earlier wrapper.
        /// </summary>
        public override object CreateInstance(IInspectable inspectable) => new global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor(inspectable.ObjRef);
    }
}
