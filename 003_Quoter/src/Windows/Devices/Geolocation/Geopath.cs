/*
 * Wraps a native Windows Runtime path object so managed code can build one from a sequence of
 * BasicGeoposition values and read its positions and shape metadata. Each public constructor gets
 * the native object from a cached activation factory, wraps the returned pointer in _inner, and
 * registers this wrapper against that pointer. Positions is read through _inner, while the shape
 * properties go through a second interface reference that is queried on first use and then kept.
 * Equality and hashing compare native pointers rather than managed instances, and the runtime's
 * interface queries are forwarded to the native object.
 */
namespace Windows.Devices.Geolocation
{
    [global::WinRT.WindowsRuntimeTypeAttribute("Windows.Foundation.UniversalApiContract")]
    [global::WinRT.WindowsRuntimeHelperTypeAttribute(typeof(global::ABI.Windows.Devices.Geolocation.Geopath))]
    [global::ABI.Windows.Devices.Geolocation.GeopathRcwFactory]
    [global::WinRT.ProjectedRuntimeClassAttribute(typeof(global::Windows.Devices.Geolocation.IGeopath))]
    [global::System.Runtime.Versioning.SupportedOSPlatform("Windows10.0.10240.0")]
    [global::Windows.Foundation.Metadata.ContractVersionAttribute(typeof(global::Windows.Foundation.UniversalApiContract), 65536)]
    public sealed partial class Geopath : global::Windows.Devices.Geolocation.IGeoshape, global::System.Runtime.InteropServices.ICustomQueryInterface, global::WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// Raw pointer of the wrapped native interface. Equality, hashing and constructor
        /// registration all key on it, so the constructors register only after _inner is assigned.
        /// </summary>
        private  nint ThisPtr => _inner is null ? ((global::WinRT.IWinRTObject) this).NativeObject.ThisPtr : _inner.ThisPtr; 
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeopath => _inner;
        /// <summary>
        /// Queries the native object for IGeoshape and stores the result only while the field is
        /// still null. When two threads race, both return the one stored reference, and the other
        /// thread's query result is not stored.
        /// </summary>
        private global::WinRT.IObjectReference Make___objRef_global__Windows_Devices_Geolocation_IGeoshape() 
        {
            System.Threading.Interlocked.CompareExchange(ref ___objRef_global__Windows_Devices_Geolocation_IGeoshape, ((global::WinRT.IWinRTObject) this).NativeObject.As<global::WinRT.Interop.IUnknownVftbl>(global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.IID), null);
            return ___objRef_global__Windows_Devices_Geolocation_IGeoshape;
        }

