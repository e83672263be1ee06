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
	private unsafe static Control GetHostedControl(CScriptSenseWrapperCtrl* o)
	{
		// The hosting site pointer sits at byte offset 548 of the native control object. A null
		// site gives a null control, and every caller treats that as "no editor".
		CWinFormsControlSite* site = *(CWinFormsControlSite**)((byte*)o + 548);
		Control control = null;
		if (site != null)
		{
			control = Module1.nr(site);
		}
		return control;
	}

	private unsafe static bool IsLiveWindow(Control control)
	{
		// Reading Handle creates the window handle if none exists yet. IsWindow then confirms the
		// handle still names a live window. Every wrapper below goes through this check, so calls
		// made before creation or after destruction do nothing.
		return control != null && Module1.IsWindow((HWND__*)(void*)control.Handle) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool os(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		// With no live window, each getter in this class answers false instead of failing.
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).SyntaxHighlightingEnabled;
	}

	internal unsafe static void ot(CScriptSenseWrapperCtrl* o, [MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		Control control = Module1.GetHostedControl(o);
		// Setters are silently dropped while there is no live window; the value is not kept for
		// later.
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).SyntaxHighlightingEnabled = enabled;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ou(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).LineNumbersEnabled;
	}

	internal unsafe static void ov(CScriptSenseWrapperCtrl* o, [MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).LineNumbersEnabled = enabled;
		}
	}

	/// <summary>
	/// p must point to a null-terminated UTF-16 string, because new string(char*) reads up to the
	/// first zero character.
	/// </summary>
	internal unsafe static void ox(CScriptSenseWrapperCtrl* o, char* p)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Font = new string(p);
		}
	}

	/// <summary>
	/// This accessor reads the site at offset 80 and does no liveness check. It returns null when
	/// the site is null.
	/// </summary>
	internal unsafe static ScriptSenseEditor oz(ai* o)
	{
		CWinFormsControlSite* site = *(CWinFormsControlSite**)((byte*)o + 80);
		Control control = null;
		if (site != null)
		{
			control = Module1.nr(site);
		}
		return (ScriptSenseEditor)control;
	}

	internal unsafe static void pd(CScriptSenseWrapperApp* o)
	{
		Module1.vg((CWinApp*)o);
	}

	internal unsafe static void pf(COleControlModule* o)
	{
		Module1.vg((CWinApp*)o);
	}

	internal unsafe static int ph(CScriptSenseWrapperApp* o)
	{
		int num = Module1.vf((COleControlModule*)o);
		int result;
		// The module-state field and the container setting are changed only when the base call
		// returned nonzero. A zero result is passed back without touching either.
		if (num != 0)
		{
			int* ptr = (int*)((byte*)AfxGetModuleState() + 152);
			*ptr = 0;
			AfxEnableControlContainer(0);
			result = num;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	internal unsafe static int pi(CScriptSenseWrapperApp* o)
	{
		return Module1.ve((COleControlModule*)o);
	}

	internal unsafe static void pj(CObject* o, CDumpContext* dc)
	{
	}

	internal unsafe static void pk(CObject* o)
	{
	}

	internal unsafe static void pl(CObject* o, CArchive* ar)
	{
	}

	internal unsafe static void pm(void* p)
	{
		delete(p);
	}

	internal unsafe static void pn(CControlCreationInfoEx* o)
	{
		// The slot at offset 4 holds a GCHandle stored as a 32-bit int. After the handle is freed,
		// the slot is zeroed so no stale handle value stays behind.
		GCHandle gchandle = GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)o + 4)));
		gchandle.Free();
		*(int*)((byte*)o + 4) = 0;
	}

	internal unsafe static void pp(CScriptSenseWrapperCtrl.CScriptSenseWrapperCtrlFactory* o)
	{
		Module1.abu((COleObjectFactory*)o);
	}

	internal unsafe static CObject* pq()
	{
		// 572 bytes are allocated for the native control object. The slots read at offsets 548 and
		// 552 fall inside that block.
		CScriptSenseWrapperCtrl* ptr = (CScriptSenseWrapperCtrl*)@new(572u);
		bool flag = false;
		CScriptSenseWrapperCtrl* ptr2;
		try
		{
			if (ptr != null)
			{
				ptr2 = Module1.qi(ptr);
				flag = true;
			}
			else
			{
				ptr2 = null;
				flag = true;
			}
		}
		finally
		{
			// flag stays false only if qi throws. In that case the raw block is released here, so
			// a failed construction does not leak it.
			if (!flag)
			{
				Module1.pm(ptr);
			}
		}
		return (CObject*)ptr2;
	}

	internal unsafe static CRuntimeClass* pr()
	{
		return Module1.abt();
	}

	internal unsafe static AFX_MSGMAP* pt(CScriptSenseWrapperCtrl* o)
	{
		return Module1.pu();
	}

	internal unsafe static uint qb(CScriptSenseWrapperCtrl* o)
	{
		return 1U;
	}

	internal unsafe static uint qf(CScriptSenseWrapperCtrl* o)
	{
		return 1U;
	}

	internal unsafe static uint qg(CScriptSenseWrapperCtrl* o)
	{
		return 131473U;
	}

	internal unsafe static void qk(ai* o)
	{
		Module1.abx((CWnd*)o);
	}

	internal unsafe static void qm(CScriptSenseWrapperCtrl* o, CDC* pdc, CRect* rcBounds, CRect* rcInvalid)
	{
		// The DC and rectangles are not drawn into. The hosted control is invalidated so it
		// repaints itself. A null DC does nothing.
		if (pdc != null)
		{
			Control control = Module1.GetHostedControl(o);
			if (Module1.IsLiveWindow(control))
			{
				control.Invalidate();
			}
		}
	}

	internal unsafe static void qo(CScriptSenseWrapperCtrl* o)
	{
		Module1.abl((COleControl*)o);
	}

	internal unsafe static int qp(CScriptSenseWrapperCtrl* o, char* lpszClassName, char* lpszWindowName, uint dwStyle, tagRECT* rect, CWnd* pParentWnd, uint nID, CCreateContext* pContext)
	{
		return Module1.abh((CWnd*)o, lpszClassName, lpszWindowName, dwStyle, rect, pParentWnd, nID, pContext);
	}

	internal unsafe static void qr(CScriptSenseWrapperCtrl* o, int nLine)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).HighlightLineAsError(nLine);
		}
	}

	internal unsafe static void qs(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).GoToRequestedDefinition();
		}
	}

	internal unsafe static int qt(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			// The service is stored in an existing GCHandle at offset 552 by replacing its Target.
			// That handle must already be allocated. 0 is returned whether or not a window was
			// live.
			InLineScriptSenseService inLineScriptSenseService = new InLineScriptSenseService((ScriptSenseEditor)control);
			// On a 32-bit layout, the handle value is read back as an int.
			GCHandle serviceHandle = GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)o + 552)));
			serviceHandle.Target = inLineScriptSenseService;
		}
		return 0;
	}

	internal unsafe static void qu(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Copy();
		}
	}

	internal unsafe static void qv(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Paste();
		}
	}

	internal unsafe static void qw(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Cut();
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool qx(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanCopy;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool qy(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanPaste;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool qz(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanCut;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ra(CScriptSenseWrapperCtrl* o)
	{
		bool result;
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			ScriptSenseEditor editor = (ScriptSenseEditor)control;
			// This reads and clears the flag in one call, so each find-next request is reported
			// once. A second poll returns false until the editor raises the flag again.
			bool isFindInNextRequested = editor.IsFindInNextRequested;
			if (isFindInNextRequested)
			{
				editor.IsFindInNextRequested = false;
			}
			result = isFindInNextRequested;
		}
		else
		{
			result = false;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool rb(CScriptSenseWrapperCtrl* o)
	{
		bool result;
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			ScriptSenseEditor editor = (ScriptSenseEditor)control;
			// This is the same read-and-clear rule as find-next. Polling consumes the
			// go-to-definition request.
			bool isGoToDefinitionRequested = editor.IsGoToDefinitionRequested;
			if (isGoToDefinitionRequested)
			{
				editor.IsGoToDefinitionRequested = false;
			}
			result = isGoToDefinitionRequested;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal unsafe static void rc(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Undo();
		}
	}

	internal unsafe static void rd(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Redo();
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool re(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanUndo;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool rf(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).CanRedo;
	}

	internal unsafe static void rg(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).ShowGoToDlg();
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool rh(CScriptSenseWrapperCtrl* o, int action)
	{
		Control control = Module1.GetHostedControl(o);
		// False means either there is no live window or the editor's dialog call returned false.
		return Module1.IsLiveWindow(control) && ((ScriptSenseEditor)control).ShowFindReplaceDlg(action);
	}

	internal unsafe static void ri(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).CloseFindReplaceDlgAndResetState();
		}
	}

	internal unsafe static void rj(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).ToggleBookmark();
		}
	}

	internal unsafe static void rk(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).ClearMarks();
		}
	}

	internal unsafe static void rl(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Refresh();
		}
	}

	internal unsafe static void rn(CScriptSenseWrapperCtrl* o, uint nState, CWnd* pWndOther, int bMinimized)
	{
		// The base activation handling runs first, and the editor is refreshed afterwards.
		Module1.abc((CWnd*)o);
		Control control = Module1.GetHostedControl(o);
		if (Module1.IsLiveWindow(control))
		{
			((ScriptSenseEditor)control).Refresh();
		}
	}

	internal unsafe static void rq(CScriptSenseWrapperCtrl* o)
	{
		Control control = Module1.GetHostedControl(o);
		// Teardown checks only for a non-null control, not a live window, so cleanup still runs
		// after the window is gone.
		if (control != null)
		{
			GCHandle serviceHandle = GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)o + 552)));
			// The service detaches itself before the editor's native window is destroyed.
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
		// The base destroy step always runs last, even when no control was hosted.
		Module1.aba((COleControl*)o);
	}

	[DebuggerStepThrough]
	internal unsafe static void rr(an* o)
	{
		// The slot holds a GCHandle as an int. It is freed and then zeroed, so the old handle
		// value is not left in the slot.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)o));
		handle.Free();
		*(int*)o = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static void rs(ah* o)
	{
		// Same as above: free the handle stored in the slot, then clear the slot.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)o));
		handle.Free();
		*(int*)o = 0;
	}
}
