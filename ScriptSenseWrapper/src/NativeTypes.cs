using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC.MFC;

/// <summary>
/// The native control object: a COleControl (its window handle at +32, as in every CWnd) that
/// holds the hosted editor in m_ctrl (+468, whose site slot at +80 is the object's +548) and the
/// ScriptSense service in a GCHandle slot at +552. The fields are read at these fixed offsets.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 572)]
internal struct CScriptSenseWrapperCtrl
{
    internal const int HolderOffset = 468;
    internal const int ServiceSlotOffset = 552;

    /// <summary>
    /// The managed proxy through which a delegate map reaches its native control.
    /// </summary>
    internal unsafe class delegate_proxy_type
    {
        internal readonly CScriptSenseWrapperCtrl* Target;

        internal delegate_proxy_type(CScriptSenseWrapperCtrl* target)
        {
            Target = target;
        }
    }

    /// <summary>
    /// The class factory of the control (a COleObjectFactory).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    internal struct CScriptSenseWrapperCtrlFactory
    {
    }
}

/// <summary>
/// The control module (a COleControlModule).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 160)]
internal struct CScriptSenseWrapperApp
{
}

/// <summary>
/// The property page (a COlePropertyPage).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 256)]
internal struct CScriptSenseWrapperPropPage
{
    /// <summary>
    /// The property page's class factory: a COleObjectFactory with its class id at +40.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    internal struct CScriptSenseWrapperPropPageFactory
    {
    }
}

/// <summary>
/// gcroot slots: a GCHandle stored as an int.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct q
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct an
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ah
{
}

namespace Microsoft.VisualC.MFC
{
    /// <summary>
    /// m_ctrl, the holder of the hosted editor (a CWinFormsControl): a CWnd whose window handle
    /// is the editor's, with the editor's site at +80.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 104)]
    internal struct CWinFormsControl
    {
        internal const int SiteOffset = 80;
    }
}

internal partial class Module1
{
    private static readonly IntPtr MessageMap = Marshal.AllocHGlobal(16);

    /// <summary>
    /// The constructor: the service's slot holds an allocated GCHandle before anything reads it.
    /// </summary>
    internal static unsafe CScriptSenseWrapperCtrl* ConstructControl(CScriptSenseWrapperCtrl* o)
    {
        *(int*)((byte*)o + CScriptSenseWrapperCtrl.ServiceSlotOffset) = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
        return o;
    }

    internal static unsafe AFX_MSGMAP* GetThisMessageMap()
    {
        return (AFX_MSGMAP*)MessageMap;
    }
}
