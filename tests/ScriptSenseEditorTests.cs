/*
 * Drives a ScriptSenseEditor inside a real, shown form. The tests cover clipboard and undo
 * commands, syntax colouring, the line-number and bookmark margin, find, replace and mark through
 * FindReplaceDialog, go-to-line, error lines, go-to-definition and the ScriptSense completion
 * list. xUnit builds a new instance for each test, so each test gets a fresh form and editor, and
 * the static find/replace state is reset first. Margin colours are checked by drawing the margin
 * control into a bitmap. Dispose releases any open dialogs and then the form.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ScriptSenseControl;
using ScriptSenseControlService;
using Xunit;
using Zallelor.Framework.FindReplaceBox;
using static Tests.FindReplaceDialogTests;

namespace Tests
{
    public class ScriptSenseEditorTests : IDisposable
    {
        /// <summary>
        /// Lines, counted from 0, are: comment, Dim, Sub, assignment, End Sub. The lowercase count
        /// and the capitalised Count let the match-case tests tell them apart.
        /// </summary>
        private const string Script = "' Greets\nDim count As Integer\nSub Greet()\n    count = Count + 1\nEnd Sub\n";
        private readonly Form _form = new Form { Size = new Size(500, 300) };
        private readonly ScriptSenseEditor _editor = new ScriptSenseEditor { Dock = DockStyle.Fill };

        public ScriptSenseEditorTests()
        {
            // Clears the static find/replace state first, so earlier tests do not leak into this
            // one.
            ResetState();
            _form.Controls.Add(_editor);
            _form.Show();
            _editor.Text = Script;
            // Lets the shown form handle pending messages before a test starts.
            Application.DoEvents();
        }

        public void Dispose()
        {
            // Find/replace dialogs are separate open forms, not children of _form, so they are
            // released on their own.
            Application.OpenForms.OfType<FindReplaceDialog>().ToList().ForEach(Release);
            _form.Dispose();
        }

        private FindReplaceDialog Dialog(FindReplaceAction action, string search)
        {
            // Opening must succeed and leave exactly one dialog open.
            Assert.True(_editor.ShowFindReplaceDlg((int)action));
            FindReplaceDialog dialog = Application.OpenForms.OfType<FindReplaceDialog>().Single();
            Get<MRUEdit>(dialog, "mruSearch").Text = search;
            return dialog;
        }

        private void Next(FindReplaceDialog dialog)
        {
            Get<Button>(dialog, "btnNext").PerformClick();
        }

        private Control MarginOf()
        {
            // The editor puts its margin into the form as a sibling control, the only control
            // besides the editor.
            return _form.Controls.Cast<Control>().Single(c => c != _editor);
        }

        /// <summary>
        /// The colours the margin shows in the row of the 0-based line, right of x.
        /// </summary>
        private Color[] MarginRow(int line, int x)
        {
            Control margin = MarginOf();
            Bitmap bitmap = new Bitmap(margin.Width, margin.Height);
            margin.DrawToBitmap(bitmap, new Rectangle(0, 0, margin.Width, margin.Height));
            // top is the line's y position; eight pixel rows from top + 2 are sampled across
            // columns x to the right edge, so a single distinct colour means the row is blank.
            int top = _editor.GetPositionFromCharIndex(_editor.GetFirstCharIndexFromLine(line)).Y;
            return Enumerable.Range(x, margin.Width - x).SelectMany(i => Enumerable.Range(top + 2, 8).Select(y => bitmap.GetPixel(i, y))).Distinct().ToArray();
        }

        [Fact]
        public void TextEditingAndTheClipboardCommands()
        {
            // The flag is cleared so the cut below shows that editing sets it again.
            _editor.IsModified = false;
            Assert.False(_editor.CanCopy);
            // The first 8 characters are "' Greets", so cutting them leaves text that starts at
            // its newline.
            _editor.Select(0, 8);
            Assert.True(_editor.CanCopy && _editor.CanCut);
            _editor.Copy();
            _editor.Cut();
            Assert.StartsWith("\nDim", _editor.Text);
            Assert.True(_editor.IsModified);
            Assert.True(_editor.CanPaste);
            _editor.Paste();
            Assert.Equal(Script, _editor.Text);
            _editor.Select(_editor.TextLength, 0);
            _editor.SelectedText = "Rem";
            Assert.True(_editor.CanUndo);
            _editor.Undo();
            Assert.Equal(Script, _editor.Text);
            // Mono's RichTextBox offers the redo but does not carry it out, so only the offer is checked.
            Assert.True(_editor.CanRedo);

            // In read-only mode, Cut and Paste are offered as unavailable and leave the text
            // unchanged.
            _editor.ReadOnly = true;
            _editor.Select(0, 8);
            Assert.False(_editor.CanCut || _editor.CanPaste);
            _editor.Cut();
            _editor.Paste();
            Assert.Equal(Script, _editor.Text);

            // The string Font property takes a family name; the base RichTextBox font shows size
            // 10 and is not the generic monospace face.
            _editor.Font = "Serif";
            Assert.Equal(10, ((RichTextBox)_editor).Font.Size);
            Assert.NotEqual(FontFamily.GenericMonospace.Name, ((RichTextBox)_editor).Font.Name);
        }

        [Fact]
        public void HighlightingColoursKeywordsAndCommentsWhileTheTextChanges()
        {
            // Text inserted after turning colouring on is coloured too: keywords blue, comments
            // green from the quote to the end of the line, other names in ForeColor.
            _editor.SyntaxHighlightingEnabled = true;
            _editor.Select(_editor.TextLength, 0);
            _editor.SelectedText = "Const limit = 3 ' at most\n";
            foreach (var expected in new[] { Tuple.Create("Dim", Color.Blue), Tuple.Create("Const", Color.Blue), Tuple.Create("' at most", Color.Green), Tuple.Create("' Greets", Color.Green), Tuple.Create("count", _editor.ForeColor) })
            {
                _editor.Select(_editor.Text.IndexOf(expected.Item1), expected.Item1.Length);
                Assert.Equal(expected.Item2.ToArgb(), _editor.SelectionColor.ToArgb());
            }
            // Turning colouring off gives every character ForeColor again.
            _editor.SyntaxHighlightingEnabled = false;
            _editor.Select(_editor.Text.IndexOf("Dim"), 3);
            Assert.Equal(_editor.ForeColor.ToArgb(), _editor.SelectionColor.ToArgb());

            // Without line numbers the first row of the margin is one colour; with them, columns
            // from 16 on show a drawn number.
            Assert.Single(MarginRow(0, 0));
            _editor.LineNumbersEnabled = true;
            Assert.True(MarginRow(0, 16).Length > 1);
            _editor.LineNumbersEnabled = false;
            Assert.Single(MarginRow(0, 0));
        }

        [Fact]
        public void FindReplaceAndMarkThroughTheDialogWithEachSearchKind()
        {
            // An action value outside the enum opens no dialog.
            Assert.False(_editor.ShowFindReplaceDlg(99));
            FindReplaceDialog dialog = Dialog(FindReplaceAction.Find, "count");
            Next(dialog);
            Assert.Equal(Script.IndexOf("count"), _editor.SelectionStart);
            // The second match is the assignment's count; without match case, Count would come
            // next.
            Next(dialog);
            Assert.Equal(Script.IndexOf("count ="), _editor.SelectionStart);
            // With match case on, Count is skipped: the search wraps back to the Dim line and then
            // returns to the assignment.
            Click(Get<CheckBox>(dialog, "chkMatchCase"));
            Next(dialog);
            Next(dialog);
            Assert.Equal(Script.IndexOf("count ="), _editor.SelectionStart);

            Get<RadioButton>(dialog, "rbnReplace").PerformClick();
            Get<MRUEdit>(dialog, "mruReplaceWith").Text = "total";
            // In replace mode, Next replaces the selected match; match case still protects Count
            // here.
            Next(dialog);
            Assert.Contains("    total = Count + 1", _editor.Text);
            Click(Get<CheckBox>(dialog, "chkMatchCase"));
            // Replace All without match case changes both spellings and leaves an empty caret
            // right after the last replacement.
            Get<Button>(dialog, "btnAll").PerformClick();
            Assert.Equal(Script.Replace("count", "total").Replace("Count", "total"), _editor.Text);
            Assert.Equal(_editor.Text.LastIndexOf("total") + 5, _editor.SelectionStart);
            Assert.Equal(0, _editor.SelectionLength);

            // With the special search on and its kind left as it is, the pattern works as a
            // regular expression: "total As Integer" becomes "Integer total" through $2 $1.
            Click(Get<CheckBox>(dialog, "chkUseSpecialSearch"));
            Get<MRUEdit>(dialog, "mruSearch").Text = @"(\w+) As (\w+)";
            Get<MRUEdit>(dialog, "mruReplaceWith").Text = "$2 $1";
            Get<Button>(dialog, "btnAll").PerformClick();
            Assert.Contains("Dim Integer total\n", _editor.Text);

            // Kind 1 is a wildcard search, where T?T*L matches "total" without case.
            Get<ComboBox>(dialog, "cboSpecialSearch").SelectedIndex = 1;
            Get<RadioButton>(dialog, "rbnMark").PerformClick();
            Get<MRUEdit>(dialog, "mruSearch").Text = "T?T*L";
            Get<Button>(dialog, "btnAll").PerformClick();
            _editor.Select(_editor.Text.IndexOf("total ="), 5);
            Assert.True(_editor.SelectionFont.Underline);
            // Clear Marks removes the underline that Mark added.
            Get<Button>(dialog, "btnClearMarks").PerformClick();
            Assert.False(_editor.SelectionFont.Underline);
        }

        [Fact]
        public void DirectionWrapSelectionScopeAndTheFindInNextRequest()
        {
            // The matches start at 0, 3, 6 and 9; from the caret at 4, the search down finds 6.
            _editor.Text = "ab ab ab ab";
            _editor.AllDocumentsSearchEnabled = true;
            FindReplaceDialog dialog = Dialog(FindReplaceAction.Find, "ab");
            _editor.Select(4, 0);
            Next(dialog);
            Assert.Equal(6, _editor.SelectionStart);
            Get<RadioButton>(dialog, "rbnUp").PerformClick();
            Next(dialog);
            Assert.Equal(3, _editor.SelectionStart);
            // Going up from 3 finds 0, then wraps to 9.
            Next(dialog);
            Next(dialog);
            Assert.Equal(9, _editor.SelectionStart);

            Get<RadioButton>(dialog, "rbnDown").PerformClick();
            // Look-in entry 0 limits the search to the selection 3..8, which holds the matches at
            // 3 and 6, so a third Next wraps back to 3.
            Get<ComboBox>(dialog, "cboLookIn").SelectedIndex = 0;
            _editor.Select(3, 5);
            Next(dialog);
            Assert.Equal(3, _editor.SelectionStart);
            Next(dialog);
            Next(dialog);
            Assert.Equal(3, _editor.SelectionStart);
            _editor.Select(3, 5);
            Get<RadioButton>(dialog, "rbnReplace").PerformClick();
            Get<MRUEdit>(dialog, "mruReplaceWith").Text = "X";
            // Replace All inside that selection gives "ab X X ab", and the selection shrinks to "X
            // X".
            Get<Button>(dialog, "btnAll").PerformClick();
            Assert.Equal("ab X X ab", _editor.Text);
            Assert.Equal(3, _editor.SelectionLength);
            _editor.Select(2, 0);
            Get<RadioButton>(dialog, "rbnFind").PerformClick();
            // With an empty selection the search starts at caret 2 and finds the last ab at 7.
            Next(dialog);
            Assert.Equal(7, _editor.SelectionStart);

            // With look-in entry 2 and all-documents search on, the third Next, past the last
            // match, requests a search in the next document instead of wrapping.
            Get<ComboBox>(dialog, "cboLookIn").SelectedIndex = 2;
            _editor.Select(0, 0);
            Next(dialog);
            Next(dialog);
            Assert.False(_editor.IsFindInNextRequested);
            Next(dialog);
            Assert.True(_editor.IsFindInNextRequested);

            int resets = 0;
            EventHandler reset = (s, e) => resets++;
            FindReplaceState.ResetStateRequested += reset;
            // Closing hides the dialog and raises ResetStateRequested once; the search history
            // survives and holds "ab" only once.
            _editor.CloseFindReplaceDlgAndResetState();
            FindReplaceState.ResetStateRequested -= reset;
            Assert.False(dialog.Visible);
            Assert.Equal(1, resets);
            Assert.Equal(new object[] { "ab" }, FindReplaceState.SearchTerms.ToArray());
        }

        [Fact]
        public void ReadOnlyTextIsFoundButNotReplaced()
        {
            _editor.ReadOnly = true;
            FindReplaceDialog dialog = Dialog(FindReplaceAction.Replace, "Sub");
            Get<MRUEdit>(dialog, "mruReplaceWith").Text = "Function";
            // Read-only text is still searched: the two Nexts reach the "Sub" in End Sub, and
            // Replace All changes nothing.
            Next(dialog);
            Next(dialog);
            Get<Button>(dialog, "btnAll").PerformClick();
            Assert.Equal(Script, _editor.Text);
            Assert.Equal(Script.LastIndexOf("Sub"), _editor.SelectionStart);
        }

        [Fact]
        public void GoToLineErrorLineDefinitionAndBookmarks()
        {
            // The go-to-line number counts from 1, so 3 lands at the start of the Sub line;
            // non-numeric input leaves the caret where it is.
            Answer(f => { f.Controls.OfType<TextBox>().Single().Text = "3"; ((Button)f.AcceptButton).PerformClick(); }, _editor.ShowGoToDlg);
            Assert.Equal(Script.IndexOf("Sub"), _editor.SelectionStart);
            Answer(f => { f.Controls.OfType<TextBox>().Single().Text = "x"; ((Button)f.AcceptButton).PerformClick(); }, _editor.ShowGoToDlg);
            Assert.Equal(Script.IndexOf("Sub"), _editor.SelectionStart);

            _editor.HighlightLineAsError(2);
            Assert.Equal(Script.IndexOf("Dim"), _editor.SelectionStart);
            _editor.Select(Script.IndexOf("Integer"), 3);
            Assert.Equal(Color.Red.ToArgb(), _editor.SelectionColor.ToArgb());
            _editor.HighlightLineAsError(40);
            Assert.Equal(Script.IndexOf("Integer"), _editor.SelectionStart);

            _editor.Select(Script.IndexOf("Greet()") + 2, 0);
            // F12 only records the request; GoToRequestedDefinition later jumps to Greet's
            // declaration, even though the caret has moved since.
            Press(_editor, Keys.F12);
            Assert.True(_editor.IsGoToDefinitionRequested);
            _editor.Select(0, 0);
            _editor.GoToRequestedDefinition();
            Assert.Equal(Script.IndexOf("Greet()"), _editor.SelectionStart);
            // At position 3 the word is the comment's "Greets", which has no definition, so the
            // caret stays.
            _editor.Select(3, 0);
            Press(_editor, Keys.F12);
            _editor.GoToRequestedDefinition();
            Assert.Equal(3, _editor.SelectionStart);

            _editor.Select(Script.IndexOf("Sub"), 0);
            // Row 2 is the Sub line; a bookmark paints SteelBlue into the margin from x = 4, and a
            // second toggle removes it.
            Assert.Single(MarginRow(2, 4));
            _editor.ToggleBookmark();
            Assert.Contains(Color.SteelBlue.ToArgb(), MarginRow(2, 4).Select(c => c.ToArgb()));
            _editor.ToggleBookmark();
            Assert.Single(MarginRow(2, 4));
        }

        [Fact]
        public void ScriptSenseListsTheKnownNamesAndRemoveSelfDetachesIt()
        {
            // The names come from three places: the comma list (with spaces trimmed), DomText
            // namespace members, and SpecialHeaderBlock constants, along with the script's own
            // Sub.
            ScriptSenseEditor.CsvAttributes = "Gravity, Width";
            _editor.DomText = "Namespace Alpha\r\n    Sub Gather()\r\nEnd Namespace";
            _editor.SpecialHeaderBlock = "Const Goal = 3";
            _editor.Text = Script + "Gr";
            InLineScriptSenseService service = new InLineScriptSenseService(_editor);
            _editor.Select(_editor.TextLength, 0);
            // No list becomes visible while ScriptSenseEnabled is false, even though the service
            // is attached.
            Press(_editor, Keys.Control | Keys.Space);
            Assert.DoesNotContain(_editor.Controls.OfType<ListBox>(), l => l.Visible);

            _editor.ScriptSenseEnabled = true;
            _editor.Text = Script + "G";
            _editor.Select(_editor.TextLength, 0);
            Press(_editor, Keys.Control | Keys.Space);
            ListBox list = _editor.Controls.OfType<ListBox>().Single();
            // For the prefix G the list is sorted and drops Width, Count and the comment word
            // Greets.
            Assert.Equal(new object[] { "Gather", "Goal", "Gravity", "Greet" }, list.Items.Cast<object>());
            Press(_editor, Keys.Escape);
            Assert.False(list.Visible);
            Press(_editor, Keys.Control | Keys.Space);
            // Down moves from the first entry to Goal, and Return replaces the typed G with it.
            Press(_editor, Keys.Down);
            Press(_editor, Keys.Return);
            Assert.EndsWith("\nGoal", _editor.Text);

            // After RemoveSelf, Ctrl+Space leaves no ListBox in the editor at all.
            service.RemoveSelf();
            Press(_editor, Keys.Control | Keys.Space);
            Assert.Empty(_editor.Controls.OfType<ListBox>());
        }
    }
}
