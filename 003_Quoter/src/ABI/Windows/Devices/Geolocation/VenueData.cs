/*
 * Carries VenueData objects across the Windows Runtime boundary by converting managed projections
 * to interface pointers and back, individually or as arrays. Every member of the struct is a
 * static forward to MarshalInspectable or MarshalInterfaceHelper, with the IVenueDataMethods
 * interface ID naming the interface that outgoing references expose. Each creation method has a
 * matching release: CreateMarshaler with DisposeMarshaler, FromManaged with DisposeAbi, and the
 * array methods with their array disposers. An attribute class lets the runtime wrap an incoming
 * inspectable object as VenueData.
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
    public unsafe struct VenueData
    {
        /// <summary>
        /// For null, returns null without building a marshaler, and GetAbi maps that to
        /// IntPtr.Zero.
        /// </summary>
        public static IObjectReference CreateMarshaler([AllowNull] global::Windows.Devices.Geolocation.VenueData obj) => obj is not null ? MarshalInspectable<global::Windows.Devices.Geolocation.VenueData>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.IVenueDataMethods.IID, true) : null;

        /// <summary>
        /// Has no local null guard and returns a value-type marshaler rather than an object
        /// reference.
        /// </summary>
        public static WinRT.ObjectReferenceValue CreateMarshaler2([AllowNull] global::Windows.Devices.Geolocation.VenueData obj) => MarshalInspectable<object>.CreateMarshaler2(obj, global::ABI.Windows.Devices.Geolocation.IVenueDataMethods.IID, true);

        public static nint GetAbi(IObjectReference value) => value is not null ? MarshalInterfaceHelper<object>.GetAbi(value) : IntPtr.Zero;

        public static global::Windows.Devices.Geolocation.VenueData FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.VenueData.FromAbi(thisPtr);

        /// <summary>
        /// Detach hands ownership of the pointer to the caller, and DisposeAbi is the counterpart.
        /// A null VenueData gives IntPtr.Zero.
        /// </summary>
        public static nint FromManaged([AllowNull] global::Windows.Devices.Geolocation.VenueData obj) => obj is not null ? CreateMarshaler2(obj).Detach() : IntPtr.Zero;

        /// <summary>
        /// Marshals each element separately with CreateMarshaler2, and DisposeMarshalerArray frees
        /// the set.
        /// </summary>
        public static MarshalInterfaceHelper<global::Windows.Devices.Geolocation.VenueData>.MarshalerArray CreateMarshalerArray([AllowNull] global::Windows.Devices.Geolocation.VenueData[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.VenueData>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));

        public static (int length, nint data) GetAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.VenueData>.GetAbiArray(box);

        /// <summary>
        /// Allocates a new array and converts each boxed pointer with FromAbi.
        /// </summary>
        public static global::Windows.Devices.Geolocation.VenueData[] FromAbiArray(object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.VenueData>.FromAbiArray(box, FromAbi);

        /// <summary>
        /// Fills the caller's existing array instead of returning a new one.
        /// </summary>
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.VenueData[] array, object box) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.VenueData>.CopyAbiArray(array, box, FromAbi);

        /// <summary>
        /// Null elements become IntPtr.Zero through FromManaged, and DisposeAbiArray releases the
        /// boxed result.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.VenueData[] array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.VenueData>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(IObjectReference value) => MarshalInspectable<object>.DisposeMarshaler(value);

        public static void DisposeMarshalerArray(MarshalInterfaceHelper<global::Windows.Devices.Geolocation.VenueData>.MarshalerArray array) => MarshalInterfaceHelper<global::Windows.Devices.Geolocation.VenueData>.DisposeMarshalerArray(array);

        public static void DisposeAbi(nint abi) => MarshalInspectable<object>.DisposeAbi(abi);

        public static void DisposeAbiArray(object box) => MarshalInspectable<object>.DisposeAbiArray(box);

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class VenueDataRcwFactoryAttribute : WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Every call constructs a new VenueData around the inspectable's ObjRef.
        /// </summary>
        public override object CreateInstance(IInspectable inspectable) => new global::Windows.Devices.Geolocation.VenueData(inspectable.ObjRef);
    }
}
