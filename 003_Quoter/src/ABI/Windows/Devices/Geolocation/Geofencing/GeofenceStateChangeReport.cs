/*
 * Gives GeofenceStateChangeReport objects a marshaling surface so they can pass between managed
 * code and Windows Runtime interface pointers. The struct only groups static forwards to
 * MarshalInspectable and MarshalInterfaceHelper, and it supplies the
 * IGeofenceStateChangeReportMethods interface ID whenever a managed object is marshaled outward.
 * There are two creation routes, CreateMarshaler returning an object reference and
 * CreateMarshaler2 returning a value, and each has release methods that take its result type. No
 * factory attribute appears here, so incoming pointers are turned into objects only through
 * FromAbi and FromAbiArray.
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
    public unsafe struct GeofenceStateChangeReport
    {
        /// <summary>
        /// A null report short-circuits to null before the helper is reached. GetAbi then yields
        /// IntPtr.Zero for that null.
        /// </summary>
        public static IObjectReference CreateMarshaler([AllowNull] global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport obj) => obj is not null ? MarshalInspectable<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.Geofencing.IGeofenceStateChangeReportMethods.IID, true) : null;

        /// <summary>
        /// The helper receives the object without a local null check, because FromManaged guards
        /// before calling it and CreateMarshalerArray passes elements through directly.
        /// </summary>
        public static WinRT.ObjectReferenceValue CreateMarshaler2([AllowNull] global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport obj) => MarshalInspectable<object>.CreateMarshaler2(obj, global::ABI.Windows.Devices.Geolocation.Geofencing.IGeofenceStateChangeReportMethods.IID, true);

        /// <summary>
        /// Reads the raw pointer out of a reference that CreateMarshaler produced, and gives
        /// IntPtr.Zero when that reference is null.
        /// </summary>
        public static nint GetAbi(IObjectReference value) => value is not null ? MarshalInterfaceHelper<object>.GetAbi(value) : IntPtr.Zero;

        public static global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport.FromAbi(thisPtr);

        /// <summary>
        /// Detach releases the pointer from the temporary marshaler value, so the caller owns the
        /// returned nint and DisposeAbi can free it. A null report gives IntPtr.Zero.
        /// </summary>
        public static nint FromManaged([AllowNull] global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport obj) => obj is not null ? CreateMarshaler2(obj).Detach() : IntPtr.Zero;

        /// <summary>
        /// Builds one CreateMarshaler2 value per element. The MarshalerArray it returns is what
        /// DisposeMarshalerArray expects.
        /// </summary>
        public static MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport>.MarshalerArray CreateMarshalerArray([AllowNull] global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));

        public static (int length, nint data) GetAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport>.GetAbiArray(box);

        /// <summary>
        /// Allocates a fresh array and converts every boxed pointer into a report through FromAbi.
        /// </summary>
        public static global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport[] FromAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport>.FromAbiArray(box, FromAbi);

        /// <summary>
        /// Reuses the caller's array as the target, so its length must suit the boxed data.
        /// </summary>
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport[] array, object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport>.CopyAbiArray(array, box, FromAbi);

        /// <summary>
        /// Runs FromManaged on every element, so null entries become IntPtr.Zero and every other
        /// entry is a detached reference. DisposeAbiArray takes the box back.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(IObjectReference value) => MarshalInspectable<object>.DisposeMarshaler(value);

        public static void DisposeMarshalerArray(MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport>.MarshalerArray array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport>.DisposeMarshalerArray(array);

        public static void DisposeAbi(nint abi) => MarshalInspectable<object>.DisposeAbi(abi);

        public static void DisposeAbiArray(object box) => MarshalInspectable<object>.DisposeAbiArray(box);

    }
}
