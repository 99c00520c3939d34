/*
 * Gives the WinRT interop layer marshaling helpers for six geolocation classes: Geopath,
 * Geoposition, Geolocator, Geopoint, Geovisit and GeovisitMonitor. For each class there is a
 * stateless struct of static methods and an internal factory attribute. The struct turns a
 * projected managed object into a native interface pointer under the IID of the matching methods
 * type, turns a pointer back into the projected object, repeats both element by element for
 * arrays, and releases what it created. The factory attribute builds the projected object around
 * the object reference an inspectable already holds. The create and from-managed methods each have
 * a dispose method that takes their result type, to be called once the native side is done.
 */
using ABI.Windows.Devices.Geolocation;
using ABI.Windows.Storage;
using ABI.Windows.Storage.Streams;
using global::System;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Threading;
using global::WinRT;
using global::WinRT.Interop;
using Windows.Devices.Geolocation;

namespace ABI.Windows.Devices.Geolocation
{
    /// <summary>
    /// Hidden from editor completion. The struct has no fields, and every member is static, so it
    /// only groups methods and never carries state between calls.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct Geopath
    {
        /// <summary>
        /// A null Geopath short-circuits to a null reference without calling the library. Otherwise
        /// the object is marshaled through the typed MarshalInspectable&lt;Geopath&gt; with the
        /// Geopath interface IID, and the returned reference is meant to be released with
        /// DisposeMarshaler.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.Geopath obj) => obj is null ? null : global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geopath>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, IGeopathMethods.IID, true);
        /// <summary>
        /// Unlike CreateMarshaler, this variant has no null test of its own. It goes through
        /// MarshalInspectable&lt;object&gt; and returns an ObjectReferenceValue rather than an
        /// IObjectReference. FromManaged and CreateMarshalerArray both build on it, so a change
        /// here reaches the single-object and array paths together.
        /// </summary>
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.Geopath obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, IGeopathMethods.IID, true);
        /// <summary>
        /// Reads the native pointer out of a marshaler made by CreateMarshaler. A null marshaler,
        /// which is what CreateMarshaler returns for a null Geopath, yields a zero pointer, so null
        /// maps to zero from start to finish.
        /// </summary>
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? global::System.IntPtr.Zero : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        /// <summary>
        /// Delegates to the projected class's own static FromAbi, so that class decides how a raw
        /// pointer becomes a managed Geopath. FromAbiArray and CopyAbiArray pass this method in as
        /// their per-element converter.
        /// </summary>
        public static global::Windows.Devices.Geolocation.Geopath FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geopath.FromAbi(thisPtr);

        /// <summary>
        /// Null maps to a zero pointer. Otherwise the value from CreateMarshaler2 is detached and
        /// its pointer returned to the caller, and that pointer is the kind of value DisposeAbi
        /// later takes.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.Geopath obj) => obj is null ? global::System.IntPtr.Zero : CreateMarshaler2(obj).Detach();

