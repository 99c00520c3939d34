/*
 * Projects two Windows Runtime geolocation shapes, a bounding box and a circle, as sealed .NET
 * classes that forward their work to a native object. Each class keeps an object reference
 * `_inner` to its primary interface. Constructors get a native instance from a cached per-type
 * activation factory, wrap it, release the raw pointer, and then register the wrapper. Shape-wide
 * getters go through an IGeoshape reference that is queried on first use, while type-specific
 * getters call the ABI helpers with `_inner`. Equality and hashing use the native pointer, and
 * interface queries other than IInspectable go to the native object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;
using System.Threading;
using WinRT;
using WinRT.Interop;
using Windows.Foundation.Metadata;
namespace Windows.Devices.Geolocation
{
    using global::System;
    [WindowsRuntimeType("Windows.Foundation.UniversalApiContract")]
    [WindowsRuntimeHelperType(typeof(global::ABI.Windows.Devices.Geolocation.GeoboundingBox))]
    [ABI.Windows.Devices.Geolocation.GeoboundingBoxRcwFactory]
    [global::WinRT.ProjectedRuntimeClass(typeof(IGeoboundingBox))]
    [SupportedOSPlatform("Windows10.0.10240.0")]
    [Windows.Foundation.Metadata.ContractVersion(typeof(global::Windows.Foundation.UniversalApiContract), 65536u)]
    public sealed partial class GeoboundingBox : global::Windows.Devices.Geolocation.IGeoshape, global::System.Runtime.InteropServices.ICustomQueryInterface, WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// Raw native pointer used for registration, equality and hashing; once a constructor has
        /// set `_inner`, it comes from `_inner`.
        /// </summary>
        private global::System.IntPtr ThisPtr
        {
            get
            {
                return _inner is null ? ((global::WinRT.IWinRTObject)this).NativeObject.ThisPtr : _inner.ThisPtr;
            }
        }
        /// <summary>
        /// The primary-interface reference is `_inner` itself, so the IGeoboundingBox getters below
        /// need no extra query.
        /// </summary>
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeoboundingBox => _inner;
        /// <summary>
        /// Lazily queries the native object for IGeoshape. CompareExchange stores the result only
        /// if the field is still null, so when two threads race, both return the first stored
        /// reference and the later query result is not kept.
        /// </summary>
        private global::WinRT.IObjectReference Make___objRef_global__Windows_Devices_Geolocation_IGeoshape()
        {
            Interlocked.CompareExchange(ref ___objRef_global__Windows_Devices_Geolocation_IGeoshape, ((global::WinRT.IWinRTObject)this).NativeObject.As<global::WinRT.Interop.IUnknownVftbl>(global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.IID), null);
            return ___objRef_global__Windows_Devices_Geolocation_IGeoshape;
        }
        /// <summary>
        /// Fast path reads the cached field; the query runs only while the field is still null,
        /// e.g. on the first read of AltitudeReferenceSystem.
        /// </summary>
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeoshape => ___objRef_global__Windows_Devices_Geolocation_IGeoshape ?? Make___objRef_global__Windows_Devices_Geolocation_IGeoshape();
        /// <summary>
        /// Static, shared by all instances. The cached factory is reused only while it reports
        /// IsInCurrentContext; otherwise it is fetched again and overwrites the cache with a plain
        /// assignment, so a race fetches it twice and the last write is kept.
        /// </summary>
        private static global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxFactory
        {
            get
            {
                if (___objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxFactory is not null && ___objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxFactory.IsInCurrentContext)
                {
                    return ___objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxFactory;
                }
                else
                {
                    return ___objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxFactory = global::WinRT.ActivationFactory.Get("Windows.Devices.Geolocation.GeoboundingBox", ABI.Windows.Devices.Geolocation.IGeoboundingBoxFactoryMethods.IID);
                }
            }
        }
        /// <summary>
        /// Creates a native box from two corners. The steps run in a fixed order: get the raw
        /// pointer, wrap it, release the raw pointer, then register using ThisPtr, which needs
        /// `_inner` to be set already.
        /// </summary>
        public unsafe GeoboundingBox(global::Windows.Devices.Geolocation.BasicGeoposition northwestCorner, global::Windows.Devices.Geolocation.BasicGeoposition southeastCorner)
        {
            _inner = null;
            // Reading the factory property here means a failed activation throws before any native
            // object exists, leaving `_inner` null.
            var ___retval = _IGeoboundingBoxFactoryMethods.Create(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxFactory, northwestCorner, southeastCorner);
            try
            {
                // Wraps the returned pointer as an IGeoboundingBox reference; every later getter
                // and ThisPtr depend on this assignment.
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(___retval, ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.IID, false);
            }
            finally
            {
                // Runs whether or not wrapping threw, so the raw pointer from the factory is
                // released in both cases; the wrapper in `_inner` is what keeps the native object.
                global::WinRT.MarshalInspectable<object>.DisposeAbi(___retval);
            }
            // Links this managed instance to the native pointer in the runtime's wrapper support;
            // this must follow the assignment to `_inner` because ThisPtr reads it.
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, this.ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// Same sequence as the two-corner constructor, but the factory also receives an altitude
        /// reference system.
        /// </summary>
        public unsafe GeoboundingBox(global::Windows.Devices.Geolocation.BasicGeoposition northwestCorner, global::Windows.Devices.Geolocation.BasicGeoposition southeastCorner, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeReferenceSystem)
        {
            _inner = null;
            var ___retval = _IGeoboundingBoxFactoryMethods.CreateWithAltitudeReference(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxFactory, northwestCorner, southeastCorner, altitudeReferenceSystem);
            try
            {
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(___retval, ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.IID, false);
            }
            finally
            {
                global::WinRT.MarshalInspectable<object>.DisposeAbi(___retval);
            }
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, this.ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// Same sequence again; the altitude reference system and the spatial reference id are
        /// passed to the factory unchanged.
        /// </summary>
        public unsafe GeoboundingBox(global::Windows.Devices.Geolocation.BasicGeoposition northwestCorner, global::Windows.Devices.Geolocation.BasicGeoposition southeastCorner, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeReferenceSystem, uint spatialReferenceId)
        {
            _inner = null;
            var ___retval = _IGeoboundingBoxFactoryMethods.CreateWithAltitudeReferenceAndSpatialReference(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxFactory, northwestCorner, southeastCorner, altitudeReferenceSystem, spatialReferenceId);
            try
            {
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(___retval, ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.IID, false);
            }
            finally
            {
                global::WinRT.MarshalInspectable<object>.DisposeAbi(___retval);
            }
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, this.ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// Asks the activation factory, fetched without a specific IID, for any interface I, e.g. a
        /// statics or factory interface that this class does not surface directly; it is fetched on
        /// every call, not cached.
        /// </summary>
        public static I As<I>() => global::WinRT.ActivationFactory.Get("Windows.Devices.Geolocation.GeoboundingBox").AsInterface<I>();
        /// <summary>
        /// Cached the same way as the factory reference: reused while in the current context,
        /// refetched otherwise.
        /// </summary>
        private static global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxStatics
        {
            get
            {
                if (___objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxStatics is not null && ___objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxStatics.IsInCurrentContext)
                {
                    return ___objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxStatics;
                }
                else
                {
                    return ___objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxStatics = global::WinRT.ActivationFactory.Get("Windows.Devices.Geolocation.GeoboundingBox", ABI.Windows.Devices.Geolocation.IGeoboundingBoxStaticsMethods.IID);
                }
            }
        }
        /// <summary>
        /// Forwards the position sequence to the native statics and returns whatever box comes
        /// back, with no managed checks on the sequence.
        /// </summary>
        public static unsafe global::Windows.Devices.Geolocation.GeoboundingBox TryCompute(global::System.Collections.Generic.IEnumerable<global::Windows.Devices.Geolocation.BasicGeoposition> positions)
        {
            var ___ret = ABI.Windows.Devices.Geolocation.IGeoboundingBoxStaticsMethods.TryCompute(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxStatics, positions);
            return ___ret;
        }
        /// <summary>
        /// Overload that also passes the altitude reference system through to the native statics.
        /// </summary>
        public static unsafe global::Windows.Devices.Geolocation.GeoboundingBox TryCompute(global::System.Collections.Generic.IEnumerable<global::Windows.Devices.Geolocation.BasicGeoposition> positions, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeRefSystem)
        {
            var ___ret = ABI.Windows.Devices.Geolocation.IGeoboundingBoxStaticsMethods.TryCompute(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxStatics, positions, altitudeRefSystem);
            return ___ret;
        }
        /// <summary>
        /// Overload that also passes the altitude reference system and the spatial reference id
        /// through unchanged.
        /// </summary>
        public static unsafe global::Windows.Devices.Geolocation.GeoboundingBox TryCompute(global::System.Collections.Generic.IEnumerable<global::Windows.Devices.Geolocation.BasicGeoposition> positions, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeRefSystem, uint spatialReferenceId)
        {
            var ___ret = ABI.Windows.Devices.Geolocation.IGeoboundingBoxStaticsMethods.TryCompute(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBoxStatics, positions, altitudeRefSystem, spatialReferenceId);
            return ___ret;
        }
        /// <summary>
        /// A zero pointer maps to null without calling the marshaler; any other pointer goes to
        /// MarshalInspectable to get a GeoboundingBox for it.
        /// </summary>
        public static unsafe global::Windows.Devices.Geolocation.GeoboundingBox FromAbi(global::System.IntPtr thisPtr) => thisPtr == global::System.IntPtr.Zero ? null : global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.GeoboundingBox>.FromAbi(thisPtr);
        /// <summary>
        /// Wraps an existing reference by querying it for IGeoboundingBox. Unlike the public
        /// constructors, it neither registers the instance nor calls ComWrappersHelper.Init.
        /// </summary>
        internal GeoboundingBox(WinRT.IObjectReference objRef)
        {
            _inner = null;
            _inner = objRef.As(ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.IID);
        }
        /// <summary>
        /// Tells the WinRT runtime that this object exposes a native object through NativeObject.
        /// </summary>
        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;
        /// <summary>
        /// Runtime casts and queries start from `_inner`, the primary-interface reference.
        /// </summary>
        WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;
        /// <summary>
        /// Same CompareExchange pattern as the IGeoshape reference: one dictionary is kept even if
        /// several threads create one at once.
        /// </summary>
        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> MakeQueryInterfaceCache()
        {
            Interlocked.CompareExchange(ref _queryInterfaceCache, new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference>(), null);
            return _queryInterfaceCache;
        }
        /// <summary>
        /// Per-instance cache that the WinRT runtime uses for interface references, keyed by type
        /// handle and created on first access.
        /// </summary>
        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();
        /// <summary>
        /// Lazily creates the per-instance store for extra type data, with the same race rule as
        /// the query cache.
        /// </summary>
        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::System.Object> MakeAdditionalTypeData()
        {
            Interlocked.CompareExchange(ref _additionalTypeData, new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::System.Object>(), null);
            return _additionalTypeData;
        }
        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::System.Object> global::WinRT.IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();
        /// <summary>
        /// Read through the IGeoshape reference; the first read of this, GeoshapeType or
        /// SpatialReferenceId triggers the lazy query.
        /// </summary>
        public unsafe global::Windows.Devices.Geolocation.AltitudeReferenceSystem AltitudeReferenceSystem
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_AltitudeReferenceSystem(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
                return ___ret;
            }
        }
        /// <summary>
        /// Read through `_inner` as IGeoboundingBox; each read is a native call, and nothing is
        /// cached on the managed side.
        /// </summary>
        public unsafe global::Windows.Devices.Geolocation.BasicGeoposition Center
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.get_Center(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBox);
                return ___ret;
            }
        }
        public unsafe global::Windows.Devices.Geolocation.GeoshapeType GeoshapeType
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_GeoshapeType(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
                return ___ret;
            }
        }
        /// <summary>
        /// Like the other box getters, this is a native call on each read; MinAltitude below works
        /// the same way.
        /// </summary>
        public unsafe double MaxAltitude
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.get_MaxAltitude(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBox);
                return ___ret;
            }
        }
        public unsafe double MinAltitude
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.get_MinAltitude(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBox);
                return ___ret;
            }
        }
        /// <summary>
        /// Returns the corner struct by value from the native object; NorthwestCorner and
        /// SoutheastCorner each make their own native call.
        /// </summary>
        public unsafe global::Windows.Devices.Geolocation.BasicGeoposition NorthwestCorner
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.get_NorthwestCorner(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBox);
                return ___ret;
            }
        }
        public unsafe global::Windows.Devices.Geolocation.BasicGeoposition SoutheastCorner
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoboundingBoxMethods.get_SoutheastCorner(_objRef_global__Windows_Devices_Geolocation_IGeoboundingBox);
                return ___ret;
            }
        }
        /// <summary>
        /// Comes from IGeoshape, like AltitudeReferenceSystem, so it shares that lazily queried
        /// reference.
        /// </summary>
        public unsafe uint SpatialReferenceId
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_SpatialReferenceId(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
                return ___ret;
            }
        }
        /// <summary>
        /// Compares native pointers, with null mapped to IntPtr.Zero. Two nulls are equal, null and
        /// an instance are not, and two distinct managed wrappers over the same native pointer are
        /// equal.
        /// </summary>
        public static unsafe bool operator ==(GeoboundingBox x, GeoboundingBox y) => (x?.ThisPtr ?? global::System.IntPtr.Zero) == (y?.ThisPtr ?? global::System.IntPtr.Zero);
        public static unsafe bool operator !=(GeoboundingBox x, GeoboundingBox y) => !(x == y);
        /// <summary>
        /// Both Equals overloads use the pointer comparison in ==; the object overload returns
        /// false for any non-GeoboundingBox argument, including null.
        /// </summary>
        public bool Equals(GeoboundingBox other) => this == other;
        public override bool Equals(object obj) => obj is GeoboundingBox that && this == that;
        /// <summary>
        /// Hashes the native pointer, so it agrees with ==: equal wrappers give equal hash codes.
        /// </summary>
        public override int GetHashCode() => ThisPtr.GetHashCode();
        /// <summary>
        /// Returns false for every IID, so in GetInterface only the IInspectable check can skip the
        /// native query.
        /// </summary>
        private bool IsOverridableInterface(Guid iid)
        {
            return false;
        }
        /// <summary>
        /// ppv is set to default first so it has a value on every path. IInspectable is left to
        /// default handling. Any other IID is passed to the native object, and a non-negative
        /// HRESULT from TryAs means Handled, with ppv filled by TryAs.
        /// </summary>
        unsafe global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref Guid iid, out nint ppv)
        {
            ppv = default;
            if (IsOverridableInterface(iid) || WinRT.Interop.IID.IID_IInspectable == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }
            else if (((global::WinRT.IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }
            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }
    }
    [WindowsRuntimeType("Windows.Foundation.UniversalApiContract")]
    [WindowsRuntimeHelperType(typeof(global::ABI.Windows.Devices.Geolocation.Geocircle))]
    [ABI.Windows.Devices.Geolocation.GeocircleRcwFactory]
    [global::WinRT.ProjectedRuntimeClass(typeof(IGeocircle))]
    [SupportedOSPlatform("Windows10.0.10240.0")]
    [Windows.Foundation.Metadata.ContractVersion(typeof(global::Windows.Foundation.UniversalApiContract), 65536u)]
    public sealed partial class Geocircle : global::Windows.Devices.Geolocation.IGeoshape, global::System.Runtime.InteropServices.ICustomQueryInterface, WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// Same pointer source as the box: `_inner` once a constructor has set it.
        /// </summary>
        private global::System.IntPtr ThisPtr
        {
            get
            {
                return _inner is null ? ((global::WinRT.IWinRTObject)this).NativeObject.ThisPtr : _inner.ThisPtr;
            }
        }
        /// <summary>
        /// For the circle, `_inner` serves as the IGeocircle reference for Center and Radius.
        /// </summary>
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeocircle => _inner;
        /// <summary>
        /// Lazy IGeoshape query with the same CompareExchange rule as the box: the first stored
        /// reference wins.
        /// </summary>
        private global::WinRT.IObjectReference Make___objRef_global__Windows_Devices_Geolocation_IGeoshape()
        {
            Interlocked.CompareExchange(ref ___objRef_global__Windows_Devices_Geolocation_IGeoshape, ((global::WinRT.IWinRTObject)this).NativeObject.As<global::WinRT.Interop.IUnknownVftbl>(global::ABI.Windows.Devices.Geolocation.IGeoshapeMethods.IID), null);
            return ___objRef_global__Windows_Devices_Geolocation_IGeoshape;
        }
        private global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeoshape => ___objRef_global__Windows_Devices_Geolocation_IGeoshape ?? Make___objRef_global__Windows_Devices_Geolocation_IGeoshape();
        /// <summary>
        /// Circle factory cache: it is reused while IsInCurrentContext holds and refetched by plain
        /// assignment otherwise.
        /// </summary>
        private static global::WinRT.IObjectReference _objRef_global__Windows_Devices_Geolocation_IGeocircleFactory
        {
            get
            {
                if (___objRef_global__Windows_Devices_Geolocation_IGeocircleFactory is not null && ___objRef_global__Windows_Devices_Geolocation_IGeocircleFactory.IsInCurrentContext)
                {
                    return ___objRef_global__Windows_Devices_Geolocation_IGeocircleFactory;
                }
                else
                {
                    return ___objRef_global__Windows_Devices_Geolocation_IGeocircleFactory = global::WinRT.ActivationFactory.Get("Windows.Devices.Geolocation.Geocircle", ABI.Windows.Devices.Geolocation.IGeocircleFactoryMethods.IID);
                }
            }
        }
        /// <summary>
        /// Creates a native circle from a center position and a radius, in the same order as the
        /// box constructors: create, wrap into `_inner`, release the raw pointer, register,
        /// initialize.
        /// </summary>
        public unsafe Geocircle(global::Windows.Devices.Geolocation.BasicGeoposition position, double radius)
        {
            _inner = null;
            // The radius is passed through as given; this code does no range check, so any check
            // is left to the native factory.
            var ___retval = _IGeocircleFactoryMethods.Create(_objRef_global__Windows_Devices_Geolocation_IGeocircleFactory, position, radius);
            try
            {
                // Wraps the result as IGeocircle; a throw here still reaches the finally below, so
                // the raw pointer is released.
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(___retval, ABI.Windows.Devices.Geolocation.IGeocircleMethods.IID, false);
            }
            finally
            {
                global::WinRT.MarshalInspectable<object>.DisposeAbi(___retval);
            }
            // Registration must come after `_inner` is set, because ThisPtr reads it.
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, this.ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// Adds an altitude reference system and otherwise follows the two-argument constructor
        /// step for step.
        /// </summary>
        public unsafe Geocircle(global::Windows.Devices.Geolocation.BasicGeoposition position, double radius, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeReferenceSystem)
        {
            _inner = null;
            var ___retval = _IGeocircleFactoryMethods.CreateWithAltitudeReferenceSystem(_objRef_global__Windows_Devices_Geolocation_IGeocircleFactory, position, radius, altitudeReferenceSystem);
            try
            {
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(___retval, ABI.Windows.Devices.Geolocation.IGeocircleMethods.IID, false);
            }
            finally
            {
                global::WinRT.MarshalInspectable<object>.DisposeAbi(___retval);
            }
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, this.ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// Adds both the altitude reference system and the spatial reference id, which are passed
        /// to the factory unchanged.
        /// </summary>
        public unsafe Geocircle(global::Windows.Devices.Geolocation.BasicGeoposition position, double radius, global::Windows.Devices.Geolocation.AltitudeReferenceSystem altitudeReferenceSystem, uint spatialReferenceId)
        {
            _inner = null;
            var ___retval = _IGeocircleFactoryMethods.CreateWithAltitudeReferenceSystemAndSpatialReferenceId(_objRef_global__Windows_Devices_Geolocation_IGeocircleFactory, position, radius, altitudeReferenceSystem, spatialReferenceId);
            try
            {
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(___retval, ABI.Windows.Devices.Geolocation.IGeocircleMethods.IID, false);
            }
            finally
            {
                global::WinRT.MarshalInspectable<object>.DisposeAbi(___retval);
            }
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, this.ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        /// <summary>
        /// A zero pointer yields null; any other pointer is marshaled to a Geocircle by
        /// MarshalInspectable.
        /// </summary>
        public static unsafe global::Windows.Devices.Geolocation.Geocircle FromAbi(global::System.IntPtr thisPtr) => thisPtr == global::System.IntPtr.Zero ? null : global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geocircle>.FromAbi(thisPtr);
        /// <summary>
        /// Wraps an existing reference as IGeocircle, with no registration or
        /// ComWrappersHelper.Init call.
        /// </summary>
        internal Geocircle(WinRT.IObjectReference objRef)
        {
            _inner = null;
            _inner = objRef.As(ABI.Windows.Devices.Geolocation.IGeocircleMethods.IID);
        }
        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;
        /// <summary>
        /// The runtime's casts and queries for the circle start from `_inner`.
        /// </summary>
        WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;
        /// <summary>
        /// Query-interface cache, created once per instance with the same race rule as the other
        /// lazy fields.
        /// </summary>
        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> MakeQueryInterfaceCache()
        {
            Interlocked.CompareExchange(ref _queryInterfaceCache, new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference>(), null);
            return _queryInterfaceCache;
        }
        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();
        /// <summary>
        /// Store for extra type data, created lazily in the same way.
        /// </summary>
        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::System.Object> MakeAdditionalTypeData()
        {
            Interlocked.CompareExchange(ref _additionalTypeData, new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::System.Object>(), null);
            return _additionalTypeData;
        }
        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::System.Object> global::WinRT.IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();
        /// <summary>
        /// Shape-wide property, read through the lazily queried IGeoshape reference.
        /// </summary>
        public unsafe global::Windows.Devices.Geolocation.AltitudeReferenceSystem AltitudeReferenceSystem
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_AltitudeReferenceSystem(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
                return ___ret;
            }
        }
        /// <summary>
        /// Center and Radius call the native object through `_inner` on every read.
        /// </summary>
        public unsafe global::Windows.Devices.Geolocation.BasicGeoposition Center
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeocircleMethods.get_Center(_objRef_global__Windows_Devices_Geolocation_IGeocircle);
                return ___ret;
            }
        }
        public unsafe global::Windows.Devices.Geolocation.GeoshapeType GeoshapeType
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_GeoshapeType(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
                return ___ret;
            }
        }
        public unsafe double Radius
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeocircleMethods.get_Radius(_objRef_global__Windows_Devices_Geolocation_IGeocircle);
                return ___ret;
            }
        }
        /// <summary>
        /// Shares the IGeoshape reference with AltitudeReferenceSystem and GeoshapeType.
        /// </summary>
        public unsafe uint SpatialReferenceId
        {
            get
            {
                var ___ret = ABI.Windows.Devices.Geolocation.IGeoshapeMethods.get_SpatialReferenceId(_objRef_global__Windows_Devices_Geolocation_IGeoshape);
                return ___ret;
            }
        }
        /// <summary>
        /// Pointer identity with null as zero, as for the box: a circle and null are unequal, and
        /// two wrappers over one native circle are equal.
        /// </summary>
        public static unsafe bool operator ==(Geocircle x, Geocircle y) => (x?.ThisPtr ?? global::System.IntPtr.Zero) == (y?.ThisPtr ?? global::System.IntPtr.Zero);
        public static unsafe bool operator !=(Geocircle x, Geocircle y) => !(x == y);
        public bool Equals(Geocircle other) => this == other;
        public override bool Equals(object obj) => obj is Geocircle that && this == that;
        /// <summary>
        /// The hash comes from the native pointer, so it agrees with ==.
        /// </summary>
        public override int GetHashCode() => ThisPtr.GetHashCode();
        private bool IsOverridableInterface(Guid iid)
        {
            return false;
        }
        /// <summary>
        /// Same routing as the box: IInspectable is not handled here, while other IIDs go to the
        /// native object and count as handled when TryAs returns a non-negative HRESULT.
        /// </summary>
        unsafe global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref Guid iid, out nint ppv)
        {
            ppv = default;
            if (IsOverridableInterface(iid) || WinRT.Interop.IID.IID_IInspectable == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }
            else if (((global::WinRT.IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }
            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }
    }
}
