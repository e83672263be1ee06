/*
 * Exposes a hosted ScriptSenseEditor WinForms control to a native control through paired get and
 * set methods. Each accessor first calls IsEditorWindowCreated. When the editor has no live
 * window, getters return false and setters do nothing. The editor is reached through m_ctrl, which
 * the constructor points at a holder inside the native object. Some settings are static on
 * ScriptSenseEditor, so they apply to the type and not to this editor alone.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualC.MFC;
using ScriptSenseControl;

namespace ScriptSenseWrapper
{
    internal partial class CScriptSenseWrapperCtrl
    {
        private readonly CWinFormsControl<ScriptSenseEditor> m_ctrl;

        /// <summary>
        /// The managed methods of a native control; m_ctrl reads the same holder as Module1 does.
        /// </summary>
        internal unsafe CScriptSenseWrapperCtrl(global::CScriptSenseWrapperCtrl* native)
        {
            // Casting to byte* first makes HolderOffset count bytes rather than multiples of the
            // native type's size.
            m_ctrl = new CWinFormsControl<ScriptSenseEditor>((CWinFormsControl*)((byte*)native + global::CScriptSenseWrapperCtrl.HolderOffset));
        }

        /// <summary>
        /// IsWindow reports whether the handle still names an existing window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);

        // True once the hosted editor control exists and has a live window handle.
        private bool IsEditorWindowCreated()
        {
            Control control = m_ctrl.GetControl();
            // The null test must come first because the && short-circuits before Handle is read on
            // a missing control. Reading Handle makes WinForms create the handle if it does not
            // yet exist.
            return control != null && IsWindow(control.Handle);
        }

        private ScriptSenseEditor Editor
        {
            // This cast throws if the hosted control is some other Control type. A null control
            // passes through as null.
            get { return (ScriptSenseEditor)m_ctrl.GetControl(); }
        }

        public bool GetAllDocumentsSearchEnabled()
        {
            if (IsEditorWindowCreated())
                return Editor.AllDocumentsSearchEnabled;
            // A caller cannot tell this fallback false from a real false value on the editor.
            return false;
        }

        public void SetAllDocumentsSearchEnabled(bool bSearchAllDocs)
        {
            if (IsEditorWindowCreated())
                Editor.AllDocumentsSearchEnabled = bSearchAllDocs;
        }

        public bool GetIsModified()
        {
            if (IsEditorWindowCreated())
                return Editor.IsModified;
            return false;
        }

        public void SetIsModified(bool isModified)
        {
            if (IsEditorWindowCreated())
                Editor.IsModified = isModified;
        }

        public bool GetFocused()
        {
            // Focused is read on the base Control, so this works without the ScriptSenseEditor
            // cast.
            if (IsEditorWindowCreated())
                return m_ctrl.GetControl().Focused;
            return false;
        }

        public bool GetBroadcastExternalVariables()
        {
            if (IsEditorWindowCreated())
                return Editor.BroadcastExternalVariables;
            return false;
        }

        public void SetBroadcastExternalVariables(bool broadcast)
        {
            if (IsEditorWindowCreated())
                Editor.BroadcastExternalVariables = broadcast;
        }

        public bool GetIsGlobal()
        {
            if (IsEditorWindowCreated())
                return Editor.IsGlobal;
            return false;
        }

        public void SetIsGlobal(bool isGlobal)
        {
            if (IsEditorWindowCreated())
                Editor.IsGlobal = isGlobal;
        }

        /// <summary>
        /// Header, DOM text, CSV attributes and text are write-only here, with no matching getter.
        /// </summary>
        public void SetSpecialHeaderBlock(string headerBlock)
        {
            if (IsEditorWindowCreated())
                Editor.SpecialHeaderBlock = headerBlock;
        }

        public void SetDomText(string domText)
        {
            if (IsEditorWindowCreated())
                Editor.DomText = domText;
        }

        public bool GetDisableStatusBarUpdates()
        {
            // This is a static property, so the live-window check only gates access and does not
            // tie the value to this editor.
            if (IsEditorWindowCreated())
                return ScriptSenseEditor.DisableStatusBarUpdates;
            return false;
        }

        public void SetDisableStatusBarUpdates(bool disable)
        {
            // Setting this static flag affects every ScriptSenseEditor, not only the one this
            // wrapper hosts.
            if (IsEditorWindowCreated())
                ScriptSenseEditor.DisableStatusBarUpdates = disable;
        }

        public void SetCsvAttributes(string csvAttributes)
        {
            if (IsEditorWindowCreated())
                ScriptSenseEditor.CsvAttributes = csvAttributes;
        }

        public void SetText(string text)
        {
            if (IsEditorWindowCreated())
                Editor.Text = text;
        }

        public bool GetReadOnly()
        {
            if (IsEditorWindowCreated())
                return Editor.ReadOnly;
            return false;
        }

        public void SetReadOnly(bool readOnly)
        {
            if (IsEditorWindowCreated())
                Editor.ReadOnly = readOnly;
        }

        public bool GetScriptSenseEnabled()
        {
            if (IsEditorWindowCreated())
                return Editor.ScriptSenseEnabled;
            return false;
        }

        public void SetScriptSenseEnabled(bool enabled)
        {
            if (IsEditorWindowCreated())
                Editor.ScriptSenseEnabled = enabled;
        }
    }
}
