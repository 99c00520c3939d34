/*
 * Connects managed code to native Windows Runtime geolocation objects. A module initializer
 * registers this assembly when it loads. A factory attribute turns a native inspectable into a
 * projected GeofenceStateChangeReport. IGeofenceMonitorMethods gives out one cached event source
 * per monitor object for each of its two events, taking the add and remove function pointers
 * directly from the native vtable. BasicGeoposition is a plain struct of three doubles compared
 * field by field. The many small static classes each link an EnsureInitialized call to a run-once
 * Init for one generic instantiation; several register function pointers with a shared helper, and
 * the handler classes add native-callable Invoke entry points that turn exceptions into HRESULTs.
 */
using ABI.Windows.Devices.Geolocation;
using ABI.Windows.Devices.Geolocation.Geofencing;
using ABI.Windows.Foundation.Collections;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using WinRT;
using WinRT.Interop;

#pragma warning disable 169 // The field 'fieldname' is never used
#pragma warning disable 219 // The variable 'variablename' is assigned but its value is never used
#pragma warning disable 414 // The field 'fieldname' is assigned but its value is never used
#pragma warning disable 649 // Field 'fieldname' is never assigned to, and will always have its default value 'value';
#pragma warning disable 8019 // Unnecessary using directive
#pragma warning disable 8669 // Annotation for nullable reference types should only be used in code within a '#nullable' context

namespace ABI.Windows.Devices.Geolocation.Geofencing
{
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeofenceStateChangeReportRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Builds the projected GeofenceStateChangeReport from the ObjRef of the inspectable passed
        /// in. This lets the runtime return the typed wrapper for a native object it only knows as
        /// IInspectable.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable) => new global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport(inspectable.ObjRef);
    }
}
namespace ABI.Windows.Devices.Geolocation.Geofencing
{
    /// <summary>
    /// Holds per-object event sources for the two events of a native geofence monitor. Adding and
    /// removing handlers on the same object therefore always reach the same source.
    /// </summary>
    internal static class IGeofenceMonitorMethods
    {
        /// <summary>
        /// Lazily created map from projected object to its event source for the geofence-state
        /// event. ConditionalWeakTable keeps a value alive only while its key is alive, so an entry
        /// goes away once the object is collected.
        /// </summary>
        private static ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor, object>>> _GeofenceStateChanged_;
        /// <summary>
        /// A separate table of the same kind for the status event, so the two events never share a
        /// source for one object.
        /// </summary>
        private static ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor, object>>> _StatusChanged_;

