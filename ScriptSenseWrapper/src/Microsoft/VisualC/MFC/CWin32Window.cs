/*
 * Wraps a raw native window handle so Windows Forms code that expects an IWin32Window owner can
 * read it as an IntPtr.
 */
using System;
using System.Windows.Forms;



namespace Microsoft.VisualC.MFC
{
    public class CWin32Window : System.Windows.Forms.IWin32Window
    {
        unsafe public  CWin32Window(HWND__* hWnd)
        {
            this.m_hWnd = hWnd;
        }

        public virtual unsafe IntPtr Handle
        {
            get
            {
                return (IntPtr)this.m_hWnd;
            }
        }

        unsafe private HWND__* m_hWnd;
    }
}