        /// <summary>
        /// Builds one marshaler per element through CreateMarshaler2. The returned MarshalerArray
        /// is the type DisposeMarshalerArray accepts, so release it there after the native call.
        /// </summary>
        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopath>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.Geopath[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopath>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        /// <summary>
        /// Unpacks a boxed marshaler array into a pair: the element count first, then the data
        /// pointer.
        /// </summary>
        public static (int, nint) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopath>.GetAbiArray(box);
        /// <summary>
        /// Allocates a managed Geopath array from a boxed native one, converting each element
        /// pointer with FromAbi.
        /// </summary>
        public static global::Windows.Devices.Geolocation.Geopath[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopath>.FromAbiArray(box, FromAbi);
        /// <summary>
        /// Writes into an array the caller already owns instead of allocating one as FromAbiArray
        /// does. Each element still goes through FromAbi.
        /// </summary>
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geopath[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopath>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// Same as FromManaged but for a whole array. Each element passes through FromManaged, so a
        /// null element becomes a zero pointer, and every other element carries the same ownership
        /// as a single detached pointer.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geopath[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopath>.FromManagedArray(array, (o) => FromManaged(o));

        /// <summary>
        /// Releases a reference made by CreateMarshaler. Like the other dispose methods, it uses
        /// the untyped MarshalInspectable&lt;object&gt;, so the element type plays no part in
        /// release.
        /// </summary>
        public static void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopath>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopath>.DisposeMarshalerArray(array);
        /// <summary>
        /// Counterpart of FromManaged: takes the detached pointer and releases it.
        /// </summary>
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        /// <summary>
        /// Releases a boxed native array through the same untyped helper family as DisposeAbi.
        /// </summary>
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    /// <summary>
    /// Turns an inspectable into a managed Geopath. Being internal and sealed, it can be neither
    /// applied nor derived from outside this assembly.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeopathRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Passes the inspectable's existing ObjRef straight to the Geopath constructor, with no
        /// interface query in this method.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            return new global::Windows.Devices.Geolocation.Geopath(inspectable.ObjRef);
        }
    }

    /// <summary>
    /// Same helper set as the Geopath struct, specialised for Geoposition. Only the projected type
    /// and the IID taken from IGeopositionMethods differ.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct Geoposition
    {
        /// <summary>
        /// The IID passed here sets which interface the marshaled reference is requested for. When
        /// this line is copied for another type, the methods type must change along with the
        /// generic argument.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.Geoposition obj) => obj is null ? null : global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geoposition>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, IGeopositionMethods.IID, true);
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.Geoposition obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, IGeopositionMethods.IID, true);
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? global::System.IntPtr.Zero : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        public static global::Windows.Devices.Geolocation.Geoposition FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geoposition.FromAbi(thisPtr);

        /// <summary>
        /// A non-zero result is the caller's to release: pair it with exactly one DisposeAbi once
        /// the native side is finished with it.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.Geoposition obj) => obj is null ? global::System.IntPtr.Zero : CreateMarshaler2(obj).Detach();

        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geoposition>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.Geoposition[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geoposition>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int, nint) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geoposition>.GetAbiArray(box);
        public static global::Windows.Devices.Geolocation.Geoposition[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geoposition>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geoposition[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geoposition>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// The per-element converter is FromManaged, so each element in the array follows the same
        /// null-to-zero and ownership rules as a single Geoposition.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geoposition[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geoposition>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geoposition>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geoposition>.DisposeMarshalerArray(array);
        /// <summary>
        /// Takes the pointer that FromManaged detached. Calling it twice on one pointer would pair
        /// a single creation with two releases.
        /// </summary>
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeopositionRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Builds the Geoposition wrapper around the inspectable's reference, in the same way as
        /// the Geopath factory.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            return new global::Windows.Devices.Geolocation.Geoposition(inspectable.ObjRef);
        }
    }

    /// <summary>
    /// Marshaling helpers for Geolocator, keyed to the IID that IGeolocatorMethods exposes.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct Geolocator
    {
        /// <summary>
        /// This is the only method in the struct whose MarshalInspectable generic argument is
        /// Geolocator. CreateMarshaler2 and the dispose methods use object.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.Geolocator obj) => obj is null ? null : global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geolocator>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, IGeolocatorMethods.IID, true);
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.Geolocator obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, IGeolocatorMethods.IID, true);
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? global::System.IntPtr.Zero : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        public static global::Windows.Devices.Geolocation.Geolocator FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geolocator.FromAbi(thisPtr);

        /// <summary>
        /// Null produces a zero pointer without reaching CreateMarshaler2. That matters because
        /// CreateMarshaler2 itself does no null test.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.Geolocator obj) => obj is null ? global::System.IntPtr.Zero : CreateMarshaler2(obj).Detach();

        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geolocator>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.Geolocator[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geolocator>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int, nint) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geolocator>.GetAbiArray(box);
        /// <summary>
        /// Element conversion is delegated to FromAbi, which in turn hands each pointer to the
        /// projected Geolocator class.
        /// </summary>
        public static global::Windows.Devices.Geolocation.Geolocator[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geolocator>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geolocator[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geolocator>.CopyAbiArray(array, box, FromAbi);
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geolocator[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geolocator>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geolocator>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geolocator>.DisposeMarshalerArray(array);
        /// <summary>
        /// Expects a pointer produced by FromManaged, not the marshaler object from
        /// CreateMarshaler, which goes to DisposeMarshaler instead.
        /// </summary>
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeolocatorRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Wraps an inspectable's reference in a new Geolocator.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            return new global::Windows.Devices.Geolocation.Geolocator(inspectable.ObjRef);
        }
    }
    /// <summary>
    /// Marshaling helpers for Geopoint, built on the same pattern, with the IID taken from
    /// IGeopointMethods.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct Geopoint
    {
        /// <summary>
        /// A null Geopoint becomes a null reference here, and GetAbi then turns that into a zero
        /// pointer.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.Geopoint obj) => obj is null ? null : global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geopoint>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, IGeopointMethods.IID, true);
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.Geopoint obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, IGeopointMethods.IID, true);
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? global::System.IntPtr.Zero : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        public static global::Windows.Devices.Geolocation.Geopoint FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geopoint.FromAbi(thisPtr);

        /// <summary>
        /// Detaching the value from CreateMarshaler2 leaves the pointer's lifetime to the caller.
        /// DisposeAbi is the matching release.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.Geopoint obj) => obj is null ? global::System.IntPtr.Zero : CreateMarshaler2(obj).Detach();

        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopoint>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.Geopoint[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopoint>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int, nint) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopoint>.GetAbiArray(box);
        public static global::Windows.Devices.Geolocation.Geopoint[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopoint>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geopoint[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopoint>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// Returns a named pair, length and data, built by running FromManaged over every element.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geopoint[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopoint>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopoint>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geopoint>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        /// <summary>
        /// Releases a boxed array through MarshalInspectable&lt;object&gt;, the same helper family
        /// the single-object release uses.
        /// </summary>
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeopointRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Builds the Geopoint wrapper from the inspectable's existing reference.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            return new global::Windows.Devices.Geolocation.Geopoint(inspectable.ObjRef);
        }
    }
    /// <summary>
    /// Marshaling helpers for Geovisit, keyed to IGeovisitMethods.IID.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct Geovisit
    {
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.Geovisit obj) => obj is null ? null : global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.Geovisit>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, IGeovisitMethods.IID, true);
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.Geovisit obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, IGeovisitMethods.IID, true);
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? global::System.IntPtr.Zero : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        /// <summary>
        /// All conversions from a native pointer in this struct end here and are handed to the
        /// projected Geovisit class.
        /// </summary>
        public static global::Windows.Devices.Geolocation.Geovisit FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.Geovisit.FromAbi(thisPtr);