        /// <summary>
        /// Stores a new table only while the field is still null. CompareExchange returns the
        /// previous value: null if this call won, in which case ?? reads back the table just
        /// stored; otherwise it returns the table another thread stored first, and the new one is
        /// dropped. Example: threads A and B both see null. A stores first and gets null back; B
        /// gets A's table. Both then use A's table.
        /// </summary>
        private static ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor, object>>> MakeGeofenceStateChangedTable() =>
            global::System.Threading.Interlocked.CompareExchange(ref _GeofenceStateChanged_, new(), null) ?? _GeofenceStateChanged_;
        /// <summary>
        /// The fast path reads the field directly. It only takes the CompareExchange path while the
        /// field is still null.
        /// </summary>
        private static ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor, object>>> _GeofenceStateChanged => _GeofenceStateChanged_ ?? MakeGeofenceStateChangedTable();
        /// <summary>
        /// Returns the event source cached for _thisObj, creating it on the first request. The key
        /// is _thisObj alone, so later calls for the same object get the first source even if they
        /// pass another _obj. Handlers added through one call can therefore be removed through
        /// another.
        /// </summary>
        internal static unsafe global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor, object>> Get_GeofenceStateChanged2(global::WinRT.IObjectReference _obj, object _thisObj) =>
            IGeofenceMonitorMethods._GeofenceStateChanged.GetValue(_thisObj, (key) =>
            {
                // A native interface pointer whose first word points to its vtable. The casts
                // below dereference it once to reach the table of function pointers, then index
                // into that table.
                var thisPtr = _obj.ThisPtr;
                // Builds the source from two vtable entries. Slot 9 is typed as a call that takes
                // a handler pointer and writes out an EventRegistrationToken; slot 10 is typed as
                // the call that takes that token back. The factory runs only when the table has no
                // entry for the key yet.
                return new global::WinRT._EventSource_global__Windows_Foundation_TypedEventHandler_global__Windows_Devices_Geolocation_Geofencing_GeofenceMonitor__object_(_obj,
                    (*(delegate* unmanaged[Stdcall]<IntPtr, IntPtr, global::WinRT.EventRegistrationToken*, int>**)thisPtr)[9],
                    (*(delegate* unmanaged[Stdcall]<IntPtr, global::WinRT.EventRegistrationToken, int>**)thisPtr)[10],
                    0);
            });
        /// <summary>
        /// Creates the status table lazily, with the same CompareExchange pattern and the same race
        /// outcome as the geofence-state table.
        /// </summary>
        private static ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor, object>>> MakeStatusChangedTable() =>
            global::System.Threading.Interlocked.CompareExchange(ref _StatusChanged_, new(), null) ?? _StatusChanged_;
        private static ConditionalWeakTable<object, global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor, object>>> _StatusChanged => _StatusChanged_ ?? MakeStatusChangedTable();
        /// <summary>
        /// Same lookup-or-create as Get_GeofenceStateChanged2, but against the status table, so one
        /// object holds one source per event.
        /// </summary>
        internal static unsafe global::ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor, object>> Get_StatusChanged2(global::WinRT.IObjectReference _obj, object _thisObj) =>
            IGeofenceMonitorMethods._StatusChanged.GetValue(_thisObj, (key) =>
            {
                var thisPtr = _obj.ThisPtr;
                // Slots 12 and 13 have the same signatures as slots 9 and 10. These numbers must
                // match the native interface layout; a wrong slot would call an unrelated native
                // method with these arguments.
                return new global::WinRT._EventSource_global__Windows_Foundation_TypedEventHandler_global__Windows_Devices_Geolocation_Geofencing_GeofenceMonitor__object_(_obj,
                    (*(delegate* unmanaged[Stdcall]<IntPtr, IntPtr, global::WinRT.EventRegistrationToken*, int>**)thisPtr)[12],
                    (*(delegate* unmanaged[Stdcall]<IntPtr, global::WinRT.EventRegistrationToken, int>**)thisPtr)[13],
                    1);
            });
    }
}
namespace Windows.Devices.Geolocation
{
    /// <summary>
    /// BasicGeoposition serves as its own native form in the collection helpers below. The three
    /// doubles must therefore keep their order and types so the struct matches the layout named in
    /// this attribute.
    /// </summary>
    [global::WinRT.WindowsRuntimeType("Windows.Foundation.UniversalApiContract", "struct(Windows.Devices.Geolocation.BasicGeoposition;f8;f8;f8)")]
    [global::WinRT.WindowsRuntimeHelperType(typeof(global::ABI.Windows.Devices.Geolocation.BasicGeoposition))]
    [global::WinRT.WinRTExposedType(typeof(global::WinRT.StructTypeDetails<BasicGeoposition, BasicGeoposition>))]
    [global::System.Runtime.Versioning.SupportedOSPlatform("Windows10.0.10240.0")]
    [global::Windows.Foundation.Metadata.ContractVersion(typeof(global::Windows.Foundation.UniversalApiContract), 65536u)]
    public struct BasicGeoposition
    : global::System.IEquatable<BasicGeoposition>
    {
        /// <summary>
        /// The fields are public and mutable. Latitude, Longitude and Altitude are stored exactly
        /// as given, with no range checks.
        /// </summary>
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public BasicGeoposition(
            double _Latitude,
            double _Longitude,
            double _Altitude)
        {
            Latitude = _Latitude;
            Longitude = _Longitude;
            Altitude = _Altitude;
        }

        /// <summary>
        /// Compares field by field with double ==, so 0.0 and -0.0 count as equal. The != operator
        /// and both Equals overloads all route through this operator, so they always agree.
        /// </summary>
        public static bool operator ==(BasicGeoposition x, BasicGeoposition y) =>
            x.Latitude == y.Latitude &&
            x.Longitude == y.Longitude &&
            x.Altitude == y.Altitude;

        public static bool operator !=(BasicGeoposition x, BasicGeoposition y) =>
            !(x == y);

        public bool Equals(BasicGeoposition other) =>
            this == other;

        /// <summary>
        /// Returns false for null or for any boxed value of another type. A boxed BasicGeoposition
        /// is unboxed and compared with ==.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is BasicGeoposition that && this == that;

        /// <summary>
        /// XOR of the three field hashes gives equal values equal hashes. XOR ignores order, so (1,
        /// 2, 5) and (2, 1, 5) hash alike. When Latitude equals Longitude, those two hashes cancel
        /// and only Altitude's hash remains.
        /// </summary>
        public override int GetHashCode() =>
            Latitude.GetHashCode() ^
            Longitude.GetHashCode() ^
            Altitude.GetHashCode();
    }
}
namespace WinRT
{
    /// <summary>
    /// Connects this assembly to the WinRT runtime support as soon as the module loads.
    /// </summary>
    internal static class ProjectionInitializer
    {
        /// <summary>
        /// Runs once when the module is loaded, before other code in it can use its types. The
        /// registration is therefore in place before any projected type here is wrapped or
        /// marshaled.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        public static void InitalizeProjection()
        {
            ComWrappersSupport.RegisterProjectionAssembly(typeof(ProjectionInitializer).Assembly);
        }
    }
}
namespace WinRT.GenericTypeInstantiations
{
    internal static partial class Windows_Foundation_TypedEventHandler_2_Windows_Devices_Geolocation_Geolocator__Windows_Devices_Geolocation_PositionChangedEventArgs
    {
        /// <summary>
        /// EnsureInitialized only reads Initialized. The first read runs the class's static
        /// initializer, which calls Init exactly once; later calls just return the stored result.
        /// </summary>
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();