        /// <summary>
        /// The first read of a shape property pays for the interface query, and later reads reuse
        /// the stored reference.
        /// </summary>
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeoshape => ___objRef_global__Windows_Devices_Geolocation_IGeoshape  ?? Make___objRef_global__Windows_Devices_Geolocation_IGeoshape();
        /// <summary>
        /// Static, so every constructor call shares one factory reference. A stored factory is
        /// reused only while IsInCurrentContext holds; from another context a fresh factory is
        /// fetched by runtime class name and replaces it. The check and the store are not locked,
        /// so concurrent first calls may each fetch a factory, and the later store is kept.
        /// </summary>
        private static global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeopathFactory
        {
            get
            {
                var activationFactory = ___objRef_global__Windows_Devices_Geolocation_IGeopathFactory;
                if (activationFactory is not null && activationFactory.IsInCurrentContext)
                {
                    return activationFactory;
                }
                else
                {
                    return ___objRef_global__Windows_Devices_Geolocation_IGeopathFactory = global::WinRT.ActivationFactory.Get("Windows.Devices.Geolocation.Geopath", global::ABI.Windows.Devices.Geolocation.IGeopathFactoryMethods.IID);
                }
            }
        }
        /// <summary>
        /// Builds the native path from the given positions through the factory's Create method. The
        /// other two constructors take the same steps, adding an altitude reference system and then
        /// a spatial reference id.
        /// </summary>
        public Geopath(global::System.Collections.Generic.IEnumerable<global::Windows.Devices.Geolocation.BasicGeoposition> positions)
        {
            _inner = null;

            // The factory hands back a raw native pointer, which this constructor holds until the
            // finally block releases it.
            var __return_value__ = global::ABI.Windows.Devices.Geolocation.Geopath._IGeopathFactoryMethods.Create(_objRef_global__Windows_Devices_Geolocation_IGeopathFactory, positions);

            try 
            {
                // Wraps the pointer as an IGeopath reference. Because the raw pointer is released
                // right after, _inner must keep a reference of its own.
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(__return_value__, global::ABI.Windows.Devices.Geolocation.IGeopathMethods.IID, false);
            } 
            finally
            {
                // Releases the raw factory result whether or not wrapping succeeded, so a throw
                // from GetObjectReferenceForInterface does not leave it held.
                global::WinRT.MarshalInspectable<object>.DisposeAbi(__return_value__);
            }
            // Ties this managed wrapper to the native pointer. It reads ThisPtr, so it must follow
            // the assignment of _inner.
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// Same sequence, with the altitude reference system passed on to
        /// CreateWithAltitudeReference.
        /// </summary>
        public Geopath(global::System.Collections.Generic.IEnumerable<global::Windows.Devices.Geolocation.BasicGeoposition> positions, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeReferenceSystem)
        {
            _inner = null;

            var __return_value__ = global::ABI.Windows.Devices.Geolocation.Geopath._IGeopathFactoryMethods.CreateWithAltitudeReference(_objRef_global__Windows_Devices_Geolocation_IGeopathFactory, positions, altitudeReferenceSystem);

            try 
            {
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(__return_value__, global::ABI.Windows.Devices.Geolocation.IGeopathMethods.IID, false);
            } 
            finally
            {
                global::WinRT.MarshalInspectable<object>.DisposeAbi(__return_value__);
            }
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// Same sequence again, forwarding both the altitude reference system and the spatial
        /// reference id.
        /// </summary>
        public Geopath(global::System.Collections.Generic.IEnumerable<global::Windows.Devices.Geolocation.BasicGeoposition> positions, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeReferenceSystem, uint spatialReferenceId)
        {
            _inner = null;

            var __return_value__ = global::ABI.Windows.Devices.Geolocation.Geopath._IGeopathFactoryMethods.CreateWithAltitudeReferenceAndSpatialReference(_objRef_global__Windows_Devices_Geolocation_IGeopathFactory, positions, altitudeReferenceSystem, spatialReferenceId);

            try 
            {
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(__return_value__, global::ABI.Windows.Devices.Geolocation.IGeopathMethods.IID, false);
            } 
            finally
            {
                global::WinRT.MarshalInspectable<object>.DisposeAbi(__return_value__);
            }
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }

        /// <summary>
        /// Creates an RCW type from a native pointer.
        /// </summary>
        /// <param name="thisPtr">A native pointer that represents an object reference.</param>
        /// <returns>The WinRT Class type associated with the object, or <c>null</c> when <paramref name="thisPtr"/> is zero.</returns>
        public static global::Windows.Devices.Geolocation.Geopath FromAbi(global::System.IntPtr thisPtr)
        {
            // A zero pointer yields null instead of a wrapper.
            if (thisPtr == global::System.IntPtr.Zero) return null;
            return global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geopath>.FromAbi(thisPtr);
        }

        /// <summary>
        /// Creates an RCW type from an existing object reference.
        /// </summary>
        /// <param name="objRef">An object reference to a WinRT class</param>
        internal Geopath(global::WinRT.IObjectReference objRef)
        {
            _inner = null;
             // Wraps an existing reference by querying it for IGeopath. Unlike the public
             // constructors, this path neither registers the wrapper nor calls
             // ComWrappersHelper.Init.
             _inner = objRef.As(global::ABI.Windows.Devices.Geolocation.IGeopathMethods.IID);
        }
        /// <summary>
        /// Two distinct wrappers over the same native pointer compare equal. Null counts as pointer
        /// zero, so null == null is true, and a wrapper with a nonzero pointer never equals null.
        /// </summary>
        public static bool operator ==(Geopath x, Geopath y) => (x is not null ? x.ThisPtr : global::System.IntPtr.Zero) == (y is not null ? y.ThisPtr : global::System.IntPtr.Zero);
        public static bool operator !=(Geopath x, Geopath y) => !(x == y);
        public bool Equals(Geopath other) => this == other;
        public override bool Equals(object obj) => obj is Geopath that && this == that;
        /// <summary>
        /// Hashes the same pointer that == compares, which keeps Equals and GetHashCode consistent.
        /// </summary>
        public override int GetHashCode() => ThisPtr.GetHashCode();
        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;
        global::WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;

        /// <summary>
        /// Lazily creates the per-instance cache of interface references keyed by type.
        /// CompareExchange keeps only the first dictionary, so racing callers all get the same one.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, global::WinRT.IObjectReference> MakeQueryInterfaceCache()
        {
            System.Threading.Interlocked.CompareExchange(ref _queryInterfaceCache, new System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, global::WinRT.IObjectReference>(), null);
            return _queryInterfaceCache;
        }
        System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();
        /// <summary>
        /// The extra type data map is created lazily in the same race-tolerant way.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, object> MakeAdditionalTypeData()
        {
            System.Threading.Interlocked.CompareExchange(ref _additionalTypeData, new System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, object>(), null);
            return _additionalTypeData;
        }
        System.Collections.Concurrent.ConcurrentDictionary<System.RuntimeTypeHandle, object> global::WinRT.IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();
        /// <summary>
        /// Each shape property calls into the native object on every access through the lazily
        /// queried IGeoshape reference; no value is cached in a managed field.
        /// </summary>
        public global::Windows.Devices.Geolocation.AltitudeReferenceSystem AltitudeReferenceSystem => global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_AltitudeReferenceSystem(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
        public global::Windows.Devices.Geolocation.GeoshapeType GeoshapeType => global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_GeoshapeType(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
        /// <summary>
        /// Read through _inner directly, with no extra interface query.
        /// </summary>
        public global::System.Collections.Generic.IReadOnlyList<global::Windows.Devices.Geolocation.BasicGeoposition> Positions => global::ABI.Windows.Devices.Geolocation.IGeopathMethods.get_Positions(_objRef_global__Windows_Devices_Geolocation_IGeopath);
        public uint SpatialReferenceId => global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_SpatialReferenceId(_objRef_global__Windows_Devices_Geolocation_IGeoshape);

        /// <summary>
        /// Returns false for every iid, so in GetInterface only the IInspectable check can hand a
        /// query back before forwarding.
        /// </summary>
        private bool IsOverridableInterface(System.Guid iid) => false;
        global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref System.Guid iid, out nint ppv)
        {
            ppv = default;

            // IInspectable requests are left NotHandled, so the runtime answers them itself rather
            // than the native object.
            if (IsOverridableInterface(iid) || global::WinRT.Interop.IID.IID_IInspectable == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }

            // Any other iid is forwarded to the native object. A non-negative HRESULT means
            // success, and ppv then carries the interface pointer back to the caller.
            if (((global::WinRT.IWinRTObject) this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }

            // A failed query lets the runtime go on with its default lookup.
            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }
    }
}
