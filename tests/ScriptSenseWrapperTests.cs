/*
 * Tests drive a native control structure through raw pointers, as a container would. Each test
 * shows a new form, has Module1.CreateControl build the control inside it at 400 by 300, and wraps
 * the pointer in the managed wrapper class. State is checked by reading 32-bit fields at byte
 * offsets from the control pointer, as a window handle or a GCHandle. ResetState, imported from
 * FindReplaceDialogTests, runs before each test, and Dispose releases any find/replace dialogs a
 * test left open.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualC.MFC;
using ScriptSenseControl;
using ScriptSenseControlService;
using Xunit;
using Zallelor.Framework.FindReplaceBox;
using static Tests.FindReplaceDialogTests;
using Wrapper = ScriptSenseWrapper.CScriptSenseWrapperCtrl;

namespace Tests
{
    /// <summary>
    /// The control as a container uses it: made by the start in a window, then driven through
    /// Module1's functions and the managed class's methods.
    /// </summary>
    public unsafe class ScriptSenseWrapperTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own form and control.
        /// </summary>
        private readonly Form _container = new Form();
        private readonly CScriptSenseWrapperCtrl* _control;
        private readonly Wrapper _wrapper;

        /// <summary>
        /// The form is shown before its Handle goes to CreateControl, so the control is created
        /// inside an existing parent window.
        /// </summary>
        public ScriptSenseWrapperTests()
        {
            ResetState();
            _container.Show();
            _control = Module1.CreateControl(_container.Handle, 400, 300);
            _wrapper = new Wrapper(_control);
        }

        public void Dispose()
        {
            // ToList copies OpenForms first, so Release can run on each dialog even if releasing
            // one removes it from the live collection.
            Application.OpenForms.OfType<FindReplaceDialog>().ToList().ForEach(Release);
            _container.Dispose();
        }

        /// <summary>
        /// Adds HolderOffset bytes to the control pointer to reach the holder and asks Module1 for
        /// its editor; after OnDestroy this returns null.
        /// </summary>
        private ScriptSenseEditor Editor
        {
            get { return Module1.CWinFormsControl_GetControl((CWinFormsControl*)((byte*)_control + CScriptSenseWrapperCtrl.HolderOffset)); }
        }

        /// <summary>
        /// Reads the 32-bit value stored at the given offset and turns it back into a GCHandle; its
        /// Target is null once the slot's object has been freed.
        /// </summary>
        private GCHandle Slot(int offset)
        {
            return GCHandle.FromIntPtr(new IntPtr(*(int*)((byte*)_control + offset)));
        }

        [Fact]
        public void CreateMakesTheWindowTheHostedEditorAndTheService()
        {
            // The value at byte offset 32 is the control's window handle: its WinForms parent is
            // the container, and it in turn parents the editor.
            IntPtr window = new IntPtr(*(int*)((byte*)_control + 32));
            Assert.Same(_container, Control.FromHandle(window).Parent);
            Assert.Same(Control.FromHandle(window), Editor.Parent);
            Assert.IsType<InLineScriptSenseService>(Slot(CScriptSenseWrapperCtrl.ServiceSlotOffset).Target);
            // Height and Right reflect the 300 and 400 passed to CreateControl.
            Assert.Equal(300, Editor.Height);
            Assert.Equal(400, Editor.Right);
        }

        [Fact]
        public void SettingsReachTheOneEditorAndReadBack()
        {
            Module1.SetSyntaxHighlightingEnabled(_control, true);
            Module1.SetLineNumbersEnabled(_control, true);
            Assert.True(Module1.GetSyntaxHighlightingEnabled(_control) && Module1.GetLineNumbersEnabled(_control));
            Assert.True(Editor.SyntaxHighlightingEnabled && Editor.LineNumbersEnabled);
            // fixed pins the string and yields the char pointer SetFont takes; the pointer is
            // valid only inside this block.
            fixed (char* font = "Serif")
            {
                Module1.SetFont(_control, font);
            }
            // Only checks that the font moved off the generic monospace family, not which family
            // it became.
            Assert.NotEqual(System.Drawing.FontFamily.GenericMonospace.Name, ((RichTextBox)Editor).Font.Name);

            _wrapper.SetText("Dim x");
            _wrapper.SetIsModified(true);
            _wrapper.SetReadOnly(true);
            _wrapper.SetIsGlobal(true);
            _wrapper.SetBroadcastExternalVariables(true);
            _wrapper.SetAllDocumentsSearchEnabled(true);
            _wrapper.SetScriptSenseEnabled(true);
            _wrapper.SetDisableStatusBarUpdates(true);
            _wrapper.SetDomText("Sub Dom()");
            _wrapper.SetSpecialHeaderBlock("Const Head = 1");
            _wrapper.SetCsvAttributes("A,B");
            Assert.True(_wrapper.GetIsModified() && _wrapper.GetReadOnly() && _wrapper.GetIsGlobal() && _wrapper.GetBroadcastExternalVariables() && _wrapper.GetAllDocumentsSearchEnabled() && _wrapper.GetScriptSenseEnabled() && _wrapper.GetDisableStatusBarUpdates());
            Assert.Equal("Dim x", Editor.Text);
            Assert.Equal("Sub Dom()", Editor.DomText);
            Assert.Equal("Const Head = 1", Editor.SpecialHeaderBlock);
            // CsvAttributes is static, so the value is shared by every editor, not held by this
            // one.
            Assert.Equal("A,B", ScriptSenseEditor.CsvAttributes);
            Editor.Focus();
            // Compares with the editor's own Focused value, so the assertion holds whether or not
            // the focus request succeeded.
            Assert.Equal(Editor.Focused, _wrapper.GetFocused());
            _wrapper.SetDisableStatusBarUpdates(false);
        }

        [Fact]
        public void BeforeTheEditorExistsGettersAnswerFalseAndSettersAreDropped()
        {
            // Raw memory the size of the struct is allocated and constructed, but no window is
            // created, so no editor is attached.
            CScriptSenseWrapperCtrl* bare = Module1.ConstructControl((CScriptSenseWrapperCtrl*)Module1.@new((uint)sizeof(CScriptSenseWrapperCtrl)));
            Wrapper wrapper = new Wrapper(bare);
            Module1.SetSyntaxHighlightingEnabled(bare, true);
            wrapper.SetReadOnly(true);
            wrapper.SetText("x");
            // With no editor, every getter and command query answers false; ShowFindReplaceDlg
            // also returns false.
            Assert.False(Module1.GetSyntaxHighlightingEnabled(bare) || Module1.CanCopy(bare) || Module1.IsFindInNextRequested(bare) || Module1.ShowFindReplaceDlg(bare, 0));
            Assert.False(wrapper.GetReadOnly() || wrapper.GetIsModified() || wrapper.GetFocused());
            // Copy and OnDestroy on the bare control must return without throwing.
            Module1.Copy(bare);
            Module1.OnDestroy(bare);
        }

        [Fact]
        public void CommandsReachTheEditor()
        {
            _wrapper.SetText("Sub Greet()\nEnd Sub\nGreet\n");
            Editor.Select(0, 3);
            Assert.True(Module1.CanCopy(_control) && Module1.CanCut(_control));
            Module1.Copy(_control);
            Module1.Cut(_control);
            Assert.True(Module1.CanPaste(_control));
            Module1.Paste(_control);
            // Copy, cut and paste of the same "Sub" selection leave the text as it was.
            Assert.Equal("Sub Greet()\nEnd Sub\nGreet\n", Editor.Text);
            Editor.Select(Editor.TextLength, 0);
            // Typing "x" at the end creates the undo entry that Undo then removes.
            Editor.SelectedText = "x";
            Assert.True(Module1.CanUndo(_control));
            Module1.Undo(_control);
            Assert.Equal("Sub Greet()\nEnd Sub\nGreet\n", Editor.Text);
            Assert.True(Module1.CanRedo(_control));
            Module1.Redo(_control);

            Module1.HighlightLineAsError(_control, 2);
            Assert.Equal(12, Editor.SelectionStart);
            Answer(f => { f.Controls.OfType<TextBox>().Single().Text = "3"; ((Button)f.AcceptButton).PerformClick(); }, () => Module1.ShowGoToDlg(_control));
            Assert.Equal(20, Editor.SelectionStart);
            Press(Editor, Keys.F12);
            // The request flag is read and cleared in one call: true once, then false.
            Assert.True(Module1.IsGoToDefinitionRequested(_control));
            Assert.False(Module1.IsGoToDefinitionRequested(_control));
            Module1.GoToRequestedDefinition(_control);
            // The caret sits on "Greet" at 20; its definition is the "Greet" in "Sub Greet()", at
            // index 4.
            Assert.Equal(4, Editor.SelectionStart);
            Module1.ToggleBookmark(_control);

            // The Mark action is accepted; an action value the enum does not define, 42, returns
            // false.
            Assert.True(Module1.ShowFindReplaceDlg(_control, (int)FindReplaceAction.Mark));
            Assert.False(Module1.ShowFindReplaceDlg(_control, 42));
            FindReplaceDialog dialog = Application.OpenForms.OfType<FindReplaceDialog>().Single();
            // Get, an imported helper, reaches the dialog's private fields by name; searching
            // "Greet" with the all button underlines each match.
            Get<DevExpress.XtraEditors.MRUEdit>(dialog, "mruSearch").Text = "Greet";
            Get<Button>(dialog, "btnAll").PerformClick();
            // Selects the first "Greet", indices 4 to 8.
            Editor.Select(4, 5);
            Assert.True(Editor.SelectionFont.Underline);
            Module1.ClearMarks(_control);
            Assert.False(Editor.SelectionFont.Underline);
            Editor.IsFindInNextRequested = true;
            // Same read-and-clear behaviour as the definition request.
            Assert.True(Module1.IsFindInNextRequested(_control));
            Assert.False(Module1.IsFindInNextRequested(_control));
            Module1.CloseFindReplaceDlgAndResetState(_control);
            Assert.False(dialog.Visible);

            // Counts Invalidated events: the first three calls bring the count to 2, and the
            // OnDraw given a non-null device context brings it to 3.
            int invalidated = 0;
            Editor.Invalidated += (s, e) => invalidated++;
            Module1.Refresh(_control);
            Module1.OnActivate(_control, 1, null, 0);
            Module1.OnDraw(_control, null, null, null);
            Assert.Equal(2, invalidated);
            // An 8-byte block from @new is passed as a non-null CDC pointer.
            Module1.OnDraw(_control, (CDC*)Module1.@new(8), null, null);
            Assert.Equal(3, invalidated);
        }

        [Fact]
        public void OnDestroyRemovesTheServiceAndTheWindowAndLaterCallsDoNothing()
        {
            // The editor is kept before destruction because the Editor property returns null
            // afterwards.
            ScriptSenseEditor editor = Editor;
            editor.ScriptSenseEnabled = true;
            editor.Text = "Dim Gamma\nG";
            Module1.OnDestroy(_control);
            Assert.Null(Slot(CScriptSenseWrapperCtrl.ServiceSlotOffset).Target);
            Assert.False(editor.IsHandleCreated);
            Assert.Null(Editor);
            // Ctrl+Space on the destroyed editor opens no ListBox, although ScriptSense is enabled
            // and there is text to complete.
            Press(editor, Keys.Control | Keys.Space);
            Assert.Empty(editor.Controls.OfType<ListBox>());

            // Calls after OnDestroy are ignored: getters answer false and the editor text stays
            // "Dim Gamma\nG".
            Module1.SetSyntaxHighlightingEnabled(_control, true);
            _wrapper.SetText("later");
            Assert.False(Module1.GetSyntaxHighlightingEnabled(_control) || _wrapper.GetReadOnly());
            Assert.Equal("Dim Gamma\nG", editor.Text);

            // FreeHandle frees the handle in the slot and writes 0 there; a second call on the
            // zeroed slot throws InvalidOperationException.
            Module1.FreeHandle((ah*)((byte*)_control + CScriptSenseWrapperCtrl.ServiceSlotOffset));
            Assert.Equal(0, *(int*)((byte*)_control + CScriptSenseWrapperCtrl.ServiceSlotOffset));
            Assert.Throws<InvalidOperationException>(() => Module1.FreeHandle((ah*)((byte*)_control + CScriptSenseWrapperCtrl.ServiceSlotOffset)));
            // Each of the three free functions gets a fresh handle in the slot and must zero it;
            // slot - 1 moves back one int, so the destructor finds the handle at byte offset 4 of
            // its structure.
            int* slot = (int*)Module1.@new(8);
            foreach (Action free in new Action[] { () => Module1.FreeHandle((an*)slot), () => Module1.FreeHandle((q*)slot), () => Module1.CControlCreationInfoEx_Destruct((CControlCreationInfoEx*)(slot - 1)) })
            {
                *slot = GCHandle.ToIntPtr(GCHandle.Alloc(new object())).ToInt32();
                free();
                Assert.Equal(0, *slot);
            }
        }

        [Fact]
        public void ModuleAndRegistrationCalls()
        {
            // A 160-byte block serves as the application object.
            CScriptSenseWrapperApp* app = (CScriptSenseWrapperApp*)Module1.@new(160);
            *(int*)((byte*)Module1.AfxGetModuleState() + 152) = 7;
            // The 7 written at byte 152 of the module state reads 0 after InitInstance returns 1;
            // ExitInstance returns 0.
            Assert.Equal(1, Module1.InitInstance(app));
            Assert.Equal(0, *(int*)((byte*)Module1.AfxGetModuleState() + 152));
            Assert.Equal(0, Module1.ExitInstance(app));

            // A 56-byte factory gets a fresh Guid at byte 40; it counts as registered only after
            // InitializePropPageFactory runs.
            var factory = (CScriptSenseWrapperPropPage.CScriptSenseWrapperPropPageFactory*)Module1.@new(56);
            Guid clsid = Guid.NewGuid();
            *(Guid*)((byte*)factory + 40) = clsid;
            Assert.Equal(0, Module1.IsRegistered((COleObjectFactory*)factory));
            Module1.InitializePropPageFactory(factory);
            Assert.Equal(1, Module1.IsRegistered((COleObjectFactory*)factory));
            // UpdatePropPageRegistry with 1 adds the Guid to RegisteredClasses and with 0 removes
            // it; both calls return 1.
            Assert.Equal(1, Module1.UpdatePropPageRegistry(factory, 1));
            Assert.Contains(clsid, Module1.RegisteredClasses);
            Assert.Equal(1, Module1.UpdatePropPageRegistry(factory, 0));
            Assert.DoesNotContain(clsid, Module1.RegisteredClasses);

            Control window = Control.FromHandle(new IntPtr(*(int*)((byte*)_control + 32)));
            // Disable and enable act on the WinForms control behind the handle at offset 32.
            Module1.DisableControlWindow((CWnd*)_control);
            Assert.False(window.Enabled);
            Module1.EnableControlWindow((CWnd*)_control);
            Assert.True(window.Enabled);

            // The map gets a GCHandle to null at byte 4; the first call creates a proxy targeting
            // the control, and a later call returns that same proxy even when given null.
            var map = (msclr.delegate_map.@internal.delegate_proxy_factory*)Module1.@new(8);
            *(int*)((byte*)map + 4) = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
            var proxy = Module1.GetDelegateProxy(map, _control);
            Assert.True(proxy.Target == _control);
            Assert.Same(proxy, Module1.GetDelegateProxy(map, null));

            Assert.Equal(131473u, Module1.GetMiscStatus(_control));
            CDialog* dialog = (CDialog*)Module1.@new(16);
            // ConstructDialog stores the low 16 bits of the value, 70105 & 0xFFFF = 4569, in the
            // first pointer-sized field and the parent pointer in the second.
            Module1.ConstructDialog(dialog, 70105u, (CWnd*)_control);
            Assert.Equal(70105 & 0xFFFF, ((IntPtr*)dialog)[0].ToInt32());
            Assert.True(((IntPtr*)dialog)[1] == (IntPtr)_control);
        }

        [Fact]
        public void Win32WindowGivesItsHandleAsADialogOwner()
        {
            // The wrapper reports the handle it was built from, so it can act as a dialog owner.
            Assert.Equal(_container.Handle, new CWin32Window((HWND__*)_container.Handle).Handle);
        }
    }
}
