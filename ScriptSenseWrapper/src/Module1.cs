/*
 * Connects an MFC ActiveX control to a hosted Windows Forms editor. Most entry points follow the
 * same path: find the WinForms control through the site pointer stored inside the native object,
 * check that its window still exists, then forward the call. When there is no live editor, getters
 * return false and commands do nothing. The remaining routines handle the app and control
 * lifecycle by calling MFC base routines, building the control through the class factory, and
 * freeing GCHandles kept as 32-bit integers in native memory. CreateScriptSenseService expects the
 * service slot to already hold an allocated handle, and OnDestroy later clears that handle's
 * target.
 */
using Microsoft.VisualC;
using Microsoft.VisualC.MFC;
using ScriptSenseControl;
using ScriptSenseControlService;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal partial class Module1
{
	/// <summary>
	/// Reads the site pointer at HolderOffset plus SiteOffset bytes into the native object, so both
	/// constants must match the native layout. Returns null while no site is attached, and every
	/// caller treats that as having no editor.
	/// </summary>
	private unsafe static Control GetHostedControl(CScriptSenseWrapperCtrl* o)
	{
		CWinFormsControlSite* site = *(CWinFormsControlSite**)((byte*)o + CScriptSenseWrapperCtrl.HolderOffset + CWinFormsControl.SiteOffset);
		Control control = null;
		if (site != null)
		{
			control = Module1.CWinFormsControlSite_GetControl(site);
		}
		return control;
	}

	/// <summary>
	/// The null test short-circuits before Handle is read. A nonzero result from the Win32 IsWindow
	/// call means the handle still names an existing window.
	/// </summary>
	private unsafe static bool IsLiveWindow(Control control)
	{
		return control != null && Module1.IsWindow((HWND__*)control.Handle) != 0;
	}

	/// <summary>
	/// Returns false both when the option is off and when there is no live editor, so a caller
	/// cannot tell these two cases apart.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetSyntaxHighlightingEnabled(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).SyntaxHighlightingEnabled;
	}

	/// <summary>
	/// When there is no live editor the value is dropped. It is not stored for later use.
	/// </summary>
	internal unsafe static void SetSyntaxHighlightingEnabled(CScriptSenseWrapperCtrl* o, [MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).SyntaxHighlightingEnabled = enabled;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetLineNumbersEnabled(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).LineNumbersEnabled;
	}

	internal unsafe static void SetLineNumbersEnabled(CScriptSenseWrapperCtrl* o, [MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).LineNumbersEnabled = enabled;
		}
	}

	/// <summary>
	/// p is read as a null-terminated UTF-16 string, and the editor's Font property takes that
	/// string.
	/// </summary>
	internal unsafe static void SetFont(CScriptSenseWrapperCtrl* o, char* p)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Font = new string(p);
		}
	}

	/// <summary>
	/// Does the same lookup as GetHostedControl but starts from the base object, so only SiteOffset
	/// applies. A null control passes through the cast. A hosted control of any other type makes
	/// the cast throw InvalidCastException.
	/// </summary>
	internal unsafe static ScriptSenseEditor CWinFormsControl_GetControl(CWinFormsControl* o)
	{
		CWinFormsControlSite* site = *(CWinFormsControlSite**)((byte*)o + CWinFormsControl.SiteOffset);
		Control control = null;
		if (site != null)
		{
			control = Module1.CWinFormsControlSite_GetControl(site);
		}
		return (ScriptSenseEditor)control;
	}

	/// <summary>
	/// The app object is destroyed by calling the CWinApp destructor directly.
	/// </summary>
	internal unsafe static void DestructApp(CScriptSenseWrapperApp* o)
	{
		Module1.CWinApp_Destruct((CWinApp*)o);
	}

	internal unsafe static void COleControlModule_Destruct(COleControlModule* o)
	{
		Module1.CWinApp_Destruct((CWinApp*)o);
	}

	/// <summary>
	/// The module-state write and the AfxEnableControlContainer call run only when the base
	/// initialization returned nonzero. A zero result is returned unchanged and skips both.
	/// </summary>
	internal unsafe static int InitInstance(CScriptSenseWrapperApp* o)
	{
		int initialized = Module1.COleControlModule_InitInstance((COleControlModule*)o);
		if (initialized != 0)
		{
			*(int*)((byte*)AfxGetModuleState() + 152) = 0;
			AfxEnableControlContainer(0);
		}
		return initialized;
	}

	internal unsafe static int ExitInstance(CScriptSenseWrapperApp* o)
	{
		return Module1.COleControlModule_ExitInstance((COleControlModule*)o);
	}

	/// <summary>
	/// Dump, AssertValid and Serialize have empty bodies, so diagnostic and archive calls on the
	/// object have no effect.
	/// </summary>
	internal unsafe static void Dump(CObject* o, CDumpContext* dc)
	{
	}

	internal unsafe static void AssertValid(CObject* o)
	{
	}

	internal unsafe static void Serialize(CObject* o, CArchive* ar)
	{
	}

	internal unsafe static void Delete(void* p)
	{
		delete(p);
	}

	/// <summary>
	/// Frees the GCHandle whose value is stored at byte 4 and then zeroes the slot. A zero slot
	/// would make FromIntPtr throw, so this must run only once for each allocated handle.
	/// </summary>
	internal unsafe static void CControlCreationInfoEx_Destruct(CControlCreationInfoEx* o)
	{
		GCHandle gchandle = GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)o + 4)));
		gchandle.Free();
		*(int*)((byte*)o + 4) = 0;
	}

	internal unsafe static void InitializeControlFactory(CScriptSenseWrapperCtrl.CScriptSenseWrapperCtrlFactory* o)
	{
		Module1.COleObjectFactory_Register((COleObjectFactory*)o);
	}

	internal unsafe static CObject* CreateObject()
	{
		// Allocates raw storage first and then constructs the control in place. If allocation
		// returns null, no constructor runs and the method returns null.
		CScriptSenseWrapperCtrl* block = (CScriptSenseWrapperCtrl*)@new((uint)sizeof(CScriptSenseWrapperCtrl));
		bool constructed = false;
		CScriptSenseWrapperCtrl* control;
		try
		{
			if (block != null)
			{
				control = Module1.ConstructControl(block);
				constructed = true;
			}
			else
			{
				control = null;
				constructed = true;
			}
		}
		finally
		{
			// constructed stays false only if ConstructControl throws. In that case the raw block
			// is released here, so a failed construction does not leak it.
			if (!constructed)
			{
				Module1.Delete(block);
			}
		}
		return (CObject*)control;
	}

	internal unsafe static CRuntimeClass* GetControlBaseRuntimeClass()
	{
		return Module1.COleControl_GetThisClass();
	}

	internal unsafe static AFX_MSGMAP* GetMessageMap(CScriptSenseWrapperCtrl* o)
	{
		return Module1.GetThisMessageMap();
	}

	internal unsafe static uint qb(CScriptSenseWrapperCtrl* o)
	{
		return 1U;
	}

	internal unsafe static uint qf(CScriptSenseWrapperCtrl* o)
	{
		return 1U;
	}

	internal unsafe static uint GetMiscStatus(CScriptSenseWrapperCtrl* o)
	{
		return 131473U;
	}

	internal unsafe static void CWinFormsControl_Destruct(CWinFormsControl* o)
	{
		Module1.CWnd_Destruct((CWnd*)o);
	}

	/// <summary>
	/// Nothing is painted through pdc. The hosted control is only invalidated, so WinForms repaints
	/// it on its own. A null DC skips even that.
	/// </summary>
	internal unsafe static void OnDraw(CScriptSenseWrapperCtrl* o, CDC* pdc, CRect* rcBounds, CRect* rcInvalid)
	{
		if (pdc != null)
		{
			Control control = Module1.GetHostedControl(o);
			if (Module1.IsLiveWindow(control))
			{
				control.Invalidate();
			}
		}
	}

	internal unsafe static void OnResetState(CScriptSenseWrapperCtrl* o)
	{
		Module1.COleControl_OnResetState((COleControl*)o);
	}

	/// <summary>
	/// Window creation goes straight to CWnd_Create with every argument unchanged.
	/// </summary>
	internal unsafe static int Create(CScriptSenseWrapperCtrl* o, char* lpszClassName, char* lpszWindowName, uint dwStyle, tagRECT* rect, CWnd* pParentWnd, uint nID, CCreateContext* pContext)
	{
		return Module1.CWnd_Create((CWnd*)o, lpszClassName, lpszWindowName, dwStyle, rect, pParentWnd, nID, pContext);
	}

	internal unsafe static void HighlightLineAsError(CScriptSenseWrapperCtrl* o, int nLine)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).HighlightLineAsError(nLine);
		}
	}

	internal unsafe static void GoToRequestedDefinition(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).GoToRequestedDefinition();
		}
	}

	/// <summary>
	/// Wraps the live editor in a new service and stores it as the target of the handle already
	/// held in the service slot. The method returns 0 whether or not a service was created.
	/// </summary>
	internal unsafe static int CreateScriptSenseService(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			InLineScriptSenseService inLineScriptSenseService = new InLineScriptSenseService((ScriptSenseEditor)control);
			GCHandle serviceHandle = GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)o + CScriptSenseWrapperCtrl.ServiceSlotOffset)));
			serviceHandle.Target = inLineScriptSenseService;
		}
		return 0;
	}

	internal unsafe static void Copy(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Copy();
		}
	}

	internal unsafe static void Paste(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Paste();
		}
	}

	internal unsafe static void Cut(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Cut();
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CanCopy(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanCopy;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CanPaste(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanPaste;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CanCut(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanCut;
	}

	/// <summary>
	/// Reads the flag and clears it. For example, after the editor sets the flag, the first call
	/// returns true and the next returns false until the editor sets it again.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsFindInNextRequested(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			ScriptSenseEditor editor = (ScriptSenseEditor)control;
			bool isFindInNextRequested = editor.IsFindInNextRequested;
			if (isFindInNextRequested)
			{
				editor.IsFindInNextRequested = false;
			}
			return isFindInNextRequested;
		}
		return false;
	}

	/// <summary>
	/// Uses the same read-and-clear pattern as IsFindInNextRequested, so each go-to-definition
	/// request is reported once.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsGoToDefinitionRequested(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			ScriptSenseEditor editor = (ScriptSenseEditor)control;
			bool isGoToDefinitionRequested = editor.IsGoToDefinitionRequested;
			if (isGoToDefinitionRequested)
			{
				editor.IsGoToDefinitionRequested = false;
			}
			return isGoToDefinitionRequested;
		}
		return false;
	}

	internal unsafe static void Undo(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Undo();
		}
	}

	internal unsafe static void Redo(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Redo();
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CanUndo(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanUndo;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CanRedo(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanRedo;
	}

	internal unsafe static void ShowGoToDlg(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).ShowGoToDlg();
		}
	}

	/// <summary>
	/// action is passed to the editor unchanged. With no live editor the result is false and no
	/// dialog is shown.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ShowFindReplaceDlg(CScriptSenseWrapperCtrl* o, int action)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).ShowFindReplaceDlg(action);
	}

	internal unsafe static void CloseFindReplaceDlgAndResetState(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).CloseFindReplaceDlgAndResetState();
		}
	}

	internal unsafe static void ToggleBookmark(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).ToggleBookmark();
		}
	}

	internal unsafe static void ClearMarks(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).ClearMarks();
		}
	}

	internal unsafe static void Refresh(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Refresh();
		}
	}

	/// <summary>
	/// The base activation runs first and receives only the window pointer. The state, other-window
	/// and minimized arguments are not used. The editor is then refreshed.
	/// </summary>
	internal unsafe static void OnActivate(CScriptSenseWrapperCtrl* o, uint nState, CWnd* pWndOther, int bMinimized)
	{
		Module1.CWnd_OnActivate((CWnd*)o);
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Refresh();
		}
	}

	/// <summary>
	/// Teardown order matters here. The service removes itself while the editor window still
	/// exists, then the window is destroyed. The target is captured as IDisposable before it is
	/// cleared and is disposed only after the slot no longer refers to it. The handle itself stays
	/// allocated. Only a non-null control is checked, not a live window, so this runs even if the
	/// window is already gone. The base OnDestroy always runs last.
	/// </summary>
	internal unsafe static void OnDestroy(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (control != null)
		{
			GCHandle serviceHandle = GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)o + CScriptSenseWrapperCtrl.ServiceSlotOffset)));
			if (serviceHandle.Target != null)
			{
				((InLineScriptSenseService)serviceHandle.Target).RemoveSelf();
			}
			((ScriptSenseEditor)control).NativeDestroyWindow();
			IDisposable disposable = serviceHandle.Target as IDisposable;
			serviceHandle.Target = null;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		Module1.COleControl_OnDestroy((COleControl*)o);
	}

	/// <summary>
	/// Uses the same free-and-zero pattern: the first 32-bit integer at o is taken as a GCHandle,
	/// freed, and then set to zero.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(an* o)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)o));
		handle.Free();
		*(int*)o = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(ah* o)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)o));
		handle.Free();
		*(int*)o = 0;
	}
}
