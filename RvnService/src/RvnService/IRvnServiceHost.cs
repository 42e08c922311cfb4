/*
 * COM-visible interface derived from IUnknown, so callers bind through its fixed Guid; Start
 * receives two COM objects as raw IUnknown pointers and Stop takes none.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

using RVNTLOLECompatibleLib;

// ReSharper disable InconsistentNaming
// ReSharper disable IdentifierTypo

namespace RvnService {
    [ComVisible(true), Guid("015BB23C-2A95-46db-B645-A7A10293DB92"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRvnServiceHost {
        void Start([In, MarshalAs(UnmanagedType.IUnknown)] object translationManagerPtr, [In, MarshalAs(UnmanagedType.IUnknown)] object requestMachinePtr);
        void Stop();
    }
}
