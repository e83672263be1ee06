using System;
using System.Drawing;
using System.Windows.Forms;
using EBasicExtensionUtilities;
using Zallelor.Framework.FindReplaceBox;
using Wrapper = ScriptSenseWrapper.CScriptSenseWrapperCtrl;

namespace ScriptSenseHost
{
    /// <summary>
    /// An example container: it creates the ScriptSense control in its window, turns on syntax
    /// highlighting, line numbers and ScriptSense, sets the DOM text from the extension files in the
    /// folder given on the command line, offers the control's commands in a menu, polls the
    /// control's two requests, and calls OnDestroy when it closes.
    /// </summary>
    internal static unsafe class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Form form = new Form { Text = "ScriptSense", ClientSize = new Size(640, 420) };
            Panel site = new Panel { Dock = DockStyle.Fill };
            MenuStrip menu = new MenuStrip();
            form.Controls.Add(site);
            form.Controls.Add(menu);

            CScriptSenseWrapperCtrl* control = Module1.CreateControl(site.Handle, site.ClientSize.Width, site.ClientSize.Height);
            Control window = Control.FromHandle(new IntPtr(*(int*)((byte*)control + 32)));
            site.Resize += (s, e) => window.Size = site.ClientSize;
            Wrapper wrapper = new Wrapper(control);
            Module1.SetSyntaxHighlightingEnabled(control, true);
            Module1.SetLineNumbersEnabled(control, true);
            wrapper.SetScriptSenseEnabled(true);
            if (args.Length > 0)
            {
                wrapper.SetDomText(NamespaceHelper.GetDomText("*.ebn", args[0], true));
            }

            ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
            edit.DropDownItems.Add("Cu&t", null, (s, e) => Module1.Cut(control));
            edit.DropDownItems.Add("&Copy", null, (s, e) => Module1.Copy(control));
            edit.DropDownItems.Add("&Paste", null, (s, e) => Module1.Paste(control));
            edit.DropDownItems.Add("&Undo", null, (s, e) => Module1.Undo(control));
            edit.DropDownItems.Add("&Redo", null, (s, e) => Module1.Redo(control));
            edit.DropDownOpening += (s, e) =>
            {
                edit.DropDownItems[0].Enabled = Module1.CanCut(control);
                edit.DropDownItems[1].Enabled = Module1.CanCopy(control);
                edit.DropDownItems[2].Enabled = Module1.CanPaste(control);
                edit.DropDownItems[3].Enabled = Module1.CanUndo(control);
                edit.DropDownItems[4].Enabled = Module1.CanRedo(control);
            };
            ToolStripMenuItem search = new ToolStripMenuItem("&Search");
            search.DropDownItems.Add("&Find...", null, (s, e) => Module1.ShowFindReplaceDlg(control, (int)FindReplaceAction.Find));
            search.DropDownItems.Add("&Replace...", null, (s, e) => Module1.ShowFindReplaceDlg(control, (int)FindReplaceAction.Replace));
            search.DropDownItems.Add("&Mark...", null, (s, e) => Module1.ShowFindReplaceDlg(control, (int)FindReplaceAction.Mark));
            search.DropDownItems.Add("C&lear Marks", null, (s, e) => Module1.ClearMarks(control));
            search.DropDownItems.Add("&Go To...", null, (s, e) => Module1.ShowGoToDlg(control));
            search.DropDownItems.Add("Toggle &Bookmark", null, (s, e) => Module1.ToggleBookmark(control));
            menu.Items.Add(edit);
            menu.Items.Add(search);

            // The control raises its requests as flags; the container polls them. With one
            // document there is no next one to search in.
            Timer poll = new Timer { Interval = 200 };
            poll.Tick += (s, e) =>
            {
                if (Module1.IsGoToDefinitionRequested(control))
                {
                    Module1.GoToRequestedDefinition(control);
                }
                Module1.IsFindInNextRequested(control);
            };
            poll.Start();
            form.FormClosed += (s, e) => Module1.OnDestroy(control);
            Application.Run(form);
        }
    }
}
