/*
 * Offers name completion in one editor through a ListBox that is added as a child of the editor
 * and starts hidden. Ctrl+Space, when ScriptSense is enabled, builds the choices and shows the
 * list under the caret. While the list is visible, the key handler takes over Enter, Escape, Up
 * and Down. Insert replaces the word before the caret with the chosen name, and RemoveSelf unhooks
 * the key handler and disposes the list.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ScriptSenseControl;

namespace ScriptSenseControlService
{
    /// <summary>
    /// ScriptSense for one editor: Ctrl+Space lists the names declared in the DOM text, the special
    /// header block and the script, and the CsvAttributes, that start with the word before the
    /// caret. Enter or a double click inserts the choice, Escape closes the list.
    /// </summary>
    public class InLineScriptSenseService
    {
        private readonly ScriptSenseEditor _editor;
        private readonly ListBox _list = new ListBox();

        public InLineScriptSenseService(ScriptSenseEditor editor)
        {
            _editor = editor;
            _list.Visible = false;
            _list.TabStop = false;
            _list.Size = new System.Drawing.Size(180, 100);
            _list.DoubleClick += (s, e) => Insert();
            // As a child of the editor, the list is placed in the same coordinates that
            // GetPositionFromCharIndex returns.
            _editor.Controls.Add(_list);
            _editor.KeyDown += OnEditorKeyDown;
        }

        public void RemoveSelf()
        {
            _editor.KeyDown -= OnEditorKeyDown;
            _editor.Controls.Remove(_list);
            _list.Dispose();
        }

        private void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (_list.Visible)
            {
                switch (e.KeyCode)
                {
                    case Keys.Return:
                        Insert();
                        break;
                    case Keys.Escape:
                        _list.Hide();
                        break;
                    case Keys.Down:
                        // The selection is clamped, so Down on the last item stays there and Up on
                        // the first stays there.
                        _list.SelectedIndex = Math.Min(_list.SelectedIndex + 1, _list.Items.Count - 1);
                        break;
                    case Keys.Up:
                        _list.SelectedIndex = Math.Max(_list.SelectedIndex - 1, 0);
                        break;
                    default:
                        // Any other key goes on to the editor and closes the list.
                        _list.Hide();
                        return;
                }
                // SuppressKeyPress keeps the key out of the text, so Enter does not also insert a
                // line break.
                e.Handled = e.SuppressKeyPress = true;
            }
            else if (e.Control && e.KeyCode == Keys.Space && _editor.ScriptSenseEnabled)
            {
                ShowList();
                e.Handled = e.SuppressKeyPress = true;
            }
        }

        private void ShowList()
        {
            int caret = _editor.SelectionStart;
            int start = _editor.WordStart(caret);
            // The prefix is empty when the caret follows a non-word character, and then every name
            // matches.
            string prefix = _editor.Text.Substring(start, caret - start);
            // The line feeds keep the start of each part at the start of a line, so the ^ anchor
            // in Declarations still finds it.
            string declared = _editor.DomText + "\n" + _editor.SpecialHeaderBlock + "\n" + _editor.Text;
            // Empty entries such as the middle one in a,,b are dropped, and duplicates that differ
            // only in case are removed, keeping the first.
            string[] names = ScriptSenseEditor.Declarations.Matches(declared).Cast<Match>()
                .Select(m => m.Groups[1].Value)
                .Concat((ScriptSenseEditor.CsvAttributes ?? "").Split(',').Select(a => a.Trim()))
                .Where(n => n.Length > 0 && n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .ToArray();
            if (names.Length == 0)
            {
                // With no choices the list stays hidden and the key is still consumed.
                return;
            }
            _list.Items.Clear();
            _list.Items.AddRange(names);
            _list.SelectedIndex = 0;
            System.Drawing.Point position = _editor.GetPositionFromCharIndex(caret);
            // The list opens one font line below the caret.
            _list.Location = new System.Drawing.Point(position.X, position.Y + ((RichTextBox)_editor).Font.Height);
            _list.Show();
            _list.BringToFront();
        }

        private void Insert()
        {
            int caret = _editor.SelectionStart;
            int start = _editor.WordStart(caret);
            // This replaces the typed prefix, so Tot becomes the chosen Total.
            _editor.Select(start, caret - start);
            _editor.SelectedText = (string)_list.SelectedItem;
            _list.Hide();
        }
    }
}
