// Stand-in for the MFC and Win32 functions that Module1 calls, for MFC's CWinFormsControl<T>, and
// for what MFC does when a container creates the control. Windows are Windows Forms controls,
// named by their handles; sites of hosted controls are numbered from 1 and kept within 32 bits,
// as the control reads them at 32-bit offsets.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualC.MFC;

internal partial class Module1
{
    internal delegate int WindowQuery(IntPtr window);

    private static readonly List<Control> Sites = new List<Control>();
    private static readonly IntPtr ModuleState = Allocate(160);
    private static readonly IntPtr RuntimeClasses = Allocate(16);
    private static readonly WindowQuery WindowExists = WindowExistsAt;

    /// <summary>
    /// The class ids registered by AfxOleRegisterPropertyPageClass and not yet unregistered.
    /// </summary>
    internal static readonly HashSet<Guid> RegisteredClasses = new HashSet<Guid>();

    static Module1()
    {
        // user32's IsWindow in stubs/win32 gives the same answer as the one here.
        SetWindowQuery(WindowExists);
        Marshal.WriteInt32(ModuleState, 8, 1);
    }

    private static unsafe int WindowExistsAt(IntPtr window)
    {
        return IsWindow((HWND__*)window);
    }

    [DllImport("user32.dll")]
    private static extern void SetWindowQuery(WindowQuery query);

    private static IntPtr Allocate(int size)
    {
        IntPtr block = Marshal.AllocHGlobal(size);
        for (int i = 0; i < size; i++)
        {
            Marshal.WriteByte(block, i, 0);
        }
        return block;
    }

    internal static unsafe void* @new(uint size)
    {
        return (void*)Allocate((int)size);
    }

    internal static unsafe void delete(void* p)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    private static unsafe Control WindowOf(CWnd* window)
    {
        return window == null ? null : Control.FromHandle((IntPtr)(*(int*)((byte*)window + 32)));
    }

    /// <summary>
    /// Win32's IsWindow: true for the handle of a window that exists.
    /// </summary>
    internal static unsafe int IsWindow(HWND__* window)
    {
        return window != null && Control.FromHandle((IntPtr)window) != null ? 1 : 0;
    }

    internal static unsafe int EnableWindow(HWND__* window, int enable)
    {
        Control control = Control.FromHandle((IntPtr)window);
        if (control == null)
        {
            return 0;
        }
        bool wasDisabled = !control.Enabled;
        control.Enabled = enable != 0;
        return wasDisabled ? 1 : 0;
    }

    /// <summary>
    /// CWinFormsControlSite's control; only the low half of the site is read.
    /// </summary>
    internal static unsafe Control CWinFormsControlSite_GetControl(CWinFormsControlSite* site)
    {
        int index = (int)(long)site;
        return index > 0 && index <= Sites.Count ? Sites[index - 1] : null;
    }

    /// <summary>
    /// CWinFormsControl::CreateManagedControl: a control of the type, filling the parent window
    /// (the container keeps the control's window at the rectangle's size), whose site and window
    /// handle the holder keeps; the site goes when the control's window does.
    /// </summary>
    internal static unsafe int CWinFormsControl_CreateManagedControl(CWinFormsControl* host, Type type, uint dwStyle, tagRECT* rect, CWnd* pParentWnd, int nID)
    {
        Control control = (Control)Activator.CreateInstance(type);
        control.Dock = DockStyle.Fill;
        WindowOf(pParentWnd).Controls.Add(control);
        Sites.Add(control);
        IntPtr holder = (IntPtr)host;
        *(int*)((byte*)host + CWinFormsControl.SiteOffset) = Sites.Count;
        *(int*)((byte*)host + 32) = control.Handle.ToInt32();
        control.HandleDestroyed += (s, e) =>
        {
            if (!control.RecreatingHandle)
            {
                Marshal.WriteInt32(holder, CWinFormsControl.SiteOffset, 0);
            }
        };
        return 1;
    }

    /// <summary>
    /// CWnd::Create: a child window of the parent, or a top-level one without a parent.
    /// </summary>
    internal static unsafe int CWnd_Create(CWnd* o, char* lpszClassName, char* lpszWindowName, uint dwStyle, tagRECT* rect, CWnd* pParentWnd, uint nID, CCreateContext* pContext)
    {
        Control window = new UserControl();
        window.SetBounds(rect->left, rect->top, rect->right - rect->left, rect->bottom - rect->top);
        Control parent = WindowOf(pParentWnd);
        if (parent != null)
        {
            parent.Controls.Add(window);
        }
        *(int*)((byte*)o + 32) = window.Handle.ToInt32();
        return 1;
    }

