#pragma warning disable 
namespace ABI.Windows.Devices.Geolocation
{
    /// <summary>
    /// EditorBrowsable Never keeps this struct out of IntelliSense completion; it has no fields,
    /// only static marshaling entry points for CivicAddress.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public unsafe struct CivicAddress
    {
        /// <summary>
        /// A null object returns null without calling the library. Otherwise the typed
        /// MarshalInspectable builds a reference through the IUnknown vtable layout for the
        /// ICivicAddressMethods IID, which the caller releases through DisposeMarshaler.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.CivicAddress obj) => !(obj is null) ? global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.CivicAddress>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.ICivicAddressMethods.IID, true) : null;
        /// <summary>
        /// Unlike CreateMarshaler, this has no null check of its own. It casts to object and goes
        /// through the object-typed MarshalInspectable, so the library sees a null directly;
        /// FromManaged and CreateMarshalerArray both build on this value form.
        /// </summary>
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.CivicAddress obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2((object)obj, global::ABI.Windows.Devices.Geolocation.ICivicAddressMethods.IID, true);
        /// <summary>
        /// A null reference maps to a zero pointer, so a null result from CreateMarshaler can be
        /// passed straight through.
        /// </summary>
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? default : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        /// <summary>
        /// The projected CivicAddress class does the wrapping of a native pointer; FromAbiArray and
        /// CopyAbiArray below reuse this method for each element.
        /// </summary>
        public static global::Windows.Devices.Geolocation.CivicAddress FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.CivicAddress.FromAbi(thisPtr);
        /// <summary>
        /// Null gives a zero pointer with nothing to free. Otherwise the pointer is detached from
        /// its marshaler, so the caller now holds it and releases it with DisposeAbi rather than by
        /// disposing a marshaler.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.CivicAddress obj) => !(obj is null) ? CreateMarshaler2(obj).Detach() : default;
        /// <summary>
        /// Each element goes through CreateMarshaler2, so null elements reach the library without a
        /// check here; the returned set is released with DisposeMarshalerArray.
        /// </summary>
        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.CivicAddress>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.CivicAddress[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.CivicAddress>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        /// <summary>
        /// Returns the element count and the data pointer held in the boxed array value, as a
        /// (length, data) pair.
        /// </summary>
        public static (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.CivicAddress>.GetAbiArray(box);
        /// <summary>
        /// Allocates a new managed array and converts each native element with FromAbi.
        /// </summary>
        public static global::Windows.Devices.Geolocation.CivicAddress[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.CivicAddress>.FromAbiArray(box, FromAbi);
        /// <summary>
        /// Fills the caller's existing array instead of allocating one, again converting each
        /// element with FromAbi.
        /// </summary>
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.CivicAddress[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.CivicAddress>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// Each element goes through FromManaged, so a null entry becomes a zero pointer instead of
        /// being marshaled. The detached pointers are released with DisposeAbiArray.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.CivicAddress[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.CivicAddress>.FromManagedArray(array, (o) => FromManaged(o));
        /// <summary>
        /// This and the three disposal methods after it use the object-typed MarshalInspectable or
        /// the shared array helper, whatever the element type.
        /// </summary>
        public static unsafe void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.CivicAddress>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.CivicAddress>.DisposeMarshalerArray(array);
        /// <summary>
        /// Counterpart to FromManaged for a single detached pointer.
        /// </summary>
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    /// <summary>
    /// Overrides the runtime-callable-wrapper factory: CreateInstance is where an inspectable
    /// object gets its managed CivicAddress wrapper.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class CivicAddressRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Only the inspectable's ObjRef is passed on, and the new CivicAddress wraps that
        /// reference rather than the IInspectable object itself.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable) => new global::Windows.Devices.Geolocation.CivicAddress(inspectable.ObjRef);
    }

    /// <summary>
    /// Has the same static member set as the CivicAddress struct, bound to GeoboundingBox and the
    /// IGeoboundingBoxMethods IID. Keep the five structs in this file in step when changing one of
    /// them.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public unsafe struct GeoboundingBox
    {
        /// <summary>
        /// Null in gives null out; a non-null box is marshaled through the IUnknown vtable layout
        /// with the IGeoboundingBoxMethods IID.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.GeoboundingBox obj) => !(obj is null) ? global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.GeoboundingBox>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.IID, true) : null;
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.GeoboundingBox obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2((object)obj, global::ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.IID, true);
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? default : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        public static global::Windows.Devices.Geolocation.GeoboundingBox FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.GeoboundingBox.FromAbi(thisPtr);
        /// <summary>
        /// For null this returns 0 and there is nothing to free. For a real box it returns a
        /// detached pointer that the caller later passes to DisposeAbi.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.GeoboundingBox obj) => !(obj is null) ? CreateMarshaler2(obj).Detach() : default;
        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeoboundingBox>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.GeoboundingBox[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeoboundingBox>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeoboundingBox>.GetAbiArray(box);
        public static global::Windows.Devices.Geolocation.GeoboundingBox[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeoboundingBox>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.GeoboundingBox[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeoboundingBox>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// Example: for a two-element array with one null entry, the length is 2. FromManaged
        /// converts each slot, so the null entry becomes a zero pointer.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.GeoboundingBox[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeoboundingBox>.FromManagedArray(array, (o) => FromManaged(o));
        public static unsafe void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeoboundingBox>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeoboundingBox>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    /// <summary>
    /// Wrapper factory for GeoboundingBox, built the same way as the CivicAddress factory.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeoboundingBoxRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Wraps the inspectable's object reference in a new GeoboundingBox.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable) => new global::Windows.Devices.Geolocation.GeoboundingBox(inspectable.ObjRef);
    }

    /// <summary>
    /// Marshaling entry points for Geocircle, using the IGeocircleMethods IID.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public unsafe struct Geocircle
    {
        /// <summary>
        /// The IID chooses which interface the marshaler exposes; each struct in this file uses the
        /// IID of its own Methods class.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.Geocircle obj) => !(obj is null) ? global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geocircle>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.IGeocircleMethods.IID, true) : null;
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.Geocircle obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2((object)obj, global::ABI.Windows.Devices.Geolocation.IGeocircleMethods.IID, true);
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? default : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        public static global::Windows.Devices.Geolocation.Geocircle FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geocircle.FromAbi(thisPtr);
        /// <summary>
        /// Null gives 0; otherwise the detached pointer goes to the caller, to be released with
        /// DisposeAbi.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.Geocircle obj) => !(obj is null) ? CreateMarshaler2(obj).Detach() : default;
        /// <summary>
        /// Returns a MarshalerArray with one marshaler per element made by CreateMarshaler2, to be
        /// released with DisposeMarshalerArray.
        /// </summary>
        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocircle>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.Geocircle[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocircle>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocircle>.GetAbiArray(box);
        /// <summary>
        /// Each native element of the boxed array is wrapped by Geocircle.FromAbi.
        /// </summary>
        public static global::Windows.Devices.Geolocation.Geocircle[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocircle>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geocircle[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocircle>.CopyAbiArray(array, box, FromAbi);
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geocircle[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocircle>.FromManagedArray(array, (o) => FromManaged(o));
        public static unsafe void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocircle>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocircle>.DisposeMarshalerArray(array);
        /// <summary>
        /// Releases one pointer produced by FromManaged.
        /// </summary>
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    /// <summary>
    /// Wrapper factory for Geocircle.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeocircleRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        public override object CreateInstance(global::WinRT.IInspectable inspectable) => new global::Windows.Devices.Geolocation.Geocircle(inspectable.ObjRef);
    }

    /// <summary>
    /// Marshaling entry points for Geocoordinate, using the IGeocoordinateMethods IID.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public unsafe struct Geocoordinate
    {
        /// <summary>
        /// Returns null for a null Geocoordinate and skips the library call.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.Geocoordinate obj) => !(obj is null) ? global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geocoordinate>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.IGeocoordinateMethods.IID, true) : null;
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.Geocoordinate obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2((object)obj, global::ABI.Windows.Devices.Geolocation.IGeocoordinateMethods.IID, true);
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? default : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        /// <summary>
        /// Geocoordinate.FromAbi does the wrapping; this struct only forwards to it.
        /// </summary>
        public static global::Windows.Devices.Geolocation.Geocoordinate FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geocoordinate.FromAbi(thisPtr);
        /// <summary>
        /// Null gives 0. Otherwise the pointer is detached from the CreateMarshaler2 value, and
        /// DisposeAbi is the matching release.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.Geocoordinate obj) => !(obj is null) ? CreateMarshaler2(obj).Detach() : default;
        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocoordinate>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.Geocoordinate[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocoordinate>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocoordinate>.GetAbiArray(box);
        public static global::Windows.Devices.Geolocation.Geocoordinate[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocoordinate>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geocoordinate[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocoordinate>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// Per-element conversion uses FromManaged, so null slots become zero pointers; release the
        /// result with DisposeAbiArray.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geocoordinate[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocoordinate>.FromManagedArray(array, (o) => FromManaged(o));
        public static unsafe void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocoordinate>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geocoordinate>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    /// <summary>
    /// Wrapper factory for Geocoordinate.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeocoordinateRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Wraps the inspectable's object reference in a new Geocoordinate.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable) => new global::Windows.Devices.Geolocation.Geocoordinate(inspectable.ObjRef);
    }

    /// <summary>
    /// Marshaling entry points for GeocoordinateSatelliteData, using the
    /// IGeocoordinateSatelliteDataMethods IID.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public unsafe struct GeocoordinateSatelliteData
    {
        /// <summary>
        /// A null object returns null; otherwise the marshaler is built for the
        /// IGeocoordinateSatelliteDataMethods IID.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.GeocoordinateSatelliteData obj) => !(obj is null) ? global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.GeocoordinateSatelliteData>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.Windows.Devices.Geolocation.IGeocoordinateSatelliteDataMethods.IID, true) : null;
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.GeocoordinateSatelliteData obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2((object)obj, global::ABI.Windows.Devices.Geolocation.IGeocoordinateSatelliteDataMethods.IID, true);
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? default : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        public static global::Windows.Devices.Geolocation.GeocoordinateSatelliteData FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.GeocoordinateSatelliteData.FromAbi(thisPtr);
        /// <summary>
        /// Null gives 0; otherwise the caller takes the detached pointer and releases it with
        /// DisposeAbi.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.GeocoordinateSatelliteData obj) => !(obj is null) ? CreateMarshaler2(obj).Detach() : default;
        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeocoordinateSatelliteData>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.GeocoordinateSatelliteData[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeocoordinateSatelliteData>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeocoordinateSatelliteData>.GetAbiArray(box);
        public static global::Windows.Devices.Geolocation.GeocoordinateSatelliteData[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeocoordinateSatelliteData>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.GeocoordinateSatelliteData[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeocoordinateSatelliteData>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// Each slot goes through FromManaged, so null entries become zero pointers.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.GeocoordinateSatelliteData[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeocoordinateSatelliteData>.FromManagedArray(array, (o) => FromManaged(o));
        public static unsafe void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeocoordinateSatelliteData>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeocoordinateSatelliteData>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        /// <summary>
        /// Releases a boxed array made by FromManagedArray.
        /// </summary>
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    /// <summary>
    /// Wrapper factory for GeocoordinateSatelliteData.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeocoordinateSatelliteDataRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Wraps the inspectable's object reference in a new GeocoordinateSatelliteData.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable) => new global::Windows.Devices.Geolocation.GeocoordinateSatelliteData(inspectable.ObjRef);
    }
}
#pragma warning restore 
