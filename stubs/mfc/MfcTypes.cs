// Stand-in for the MFC and Win32 types that the control's code points at: opaque structs, each
// sized to cover the offsets the code reads.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct AFX_MSGMAP { }
[StructLayout(LayoutKind.Sequential, Size = 160)] internal struct AFX_MODULE_STATE { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CArchive { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CControlCreationInfoEx { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CCreateContext { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDC { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDataExchange { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CDialog { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDumpContext { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CObject { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct COleControl { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct COleControlModule { }
[StructLayout(LayoutKind.Sequential, Size = 56)] internal struct COleObjectFactory { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct COlePropertyPage { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CRect { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CRuntimeClass { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CWinApp { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CWinFormsControlSite { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CWnd { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct HINSTANCE__ { }
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct HWND__ { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _GUID { }

/// <summary>
/// A rectangle: left, top, right and bottom.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct tagRECT
{
    internal int left;
    internal int top;
    internal int right;
    internal int bottom;
}

namespace msclr.delegate_map.@internal
{
    /// <summary>
    /// A delegate map: the GCHandle slot of its proxy at +4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct delegate_proxy_factory { }
}