    /// <summary>
    /// CWnd's destructor: its window, if it still has one, is destroyed.
    /// </summary>
    internal static unsafe void CWnd_Destruct(CWnd* o)
    {
        Control window = WindowOf(o);
        if (window != null)
        {
            window.Dispose();
        }
        *(int*)((byte*)o + 32) = 0;
    }

    internal static unsafe void CWnd_OnActivate(CWnd* o)
    {
    }

    internal static unsafe void COleControl_OnDestroy(COleControl* o)
    {
    }

    internal static unsafe void COleControl_OnResetState(COleControl* o)
    {
    }

    internal static unsafe void COlePropertyPage_Initialize(COlePropertyPage* o)
    {
    }

    internal static unsafe void CWinApp_Destruct(CWinApp* o)
    {
    }

    internal static unsafe int COleControlModule_InitInstance(COleControlModule* o)
    {
        return 1;
    }

    internal static unsafe int COleControlModule_ExitInstance(COleControlModule* o)
    {
        return 0;
    }

    /// <summary>
    /// COleObjectFactory::Register: the factory is marked registered (+36).
    /// </summary>
    internal static unsafe void COleObjectFactory_Register(COleObjectFactory* o)
    {
        *(int*)((byte*)o + 36) = 1;
    }

    internal static unsafe CRuntimeClass* COleControl_GetThisClass()
    {
        return (CRuntimeClass*)RuntimeClasses;
    }

    internal static unsafe CRuntimeClass* COlePropertyPage_GetThisClass()
    {
        return (CRuntimeClass*)(RuntimeClasses + 8);
    }

    internal static unsafe AFX_MODULE_STATE* AfxGetModuleState()
    {
        return (AFX_MODULE_STATE*)ModuleState;
    }

    internal static void AfxEnableControlContainer(int occManager)
    {
    }

    internal static unsafe int AfxOleRegisterPropertyPageClass(HINSTANCE__* hInstance, _GUID* clsid, uint nameId)
    {
        RegisteredClasses.Add(*(Guid*)clsid);
        return 1;
    }

    internal static unsafe int AfxOleUnregisterClass(_GUID* clsid, char* progId)
    {
        return RegisteredClasses.Remove(*(Guid*)clsid) ? 1 : 0;
    }

    internal static unsafe void DDP_PostProcessing(CDataExchange* pDX)
    {
    }

    /// <summary>
    /// What MFC does when a container creates the control in its window: the object (CreateObject),
    /// its window (Create), the editor hosted in m_ctrl (CreateEditorControl), then
    /// CreateScriptSenseService, which attaches the ScriptSense service.
    /// </summary>
    internal static unsafe CScriptSenseWrapperCtrl* CreateControl(IntPtr containerWindow, int width, int height)
    {
        const uint WS_CHILD_VISIBLE = 0x50000000;
        CScriptSenseWrapperCtrl* control = (CScriptSenseWrapperCtrl*)CreateObject();
        CWnd* container = (CWnd*)@new((uint)sizeof(CWnd));
        *(int*)((byte*)container + 32) = containerWindow.ToInt32();
        tagRECT rect = new tagRECT { right = width, bottom = height };
        Create(control, null, null, WS_CHILD_VISIBLE, &rect, container, 1, null);
        CreateEditorControl((CWinFormsControl*)((byte*)control + CScriptSenseWrapperCtrl.HolderOffset), WS_CHILD_VISIBLE, &rect, (CWnd*)control, 1);
        CreateScriptSenseService(control);
        delete(container);
        return control;
    }
}

namespace Microsoft.VisualC.MFC
{
    /// <summary>
    /// CWinFormsControl&lt;T&gt; seen from managed code: the control in the native holder's site.
    /// </summary>
    internal unsafe class CWinFormsControl<T> where T : Control
    {
        private readonly CWinFormsControl* _holder;

        internal CWinFormsControl(CWinFormsControl* holder)
        {
            _holder = holder;
        }

        public T GetControl()
        {
            return (T)Module1.CWinFormsControlSite_GetControl(*(CWinFormsControlSite**)((byte*)_holder + CWinFormsControl.SiteOffset));
        }
    }
}