        public static nint FromManaged(global::Windows.Devices.Geolocation.Geovisit obj) => obj is null ? global::System.IntPtr.Zero : CreateMarshaler2(obj).Detach();

        /// <summary>
        /// Each element marshaler comes from CreateMarshaler2, so the array path shares the IID and
        /// flag used for a single Geovisit.
        /// </summary>
        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geovisit>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.Geovisit[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geovisit>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int, nint) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geovisit>.GetAbiArray(box);
        public static global::Windows.Devices.Geolocation.Geovisit[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geovisit>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.Geovisit[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geovisit>.CopyAbiArray(array, box, FromAbi);
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.Geovisit[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geovisit>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geovisit>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.Geovisit>.DisposeMarshalerArray(array);
        /// <summary>
        /// Counterpart of FromManaged for Geovisit pointers.
        /// </summary>
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeovisitRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Creates a Geovisit around the reference the inspectable already holds.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            return new global::Windows.Devices.Geolocation.Geovisit(inspectable.ObjRef);
        }
    }
    /// <summary>
    /// Marshaling helpers for GeovisitMonitor, keyed to IGeovisitMonitorMethods.IID. The layout
    /// matches the other five structs member for member.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct GeovisitMonitor
    {
        /// <summary>
        /// Null input gives a null reference. Any other monitor is marshaled under its own
        /// interface IID through the typed helper.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::Windows.Devices.Geolocation.GeovisitMonitor obj) => obj is null ? null : global::WinRT.MarshalInspectable<global::Windows.Devices.Geolocation.GeovisitMonitor>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, IGeovisitMonitorMethods.IID, true);
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::Windows.Devices.Geolocation.GeovisitMonitor obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, IGeovisitMonitorMethods.IID, true);
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is null ? global::System.IntPtr.Zero : global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value);
        public static global::Windows.Devices.Geolocation.GeovisitMonitor FromAbi(nint thisPtr) => global::Windows.Devices.Geolocation.GeovisitMonitor.FromAbi(thisPtr);

        /// <summary>
        /// Zero for null. Otherwise the detached pointer from CreateMarshaler2 is returned, to be
        /// released by DisposeAbi.
        /// </summary>
        public static nint FromManaged(global::Windows.Devices.Geolocation.GeovisitMonitor obj) => obj is null ? global::System.IntPtr.Zero : CreateMarshaler2(obj).Detach();

        public static global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeovisitMonitor>.MarshalerArray CreateMarshalerArray(global::Windows.Devices.Geolocation.GeovisitMonitor[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeovisitMonitor>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int, nint) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeovisitMonitor>.GetAbiArray(box);
        public static global::Windows.Devices.Geolocation.GeovisitMonitor[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeovisitMonitor>.FromAbiArray(box, FromAbi);
        public static void CopyAbiArray(global::Windows.Devices.Geolocation.GeovisitMonitor[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeovisitMonitor>.CopyAbiArray(array, box, FromAbi);
        /// <summary>
        /// Per-element FromManaged conversion, so the result's data pointer holds one detached
        /// pointer or zero per monitor.
        /// </summary>
        public static (int length, nint data) FromManagedArray(global::Windows.Devices.Geolocation.GeovisitMonitor[] array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeovisitMonitor>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        /// <summary>
        /// Releases the MarshalerArray from CreateMarshalerArray after the native call that used it
        /// has returned.
        /// </summary>
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeovisitMonitor>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::Windows.Devices.Geolocation.GeovisitMonitor>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        /// <summary>
        /// Array counterpart of DisposeAbi, again through the untyped helper.
        /// </summary>
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class GeovisitMonitorRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Wraps the inspectable's reference in a new GeovisitMonitor, closing the same factory
        /// pattern used for the other five classes.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            return new global::Windows.Devices.Geolocation.GeovisitMonitor(inspectable.ObjRef);
        }
    }
}
