/*
 * Wraps a native Windows Runtime point object built from a single BasicGeoposition, optionally
 * with an altitude reference system and a spatial reference id. Construction goes through a
 * static, context-checked activation factory. The returned pointer becomes _inner, and this
 * wrapper is then registered against it. Position is read through _inner, while the shape
 * properties use an IGeoshape reference obtained lazily from the native object. Identity
 * comparisons use native pointers, and interface queries from the runtime are passed to the native
 * object.
 */
namespace Windows.Devices.Geolocation
{
    [global::WinRT.WindowsRuntimeTypeAttribute("Windows.Foundation.UniversalApiContract")]
    [global::WinRT.WindowsRuntimeHelperTypeAttribute(typeof(global::ABI.Windows.Devices.Geolocation.Geopoint))]
    [global::ABI.Windows.Devices.Geolocation.GeopointRcwFactory]
    [global::WinRT.ProjectedRuntimeClassAttribute(typeof(global::Windows.Devices.Geolocation.IGeopoint))]
    [global::System.Runtime.Versioning.SupportedOSPlatform("Windows10.0.10240.0")]
    [global::Windows.Foundation.Metadata.ContractVersionAttribute(typeof(global::Windows.Foundation.UniversalApiContract), 65536)]
    public sealed partial class Geopoint : global::Windows.Devices.Geolocation.IGeoshape, global::System.Runtime.InteropServices.ICustomQueryInterface, global::WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// Native pointer that ==, GetHashCode and the constructors' registration depend on, so it
        /// is meaningful only after _inner is set.
        /// </summary>
        private  nint ThisPtr => _inner is null ? ((global::WinRT.IWinRTObject) this).NativeObject.ThisPtr : _inner.ThisPtr; 
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeopoint => _inner;
        /// <summary>
        /// Queries IGeoshape once and publishes it with CompareExchange. If two threads both query,
        /// the first stored reference is the one every caller returns.
        /// </summary>
        private global::WinRT.IObjectReference Make___objRef_global__Windows_Devices_Geolocation_IGeoshape() 
        {
            System.Threading.Interlocked.CompareExchange(ref ___objRef_global__Windows_Devices_Geolocation_IGeoshape, ((global::WinRT.IWinRTObject) this).NativeObject.As<global::WinRT.Interop.IUnknownVftbl>(global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.IID), null);
            return ___objRef_global__Windows_Devices_Geolocation_IGeoshape;
        }

