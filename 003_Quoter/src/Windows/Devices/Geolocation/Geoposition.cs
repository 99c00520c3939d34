/*
 * Wraps a native position object that managed code gets only from native pointers or existing
 * references, since no public constructor is present. CivicAddress and Coordinate are read through
 * the primary reference held in _inner. VenueData needs a second interface, IGeoposition2, which
 * is queried from the native object on first use and kept. Wrappers compare and hash by native
 * pointer, and interface queries from the runtime are forwarded to the native object.
 */
namespace Windows.Devices.Geolocation
{
    [global::WinRT.WindowsRuntimeTypeAttribute("Windows.Foundation.UniversalApiContract")]
    [global::WinRT.WindowsRuntimeHelperTypeAttribute(typeof(global::ABI.Windows.Devices.Geolocation.Geoposition))]
    [global::ABI.Windows.Devices.Geolocation.GeopositionRcwFactory]
    [global::WinRT.ProjectedRuntimeClassAttribute(typeof(global::Windows.Devices.Geolocation.IGeoposition))]
    [global::System.Runtime.Versioning.SupportedOSPlatform("Windows10.0.10240.0")]
    [global::Windows.Foundation.Metadata.ContractVersionAttribute(typeof(global::Windows.Foundation.UniversalApiContract), 65536)]
    public sealed partial class Geoposition : global::System.Runtime.InteropServices.ICustomQueryInterface, global::WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// Pointer of the wrapped native interface, used for equality and hashing.
        /// </summary>
        private  nint ThisPtr => _inner is null ? ((global::WinRT.IWinRTObject) this).NativeObject.ThisPtr : _inner.ThisPtr; 
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeoposition => _inner;
        /// <summary>
        /// Queries IGeoposition2 and stores it only if no reference is stored yet, so racing
        /// threads all return the same one.
        /// </summary>
        private global::WinRT.IObjectReference Make___objRef_global__Windows_Devices_Geolocation_IGeoposition2() 
        {
            System.Threading.Interlocked.CompareExchange(ref ___objRef_global__Windows_Devices_Geolocation_IGeoposition2, ((global::WinRT.IWinRTObject) this).NativeObject.As<global::WinRT.Interop.IUnknownVftbl>(global::ABI.Windows.Devices.Geolocation.IGeoposition2Methods.IID), null);
            return ___objRef_global__Windows_Devices_Geolocation_IGeoposition2;
        }

        /// <summary>
        /// Only a read of VenueData triggers this query, so CivicAddress and Coordinate never pay
        /// for it.
        /// </summary>
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeoposition2 => ___objRef_global__Windows_Devices_Geolocation_IGeoposition2  ?? Make___objRef_global__Windows_Devices_Geolocation_IGeoposition2();
        /// <summary>
        /// Creates an RCW type from a native pointer.
        /// </summary>
        /// <param name="thisPtr">A native pointer that represents an object reference.</param>
        /// <returns>The WinRT Class type associated with the object, or <c>null</c> when <paramref name="thisPtr"/> is zero.</returns>
        public static global::Windows.Devices.Geolocation.Geoposition FromAbi(global::System.IntPtr thisPtr)
        {
            // Zero becomes null; any other pointer is handed to MarshalInspectable to get a
            // wrapper.
            if (thisPtr == global::System.IntPtr.Zero) return null;
            return global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geoposition>.FromAbi(thisPtr);
        }

        /// <summary>
        /// Creates an RCW type from an existing object reference.
        /// </summary>
        /// <param name="objRef">An object reference to a WinRT class</param>
        internal Geoposition(global::WinRT.IObjectReference objRef)
        {
            _inner = null;
             // Queries the given reference for IGeoposition; no registration follows on this path.
             _inner = objRef.As(global::ABI.Windows.Devices.Geolocation.IGeopositionMethods.IID);
        }
        /// <summary>
        /// Equal when both native pointers match, with null treated as pointer zero, so null equals
        /// null.
        /// </summary>
        public static bool operator ==(Geoposition x, Geoposition y) => (x is not null ? x.ThisPtr : global::System.IntPtr.Zero) == (y is not null ? y.ThisPtr : global::System.IntPtr.Zero);
        public static bool operator !=(Geoposition x, Geoposition y) => !(x == y);
        public bool Equals(Geoposition other) => this == other;
        public override bool Equals(object obj) => obj is Geoposition that && this == that;
        /// <summary>
        /// Hashes the pointer that == compares.
        /// </summary>
        public override int GetHashCode() => ThisPtr.GetHashCode();
        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;
        global::WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;

        /// <summary>
        /// Creates the per-instance interface cache on first use; CompareExchange keeps a single
        /// dictionary across threads.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, global::WinRT.IObjectReference> MakeQueryInterfaceCache()
        {
            System.Threading.Interlocked.CompareExchange(ref _queryInterfaceCache, new System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, global::WinRT.IObjectReference>(), null);
            return _queryInterfaceCache;
        }
        System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();
        /// <summary>
        /// The extra type data map is created lazily in the same way.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, object> MakeAdditionalTypeData()
        {
            System.Threading.Interlocked.CompareExchange(ref _additionalTypeData, new System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, object>(), null);
            return _additionalTypeData;
        }
        System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, object> global::WinRT.IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();
        /// <summary>
        /// CivicAddress and Coordinate call the native getters through _inner on every access.
        /// </summary>
        public global::Windows.Devices.Geolocation.CivicAddress CivicAddress => global::ABI.Windows.Devices.Geolocation.IGeopositionMethods.get_CivicAddress(_objRef_global__Windows_Devices_Geolocation_IGeoposition);
        public global::Windows.Devices.Geolocation.Geocoordinate Coordinate => global::ABI.Windows.Devices.Geolocation.IGeopositionMethods.get_Coordinate(_objRef_global__Windows_Devices_Geolocation_IGeoposition);
        /// <summary>
        /// VenueData goes through the lazily queried IGeoposition2 reference.
        /// </summary>
        public global::Windows.Devices.Geolocation.VenueData VenueData => global::ABI.Windows.Devices.Geolocation.IGeoposition2Methods.get_VenueData(_objRef_global__Windows_Devices_Geolocation_IGeoposition2);

        /// <summary>
        /// Returns false for every iid, so only the IInspectable test can return a query early.
        /// </summary>
        private bool IsOverridableInterface(System.Guid iid) => false;
        global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref System.Guid iid, out nint ppv)
        {
            ppv = default;

            // IInspectable is left NotHandled so the runtime answers it itself.
            if (IsOverridableInterface(iid) || global::WinRT.Interop.IID.IID_IInspectable == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }

            // Other iids are forwarded to the native object; a non-negative HRESULT means ppv
            // holds the result.
            if (((global::WinRT.IWinRTObject) this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }

            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }
    }
}