        /// <summary>
        /// Native code calls this through a raw stdcall function pointer, so no exception may
        /// escape it. It converts sender and args to projected objects with FromAbi and passes
        /// them, with thisPtr, to the shared invoke helper.
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new Type[] { typeof(CallConvStdcall) })]
        private static int Do_Abi_Invoke(IntPtr thisPtr, IntPtr sender, IntPtr args)
        {
            try
            {
                ABI.Windows.Foundation.TypedEventHandlerMethods<global::Windows.Devices.Geolocation.Geolocator, IntPtr, global::Windows.Devices.Geolocation.PositionChangedEventArgs, IntPtr>.Abi_Invoke(thisPtr, global::ABI.Windows.Devices.Geolocation.Geolocator.FromAbi(sender), global::ABI.Windows.Devices.Geolocation.PositionChangedEventArgs.FromAbi(args));
            }
            catch (Exception __exception__)
            {
                // Records the exception as error info for the native caller, then returns its
                // HRESULT instead of letting the exception cross into native code.
                ExceptionHelpers.SetErrorInfo(__exception__);
                return ExceptionHelpers.GetHRForException(__exception__);
            }
            // 0 reports success to the native caller.
            return 0;
        }
    }
    internal static partial class Windows_Foundation_Collections_IVectorView_1_Windows_Devices_Geolocation_Geovisit
    {
        /// <summary>
        /// Same run-once pattern, here for the read-only vector of Geovisit.
        /// </summary>
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IVectorView_1_Windows_Devices_Geolocation_BasicGeoposition
    {
        public static bool EnsureInitialized() => Initialized;
        /// <summary>
        /// Same pattern for the read-only vector of BasicGeoposition.
        /// </summary>
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_IAsyncOperation_1_Windows_Foundation_Collections_IVectorView_1_Windows_Devices_Geolocation_Geoposition_
    {
        public static bool EnsureInitialized() => Initialized;

        /// <summary>
        /// Passes the addresses of this class's static put_Completed, get_Completed and GetResults
        /// to the shared async-operation helper for an IReadOnlyList of Geoposition. The IntPtr
        /// type argument is the native form of that result.
        /// </summary>
        private static unsafe bool Init()
        {
            ABI.Windows.Foundation.IAsyncOperationMethods<System.Collections.Generic.IReadOnlyList<global::Windows.Devices.Geolocation.Geoposition>, IntPtr>.InitRcwHelper(&put_Completed, &get_Completed, &GetResults);

            // The true value becomes Initialized, so EnsureInitialized reports that registration
            // has run.
            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_TypedEventHandler_2_Windows_Devices_Geolocation_Geolocator__Windows_Devices_Geolocation_StatusChangedEventArgs
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();

        /// <summary>
        /// Same entry point as the position handler above. The only difference is that args is
        /// converted to StatusChangedEventArgs.
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new Type[] { typeof(CallConvStdcall) })]
        private static int Do_Abi_Invoke(IntPtr thisPtr, IntPtr sender, IntPtr args)
        {
            try
            {
                ABI.Windows.Foundation.TypedEventHandlerMethods<global::Windows.Devices.Geolocation.Geolocator, IntPtr, global::Windows.Devices.Geolocation.StatusChangedEventArgs, IntPtr>.Abi_Invoke(thisPtr, global::ABI.Windows.Devices.Geolocation.Geolocator.FromAbi(sender), global::ABI.Windows.Devices.Geolocation.StatusChangedEventArgs.FromAbi(args));
            }
            catch (Exception __exception__)
            {
                ExceptionHelpers.SetErrorInfo(__exception__);
                return ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }
    }
    internal static partial class Windows_Foundation_IAsyncOperation_1_Windows_Devices_Geolocation_Geoposition
    {
        public static bool EnsureInitialized() => Initialized;

        /// <summary>
        /// Registers the async helpers for a single Geoposition result, again carried across as
        /// IntPtr.
        /// </summary>
        private static unsafe bool Init()
        {
            ABI.Windows.Foundation.IAsyncOperationMethods<global::Windows.Devices.Geolocation.Geoposition, IntPtr>.InitRcwHelper(&put_Completed, &get_Completed, &GetResults);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_IAsyncOperation_1_Windows_Devices_Geolocation_GeolocationAccessStatus
    {
        public static bool EnsureInitialized() => Initialized;

        /// <summary>
        /// Both type arguments are GeolocationAccessStatus here. The enum therefore crosses the
        /// boundary as its own value rather than as a pointer, unlike the object results above.
        /// </summary>
        private static unsafe bool Init()
        {
            ABI.Windows.Foundation.IAsyncOperationMethods<global::Windows.Devices.Geolocation.GeolocationAccessStatus, global::Windows.Devices.Geolocation.GeolocationAccessStatus>.InitRcwHelper(&put_Completed, &get_Completed, &GetResults);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IVectorView_1_Windows_Devices_Geolocation_Geofencing_GeofenceStateChangeReport
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_IAsyncOperation_1_Windows_Devices_Geolocation_Geovisit
    {
        public static bool EnsureInitialized() => Initialized;

        /// <summary>
        /// Registers the async helpers for a Geovisit result carried as IntPtr.
        /// </summary>
        private static unsafe bool Init()
        {
            ABI.Windows.Foundation.IAsyncOperationMethods<global::Windows.Devices.Geolocation.Geovisit, IntPtr>.InitRcwHelper(&put_Completed, &get_Completed, &GetResults);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_TypedEventHandler_2_Windows_Devices_Geolocation_Geofencing_GeofenceMonitor__object
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();

        /// <summary>
        /// The sender is converted with GeofenceMonitor's FromAbi. The args pointer goes through
        /// MarshalInspectable&lt;object&gt;, which matches the handler's object second type
        /// parameter.
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new Type[] { typeof(CallConvStdcall) })]
        private static int Do_Abi_Invoke(IntPtr thisPtr, IntPtr sender, IntPtr args)
        {
            try
            {
                ABI.Windows.Foundation.TypedEventHandlerMethods<global::Windows.Devices.Geolocation.Geofencing.GeofenceMonitor, IntPtr, object, IntPtr>.Abi_Invoke(thisPtr, global::ABI.Windows.Devices.Geolocation.Geofencing.GeofenceMonitor.FromAbi(sender), MarshalInspectable<object>.FromAbi(args));
            }
            catch (Exception __exception__)
            {
                ExceptionHelpers.SetErrorInfo(__exception__);
                return ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }
    }

    internal static partial class Windows_Foundation_TypedEventHandler_2_Windows_Devices_Geolocation_GeovisitMonitor__Windows_Devices_Geolocation_GeovisitStateChangedEventArgs
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();

        /// <summary>
        /// Converts sender to a GeovisitMonitor and args to GeovisitStateChangedEventArgs before
        /// calling the shared invoke helper, with the same exception-to-HRESULT handling.
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new Type[] { typeof(CallConvStdcall) })]
        private static int Do_Abi_Invoke(IntPtr thisPtr, IntPtr sender, IntPtr args)
        {
            try
            {
                ABI.Windows.Foundation.TypedEventHandlerMethods<global::Windows.Devices.Geolocation.GeovisitMonitor, IntPtr, global::Windows.Devices.Geolocation.GeovisitStateChangedEventArgs, IntPtr>.Abi_Invoke(thisPtr, global::ABI.Windows.Devices.Geolocation.GeovisitMonitor.FromAbi(sender), ABI.Windows.Devices.Geolocation.GeovisitStateChangedEventArgs.FromAbi(args));
            }
            catch (Exception __exception__)
            {
                ExceptionHelpers.SetErrorInfo(__exception__);
                return ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }
    }
    internal static partial class Windows_Foundation_Collections_IVector_1_Windows_Devices_Geolocation_Geofencing_Geofence
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_AsyncOperationCompletedHandler_1_Windows_Foundation_Collections_IVectorView_1_Windows_Devices_Geolocation_Geoposition_
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();

        [UnmanagedCallersOnly(CallConvs = new Type[] { typeof(CallConvStdcall) })]
        private static int Do_Abi_Invoke(IntPtr thisPtr, IntPtr asyncInfo, global::Windows.Foundation.AsyncStatus asyncStatus)
        {
            // Reads the matching IAsyncOperation class first. Nothing else on this path would run
            // its static Init, so this makes its helper registration happen before asyncInfo is
            // wrapped as an IAsyncOperation.
            Windows_Foundation_IAsyncOperation_1_Windows_Foundation_Collections_IVectorView_1_Windows_Devices_Geolocation_Geoposition_.EnsureInitialized();
            try
            {
                // asyncStatus is passed through unchanged; only asyncInfo needs marshaling.
                ABI.Windows.Foundation.AsyncOperationCompletedHandlerMethods<System.Collections.Generic.IReadOnlyList<global::Windows.Devices.Geolocation.Geoposition>, IntPtr>.Abi_Invoke(thisPtr, MarshalInterface<global::Windows.Foundation.IAsyncOperation<System.Collections.Generic.IReadOnlyList<global::Windows.Devices.Geolocation.Geoposition>>>.FromAbi(asyncInfo), asyncStatus);
            }
            catch (Exception __exception__)
            {
                ExceptionHelpers.SetErrorInfo(__exception__);
                return ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }
    }
    internal static partial class Windows_Foundation_Collections_IVectorView_1_Windows_Devices_Geolocation_Geoposition
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterable_1_Windows_Devices_Geolocation_Geovisit
    {
        public static bool EnsureInitialized() => Initialized;
        private static unsafe bool Init()
        {
            // Registers this class's static First with the sequence helper for Geovisit, carried
            // as IntPtr.
            ABI.System.Collections.Generic.IEnumerableMethods<global::Windows.Devices.Geolocation.Geovisit, IntPtr>.InitRcwHelper(&First);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IVectorView_1_Windows_Devices_Geolocation_Geofencing_Geofence
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterable_1_Windows_Devices_Geolocation_Geofencing_Geofence
    {
        public static bool EnsureInitialized() => Initialized;

        private static unsafe bool Init()
        {
            // Registers First with the sequence helper for Geofence.
            ABI.System.Collections.Generic.IEnumerableMethods<global::Windows.Devices.Geolocation.Geofencing.Geofence, IntPtr>.InitRcwHelper(&First);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterable_1_Windows_Devices_Geolocation_BasicGeoposition
    {
        public static bool EnsureInitialized() => Initialized;
        private static unsafe bool Init()
        {
            // BasicGeoposition is its own native form here, so elements are passed as struct
            // values rather than as pointers.
            ABI.System.Collections.Generic.IEnumerableMethods<global::Windows.Devices.Geolocation.BasicGeoposition, global::Windows.Devices.Geolocation.BasicGeoposition>.InitRcwHelper(&First);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterable_1_Windows_Devices_Geolocation_Geofencing_GeofenceStateChangeReport
    {
        public static bool EnsureInitialized() => Initialized;

        private static unsafe bool Init()
        {
            // Registers First with the sequence helper for GeofenceStateChangeReport.
            ABI.System.Collections.Generic.IEnumerableMethods<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport, IntPtr>.InitRcwHelper(&First);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_AsyncOperationCompletedHandler_1_Windows_Devices_Geolocation_Geoposition
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();

        [UnmanagedCallersOnly(CallConvs = new Type[] { typeof(CallConvStdcall) })]
        private static int Do_Abi_Invoke(IntPtr thisPtr, IntPtr asyncInfo, global::Windows.Foundation.AsyncStatus asyncStatus)
        {
            // Makes the single-Geoposition async helpers registered before asyncInfo is wrapped,
            // for the same reason as the list handler.
            Windows_Foundation_IAsyncOperation_1_Windows_Devices_Geolocation_Geoposition.EnsureInitialized();
            try
            {
                ABI.Windows.Foundation.AsyncOperationCompletedHandlerMethods<global::Windows.Devices.Geolocation.Geoposition, IntPtr>.Abi_Invoke(thisPtr, MarshalInterface<global::Windows.Foundation.IAsyncOperation<global::Windows.Devices.Geolocation.Geoposition>>.FromAbi(asyncInfo), asyncStatus);
            }
            catch (Exception __exception__)
            {
                ExceptionHelpers.SetErrorInfo(__exception__);
                return ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }
    }
    internal static partial class Windows_Foundation_AsyncOperationCompletedHandler_1_Windows_Devices_Geolocation_Geovisit
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();

        [UnmanagedCallersOnly(CallConvs = new Type[] { typeof(CallConvStdcall) })]
        private static int Do_Abi_Invoke(IntPtr thisPtr, IntPtr asyncInfo, global::Windows.Foundation.AsyncStatus asyncStatus)
        {
            // Same ordering guarantee, for the Geovisit async operation.
            Windows_Foundation_IAsyncOperation_1_Windows_Devices_Geolocation_Geovisit.EnsureInitialized();
            try
            {
                ABI.Windows.Foundation.AsyncOperationCompletedHandlerMethods<global::Windows.Devices.Geolocation.Geovisit, IntPtr>.Abi_Invoke(thisPtr, MarshalInterface<global::Windows.Foundation.IAsyncOperation<global::Windows.Devices.Geolocation.Geovisit>>.FromAbi(asyncInfo), asyncStatus);
            }
            catch (Exception __exception__)
            {
                ExceptionHelpers.SetErrorInfo(__exception__);
                return ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }
    }
    internal static partial class Windows_Foundation_AsyncOperationCompletedHandler_1_Windows_Devices_Geolocation_GeolocationAccessStatus
    {
        public static bool EnsureInitialized() => Initialized;
        private static bool Initialized { get; } = Init();

        [UnmanagedCallersOnly(CallConvs = new Type[] { typeof(CallConvStdcall) })]
        private static int Do_Abi_Invoke(IntPtr thisPtr, IntPtr asyncInfo, global::Windows.Foundation.AsyncStatus asyncStatus)
        {
            // Same ordering guarantee, for the GeolocationAccessStatus async operation, whose
            // result is the enum itself.
            Windows_Foundation_IAsyncOperation_1_Windows_Devices_Geolocation_GeolocationAccessStatus.EnsureInitialized();
            try
            {
                ABI.Windows.Foundation.AsyncOperationCompletedHandlerMethods<global::Windows.Devices.Geolocation.GeolocationAccessStatus, global::Windows.Devices.Geolocation.GeolocationAccessStatus>.Abi_Invoke(thisPtr, MarshalInterface<global::Windows.Foundation.IAsyncOperation<global::Windows.Devices.Geolocation.GeolocationAccessStatus>>.FromAbi(asyncInfo), asyncStatus);
            }
            catch (Exception __exception__)
            {
                ExceptionHelpers.SetErrorInfo(__exception__);
                return ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }
    }
    internal static partial class Windows_Foundation_Collections_IIterable_1_Windows_Devices_Geolocation_Geoposition
    {
        public static bool EnsureInitialized() => Initialized;
        private static unsafe bool Init()
        {
            // Registers First with the sequence helper for Geoposition.
            ABI.System.Collections.Generic.IEnumerableMethods<global::Windows.Devices.Geolocation.Geoposition, IntPtr>.InitRcwHelper(&First);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterator_1_Windows_Devices_Geolocation_Geofencing_Geofence
    {
        public static bool EnsureInitialized() => Initialized;

        private static unsafe bool Init()
        {
            // Registers this class's static get_Current and GetMany with the iterator helper for
            // Geofence.
            ABI.System.Collections.Generic.IEnumeratorMethods<global::Windows.Devices.Geolocation.Geofencing.Geofence, IntPtr>.InitRcwHelper(&get_Current, &GetMany);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterator_1_Windows_Devices_Geolocation_Geovisit
    {
        public static bool EnsureInitialized() => Initialized;
        private static unsafe bool Init()
        {
            // Same iterator registration for Geovisit.
            ABI.System.Collections.Generic.IEnumeratorMethods<global::Windows.Devices.Geolocation.Geovisit, IntPtr>.InitRcwHelper(&get_Current, &GetMany);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterator_1_Windows_Devices_Geolocation_BasicGeoposition
    {
        public static bool EnsureInitialized() => Initialized;
        private static unsafe bool Init()
        {
            // Same iterator registration for BasicGeoposition. As with its sequence helper, values
            // travel as the struct itself.
            ABI.System.Collections.Generic.IEnumeratorMethods<global::Windows.Devices.Geolocation.BasicGeoposition, global::Windows.Devices.Geolocation.BasicGeoposition>.InitRcwHelper(&get_Current, &GetMany);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterator_1_Windows_Devices_Geolocation_Geofencing_GeofenceStateChangeReport
    {
        public static bool EnsureInitialized() => Initialized;
        private static unsafe bool Init()
        {
            // Same iterator registration for GeofenceStateChangeReport.
            ABI.System.Collections.Generic.IEnumeratorMethods<global::Windows.Devices.Geolocation.Geofencing.GeofenceStateChangeReport, IntPtr>.InitRcwHelper(&get_Current, &GetMany);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
    internal static partial class Windows_Foundation_Collections_IIterator_1_Windows_Devices_Geolocation_Geoposition
    {
        public static bool EnsureInitialized() => Initialized;

        private static unsafe bool Init()
        {
            // Same iterator registration for Geoposition.
            ABI.System.Collections.Generic.IEnumeratorMethods<global::Windows.Devices.Geolocation.Geoposition, IntPtr>.InitRcwHelper(&get_Current, &GetMany);

            return true;
        }
        private static bool Initialized { get; } = Init();
    }
}
