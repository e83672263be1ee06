/*
 * Shows a script in a RichTextBox, colours it and draws a margin beside it that shows the error
 * line, bookmarks and line numbers. Decorate is the one step that applies all formatting. It runs
 * when the window is created, on each text change, when highlighting is toggled, when an error
 * line is set and when marks change. It recolours the whole text by moving the selection range by
 * range, then puts back the selection and the Modified flag. F12 stores the word at the caret and
 * sets a flag for the host, which can then call GoToRequestedDefinition. Lines are kept 0-based
 * inside the class, while the public line numbers are 1-based.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ScriptSenseControl
{
    /// <summary>
    /// The script editor: a RichTextBox with syntax highlighting, a margin for line numbers and
    /// bookmarks, go to line, go to definition, and find and replace through the Find and Replace
    /// dialog (ScriptSenseEditor.FindReplace.cs).
    /// </summary>
    public partial class ScriptSenseEditor : RichTextBox
    {
        /// <summary>
        /// Word boundaries keep a keyword inside a longer name from being coloured, so Endless is
        /// left alone, and IgnoreCase lets dim match as well as Dim.
        /// </summary>
        private static readonly Regex Keywords = new Regex(@"\b(?:And|As|Boolean|ByRef|ByVal|Call|Case|Const|Dim|Do|Double|Each|Else|ElseIf|End|Exit|False|For|Function|GoTo|If|In|Integer|Is|Long|Loop|Mod|Namespace|New|Next|Not|Nothing|Object|Or|Private|Public|Select|Set|Single|Step|String|Sub|Then|To|True|Until|Variant|Wend|While)\b", RegexOptions.IgnoreCase);

        // A string literal is matched too, so that an apostrophe inside it does not start a comment.
        private static readonly Regex Comments = new Regex("\"[^\"\\n]*\"|'.*$", RegexOptions.Multiline);

        /// <summary>
        /// A declaration (Sub, Function, Dim, Const) at the start of a line; group 1 is its name.
        /// </summary>
        internal static readonly Regex Declarations = new Regex(@"^[ \t]*(?:(?:Public|Private|Global)[ \t]+)?(?:Sub|Function|Dim|Const)[ \t]+(\w+)", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        /// <summary>
        /// This is created in the constructor and gets the editor's parent in OnParentChanged, so
        /// it is shown only once the editor is placed on a form.
        /// </summary>
        private readonly LineNumberMargin _margin;
        /// <summary>
        /// Holds 0-based line indices as returned by GetLineFromCharIndex, and the margin reads
        /// them when it paints.
        /// </summary>
        private readonly HashSet<int> _bookmarks = new HashSet<int>();
        private bool _syntaxHighlightingEnabled;
        private bool _lineNumbersEnabled;
        /// <summary>
        /// Stops Decorate from being re-entered by any event that its own selection and formatting
        /// changes cause.
        /// </summary>
        private bool _decorating;
        /// <summary>
        /// Holds a 0-based line index, or -1 for no error line; HighlightLineAsError(5) stores 4.
        /// </summary>
        private int _errorLine = -1;
        /// <summary>
        /// This is null until F12 is first pressed, and because a declaration's name is never null,
        /// GoToRequestedDefinition finds nothing before that.
        /// </summary>
        private string _requestedDefinition;

        public ScriptSenseEditor()
        {
            AcceptsTab = true;
            HideSelection = false;
            WordWrap = false;
            // This sets base.Font because the Font property below is hidden by a string-only
            // setter.
            base.Font = new System.Drawing.Font(FontFamily.GenericMonospace, 10);
            _margin = new LineNumberMargin(this);
        }

        public static bool DisableStatusBarUpdates { get; set; }

        /// <summary>
        /// Comma-separated names that ScriptSense offers besides the declared ones.
        /// </summary>
        public static string CsvAttributes { get; set; }

        public bool AllDocumentsSearchEnabled { get; set; }

        public bool BroadcastExternalVariables { get; set; }

        public bool IsGlobal { get; set; }

        public bool ScriptSenseEnabled { get; set; }

        public string DomText { get; set; }

        public string SpecialHeaderBlock { get; set; }

        /// <summary>
        /// The find code only ever sets this to true, when an all-documents search ends in this
        /// editor.
        /// </summary>
        public bool IsFindInNextRequested { get; set; }

        /// <summary>
        /// F12 sets this to true when the caret is on a word and to false when it is not.
        /// </summary>
        public bool IsGoToDefinitionRequested { get; set; }

        /// <summary>
        /// Decorate saves and restores Modified, so recolouring never changes this value.
        /// </summary>
        public bool IsModified
        {
            get { return Modified; }
            set { Modified = value; }
        }

        /// <summary>
        /// The name of a font family; the size and style stay.
        /// </summary>
        public new string Font
        {
            // Only the family changes: setting it to Consolas keeps the current 10-point regular
            // style.
            set { base.Font = new System.Drawing.Font(value, base.Font.Size, base.Font.Style); }
        }

        public bool CanCopy
        {
            get { return SelectionLength > 0; }
        }

        public bool CanCut
        {
            get { return SelectionLength > 0 && !ReadOnly; }
        }

        public new bool CanPaste
        {
            // Pasting needs text on the clipboard as well as a writable editor.
            get { return !ReadOnly && Clipboard.ContainsText(); }
        }

        public new void Cut()
        {
            // This does nothing when the selection is empty or the editor is read-only.
            if (CanCut)
            {
                base.Cut();
            }
        }

        public new void Paste()
        {
            if (CanPaste)
            {
                base.Paste();
            }
        }

        public bool SyntaxHighlightingEnabled
        {
            get { return _syntaxHighlightingEnabled; }
            set
            {
                _syntaxHighlightingEnabled = value;
                // Turning highlighting off also clears the colours, because Decorate first resets
                // the whole text to ForeColor.
                Decorate();
            }
        }

        public bool LineNumbersEnabled
        {
            get { return _lineNumbersEnabled; }
            set
            {
                _lineNumbersEnabled = value;
                // At 16 pixels there is room for the error bar (x 0 to 4) and the bookmark dot (x
                // 4 to 14); the numbers are drawn from x 16, so they need the wider margin.
                _margin.Width = value ? 44 : 16;
                _margin.Invalidate();
            }
        }

        /// <summary>
        /// Marks the 1-based line as the error line and puts the caret on it.
        /// </summary>
        public void HighlightLineAsError(int line)
        {
            // For a line that is 0 or less, or past the end, GoToLine fails and the previous error
            // line is kept.
            if (GoToLine(line))
            {
                _errorLine = line - 1;
                Decorate();
            }
        }

        public void ToggleBookmark()
        {
            int line = GetLineFromCharIndex(SelectionStart);
            // Remove returns false when the line has no bookmark, so a second call on the same
            // line removes it again.
            if (!_bookmarks.Remove(line))
            {
                _bookmarks.Add(line);
            }
            _margin.Invalidate();
        }

        public void ShowGoToDlg()
        {
            // The using block disposes the form together with the text box and buttons it
            // contains.
            using (Form dialog = new Form())
            {
                TextBox lineBox = new TextBox { Location = new Point(12, 12), Width = 150 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(12, 40) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(92, 40) };
                dialog.Text = "Go To Line";
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.ClientSize = new Size(178, 76);
                dialog.Controls.AddRange(new Control[] { lineBox, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                int line;
                // Text that is not a number is ignored; a number that is out of range is handled
                // by GoToLine.
                if (dialog.ShowDialog(this) == DialogResult.OK && int.TryParse(lineBox.Text, out line))
                {
                    GoToLine(line);
                }
            }
        }

        /// <summary>
        /// Puts the caret on the line that declares the word F12 was pressed on.
        /// </summary>
        public void GoToRequestedDefinition()
        {
            // The first declaration in text order wins and case is ignored, so F12 on total finds
            // Dim Total; the caret goes to the name itself, not to the start of its line.
            foreach (Match declaration in Declarations.Matches(Text))
            {
                if (string.Equals(declaration.Groups[1].Value, _requestedDefinition, StringComparison.OrdinalIgnoreCase))
                {
                    Select(declaration.Groups[1].Index, 0);
                    ScrollToCaret();
                    return;
                }
            }
        }

        public void NativeDestroyWindow()
        {
            if (_findReplaceDialog != null)
            {
                // The reference is dropped so that a later ShowFindReplaceDlg builds a new dialog.
                _findReplaceDialog.AppRequestClose = true;
                _findReplaceDialog.Close();
                _findReplaceDialog = null;
            }
            DestroyHandle();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Calling base first raises KeyDown, so subscribers such as the ScriptSense service
            // see the key before the F12 check.
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.F12)
            {
                // The word is taken on both sides of the caret: in Call DoWork(x), with the caret
                // between Do and Work, it is DoWork.
                string text = Text;
                int start = WordStart(SelectionStart);
                int end = SelectionStart;
                while (end < text.Length && IsWordChar(text[end]))
                {
                    end++;
                }
                _requestedDefinition = text.Substring(start, end - start);
                // The word is empty when the caret touches no word character, for example between
                // two spaces.
                IsGoToDefinitionRequested = _requestedDefinition.Length > 0;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Where the word that ends at position starts.
        /// </summary>
        internal int WordStart(int position)
        {
            string text = Text;
            // This scans back over letters, digits and underscores; in foo.bar with the caret at
            // the end it returns the index of b.
            while (position > 0 && IsWordChar(text[position - 1]))
            {
                position--;
            }
            return position;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        private bool GoToLine(int line)
        {
            // The line > 0 test keeps a negative index from reaching GetFirstCharIndexFromLine,
            // which returns -1 for a line past the last one.
            int start = line > 0 ? GetFirstCharIndexFromLine(line - 1) : -1;
            if (start < 0)
            {
                return false;
            }
            Select(start, 0);
            ScrollToCaret();
            return true;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Once the window exists, the text it already holds is coloured.
            Decorate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Every change recolours the whole text, so the cost grows with the text length.
            Decorate();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // The margin docks beside the editor, which fills the rest of its parent.
            _margin.Parent = Parent;
            // Docking works from the back of the z-order, so bringing the editor to the front lets
            // the margin claim its left strip first.
            BringToFront();
        }

        /// <summary>
        /// Colours the whole text again: keywords and comments when highlighting is on, then the
        /// marks and the error line. The selection and the modified flag stay as they were.
        /// </summary>
        private void Decorate()
        {
            if (_decorating)
            {
                return;
            }
            _decorating = true;
            // These are saved because Colour moves the selection and formatting changes can set
            // Modified.
            bool modified = Modified;
            int start = SelectionStart;
            int length = SelectionLength;
            string text = Text;

            // Resetting first removes colours, marks and the error line left by the previous pass.
            Colour(0, TextLength, ForeColor, FontStyle.Regular);
            if (_syntaxHighlightingEnabled)
            {
                foreach (Match keyword in Keywords.Matches(text))
                {
                    Colour(keyword.Index, keyword.Length, Color.Blue, FontStyle.Regular);
                }
                // Comments are coloured after keywords, so a keyword inside a comment ends up
                // green.
                foreach (Match comment in Comments.Matches(text))
                {
                    // Matches that start with a quote are string literals and keep the colour they
                    // already have.
                    if (comment.Value.StartsWith("'"))
                    {
                        Colour(comment.Index, comment.Length, Color.Green, FontStyle.Regular);
                    }
                }
            }
            if (_markPattern != null)
            {
                // These are the marks from Mark All, drawn on top of the highlighting; a
                // zero-length match colours nothing.
                foreach (Match mark in _markPattern.Matches(text))
                {
                    Colour(mark.Index, mark.Length, MarkColor, FontStyle.Underline);
                }
            }
            // This gives -1 when the text has shrunk below the error line, and then no line is
            // coloured.
            int errorStart = _errorLine >= 0 ? GetFirstCharIndexFromLine(_errorLine) : -1;
            if (errorStart >= 0)
            {
                // The line ends at the next line feed, or at the end of the text for the last
                // line.
                int errorEnd = text.IndexOf('\n', errorStart);
                Colour(errorStart, (errorEnd < 0 ? text.Length : errorEnd) - errorStart, Color.Red, FontStyle.Bold);
            }

            Select(start, length);
            Modified = modified;
            _margin.Invalidate();
            _decorating = false;
        }

        private void Colour(int start, int length, Color color, FontStyle style)
        {
            // Formatting goes through the selection, which is why Decorate puts the selection back
            // afterwards.
            Select(start, length);
            SelectionColor = color;
            SelectionFont = new System.Drawing.Font(base.Font, style);
        }

        /// <summary>
        /// The margin beside the editor: a dot for each bookmark, a red bar at the error line and,
        /// when enabled, the line numbers.
        /// </summary>
        private class LineNumberMargin : Control
        {
            /// <summary>
            /// As a nested class, the margin can read the editor's private bookmarks, error line
            /// and line-number flag.
            /// </summary>
            private readonly ScriptSenseEditor _editor;

            public LineNumberMargin(ScriptSenseEditor editor)
            {
                _editor = editor;
                Dock = DockStyle.Left;
                Width = 16;
                BackColor = SystemColors.Control;
                DoubleBuffered = true;
                // Repainting on scroll and on selection change keeps the dots and numbers level
                // with their lines.
                editor.VScroll += (s, e) => Invalidate();
                editor.SelectionChanged += (s, e) => Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // The line count is the line of the last character index plus one.
                int lines = _editor.GetLineFromCharIndex(_editor.TextLength) + 1;
                int lineHeight = ((RichTextBox)_editor).Font.Height;
                for (int line = 0; line < lines; line++)
                {
                    // Y is in editor client coordinates; every line is visited, but only those
                    // that fall within the margin's height are drawn.
                    int y = _editor.GetPositionFromCharIndex(_editor.GetFirstCharIndexFromLine(line)).Y;
                    if (y < -lineHeight || y > Height)
                    {
                        continue;
                    }
                    if (line == _editor._errorLine)
                    {
                        e.Graphics.FillRectangle(Brushes.Red, 0, y, 4, lineHeight);
                    }
                    if (_editor._bookmarks.Contains(line))
                    {
                        // The 10-pixel dot is centred in the line: with a line height of 16 it
                        // starts at y + 3.
                        e.Graphics.FillEllipse(Brushes.SteelBlue, 4, y + (lineHeight - 10) / 2, 10, 10);
                    }
                    if (_editor._lineNumbersEnabled)
                    {
                        e.Graphics.DrawString((line + 1).ToString(), ((RichTextBox)_editor).Font, Brushes.Gray, 16, y);
                    }
                }
            }
        }
    }
}
