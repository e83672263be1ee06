/*
 * Bridges an MFC ActiveX control and its OLE property page to managed code, mostly by forwarding
 * to native MFC and Win32 calls. Several helpers read values straight out of native objects at
 * fixed byte offsets, so they rely on the native layout matching those offsets. Control helpers
 * host the managed editor, cache a managed proxy behind a GCHandle and toggle the control window;
 * page helpers register the factory, initialize the page and update the registry.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// The thiscall convention passes dialog as the native this pointer.
    /// </summary>
    [DllImport("mfc140u.dll", EntryPoint = "??0CDialog@@QAE@PB_WPAVCWnd@@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ConstructDialog(CDialog* dialog, char* templateName, CWnd* parentWindow);

    // Returns the managed proxy for the native control, creating it on first use.
    internal static unsafe CScriptSenseWrapperCtrl.delegate_proxy_type GetDelegateProxy(msclr.delegate_map.@internal.delegate_proxy_factory* map, CScriptSenseWrapperCtrl* nativeTarget)
    {
        // The map keeps a GCHandle as a 32-bit value four bytes in; an empty target makes the
        // first call build the proxy, which later calls then reuse.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)map + 4)));
        if (handle.Target == null)
        {
            handle.Target = new CScriptSenseWrapperCtrl.delegate_proxy_type(nativeTarget);
        }
        return (CScriptSenseWrapperCtrl.delegate_proxy_type)handle.Target;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(q* root)
    {
        // After freeing, the slot is zeroed so no freed handle value remains to be read.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Free();
        *(int*)root = 0;
    }

    internal static unsafe int CreateEditorControl(Microsoft.VisualC.MFC.CWinFormsControl* host, uint dwStyle, tagRECT* rect, CWnd* pParentWnd, int nID)
    {
        return CWinFormsControl_CreateManagedControl(host, typeof(ScriptSenseControl.ScriptSenseEditor), dwStyle, rect, pParentWnd, nID);
    }

    internal static unsafe int IsRegistered(COleObjectFactory* factory)
    {
        // Collapses any nonzero value at byte 36 to 1, so callers see only 0 or 1.
        return *(int*)((byte*)factory + 36) == 0 ? 0 : 1;
    }

    internal static unsafe void EnableControlWindow(CWnd* window)
    {
        // Passes the value at byte 32 of the CWnd as the window handle with TRUE; the disable
        // helper passes 0.
        EnableWindow((HWND__*)*(int*)((byte*)window + 32), 1);
    }

    internal static unsafe void DisableControlWindow(CWnd* window)
    {
        EnableWindow((HWND__*)*(int*)((byte*)window + 32), 0);
    }

    internal static unsafe void DoDataExchange(CWnd* window, CDataExchange* pDX)
    {
    }

    internal static unsafe void InitializePropPageFactory(CScriptSenseWrapperPropPage.CScriptSenseWrapperPropPageFactory* factory)
    {
        COleObjectFactory_Register((COleObjectFactory*)factory);
    }

    internal static unsafe CRuntimeClass* GetBaseRuntimeClass()
    {
        return COlePropertyPage_GetThisClass();
    }

    // Adds or removes the system registry entries for the property page.
    internal static unsafe int UpdatePropPageRegistry(CScriptSenseWrapperPropPage.CScriptSenseWrapperPropPageFactory* factory, int bRegister)
    {
        _GUID* clsid = (_GUID*)((byte*)factory + 40);
        // Nonzero bRegister registers the class under the instance handle read from the module
        // state; zero removes the CLSID entries.
        if (bRegister != 0)
        {
            return AfxOleRegisterPropertyPageClass((HINSTANCE__*)*(int*)((byte*)AfxGetModuleState() + 8), clsid, 2u);
        }
        return AfxOleUnregisterClass(clsid, null);
    }

    internal static unsafe void InitializePropPage(CScriptSenseWrapperPropPage* page)
    {
        COlePropertyPage_Initialize((COlePropertyPage*)page);
    }

    internal static unsafe void PropPageDoDataExchange(CScriptSenseWrapperPropPage* page, CDataExchange* pDX)
    {
        DDP_PostProcessing(pDX);
    }

    internal static unsafe int ConstructDialog(CDialog* dialog, uint nIDTemplate, CWnd* pParentWnd)
    {
        // Uses the Win32 integer-resource convention: the ID is cut to 16 bits and passed as a
        // pointer, so 102 becomes 0x0066 rather than a string.
        return ConstructDialog(dialog, (char*)(ushort)nIDTemplate, pParentWnd);
    }
}