        /// <summary>
        /// Lazy accessor, so a Geopoint whose shape properties are never read never makes this
        /// query.
        /// </summary>
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeoshape => ___objRef_global__Windows_Devices_Geolocation_IGeoshape  ?? Make___objRef_global__Windows_Devices_Geolocation_IGeoshape();
        /// <summary>
        /// One factory reference is shared across all instances. It is reused while
        /// IsInCurrentContext holds; otherwise a new one is fetched by class name and stored.
        /// Because there is no lock, simultaneous first calls may each fetch one, and the last
        /// store stays.
        /// </summary>
        private static global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeopointFactory
        {
            get
            {
                var activationFactory = ___objRef_global__Windows_Devices_Geolocation_IGeopointFactory;
                if (activationFactory is not null && activationFactory.IsInCurrentContext)
                {
                    return activationFactory;
                }
                else
                {
                    return ___objRef_global__Windows_Devices_Geolocation_IGeopointFactory = global::WinRT.ActivationFactory.Get("Windows.Devices.Geolocation.Geopoint", global::ABI.Windows.Devices.Geolocation.IGeopointFactoryMethods.IID);
                }
            }
        }
        /// <summary>
        /// Creates the native point from one position; the overloads below follow the same steps
        /// with extra arguments.
        /// </summary>
        public Geopoint(global::Windows.Devices.Geolocation.BasicGeoposition position)
        {
            _inner = null;

            // The raw pointer returned here is owned by this constructor until the finally block
            // releases it.
            var __return_value__ = global::ABI.Windows.Devices.Geolocation.Geopoint._IGeopointFactoryMethods.Create(_objRef_global__Windows_Devices_Geolocation_IGeopointFactory, position);

            try 
            {
                // Wraps the pointer for IGeopoint. The wrapper must keep its own reference, since
                // the raw one is released next.
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(__return_value__, global::ABI.Windows.Devices.Geolocation.IGeopointMethods.IID, false);
            } 
            finally
            {
                // Runs even if wrapping throws, so the factory's reference is never left held.
                global::WinRT.MarshalInspectable<object>.DisposeAbi(__return_value__);
            }
            // Must follow the assignment of _inner, because ThisPtr reads it.
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// Same steps, passing the altitude reference system to CreateWithAltitudeReferenceSystem.
        /// </summary>
        public Geopoint(global::Windows.Devices.Geolocation.BasicGeoposition position, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeReferenceSystem)
        {
            _inner = null;

            var __return_value__ = global::ABI.Windows.Devices.Geolocation.Geopoint._IGeopointFactoryMethods.CreateWithAltitudeReferenceSystem(_objRef_global__Windows_Devices_Geolocation_IGeopointFactory, position, altitudeReferenceSystem);

            try 
            {
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(__return_value__, global::ABI.Windows.Devices.Geolocation.IGeopointMethods.IID, false);
            } 
            finally
            {
                global::WinRT.MarshalInspectable<object>.DisposeAbi(__return_value__);
            }
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// Same steps, passing the altitude reference system and the spatial reference id.
        /// </summary>
        public Geopoint(global::Windows.Devices.Geolocation.BasicGeoposition position, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeReferenceSystem, uint spatialReferenceId)
        {
            _inner = null;

            var __return_value__ = global::ABI.Windows.Devices.Geolocation.Geopoint._IGeopointFactoryMethods.CreateWithAltitudeReferenceSystemAndSpatialReferenceId(_objRef_global__Windows_Devices_Geolocation_IGeopointFactory, position, altitudeReferenceSystem, spatialReferenceId);

            try 
            {
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(__return_value__, global::ABI.Windows.Devices.Geolocation.IGeopointMethods.IID, false);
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
        public static global::Windows.Devices.Geolocation.Geopoint FromAbi(global::System.IntPtr thisPtr)
        {
            // Returns null for a zero pointer rather than building a wrapper.
            if (thisPtr == global::System.IntPtr.Zero) return null;
            return global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geopoint>.FromAbi(thisPtr);
        }

        /// <summary>
        /// Creates an RCW type from an existing object reference.
        /// </summary>
        /// <param name="objRef">An object reference to a WinRT class</param>
        internal Geopoint(global::WinRT.IObjectReference objRef)
        {
            _inner = null;
             // Queries the given reference for IGeopoint. This path skips the registration and
             // Init calls that the public constructors make.
             _inner = objRef.As(global::ABI.Windows.Devices.Geolocation.IGeopointMethods.IID);
        }
        /// <summary>
        /// Compares native pointers, with null treated as zero. For example, two Geopoint wrappers
        /// from separate FromAbi calls on the same pointer are equal, and null == null is true.
        /// </summary>
        public static bool operator ==(Geopoint x, Geopoint y) => (x is not null ? x.ThisPtr : global::System.IntPtr.Zero) == (y is not null ? y.ThisPtr : global::System.IntPtr.Zero);
        public static bool operator !=(Geopoint x, Geopoint y) => !(x == y);
        public bool Equals(Geopoint other) => this == other;
        public override bool Equals(object obj) => obj is Geopoint that && this == that;
        /// <summary>
        /// Uses the same pointer as ==, so equal wrappers hash alike.
        /// </summary>
        public override int GetHashCode() => ThisPtr.GetHashCode();
        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;
        global::WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;

        /// <summary>
        /// The per-instance interface cache is created on first use; CompareExchange makes every
        /// caller see one dictionary.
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
        /// These shape properties go to the native object on each access through the IGeoshape
        /// reference.
        /// </summary>
        public global::Windows.Devices.Geolocation.AltitudeReferenceSystem AltitudeReferenceSystem => global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_AltitudeReferenceSystem(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
        public global::Windows.Devices.Geolocation.GeoshapeType GeoshapeType => global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_GeoshapeType(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
        /// <summary>
        /// Position comes through _inner as a BasicGeoposition value.
        /// </summary>
        public global::Windows.Devices.Geolocation.BasicGeoposition Position => global::ABI.Windows.Devices.Geolocation.IGeopointMethods.get_Position(_objRef_global__Windows_Devices_Geolocation_IGeopoint);
        public uint SpatialReferenceId => global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_SpatialReferenceId(_objRef_global__Windows_Devices_Geolocation_IGeoshape);

        /// <summary>
        /// Returns false for every iid, so only IInspectable is turned away before forwarding.
        /// </summary>
        private bool IsOverridableInterface(System.Guid iid) => false;
        global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref System.Guid iid, out nint ppv)
        {
            ppv = default;

            // IInspectable stays NotHandled so the runtime supplies it itself.
            if (IsOverridableInterface(iid) || global::WinRT.Interop.IID.IID_IInspectable == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }

            // Other iids are forwarded to the native object; a non-negative HRESULT marks success
            // and fills ppv.
            if (((global::WinRT.IWinRTObject) this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }

            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }
    }
}
