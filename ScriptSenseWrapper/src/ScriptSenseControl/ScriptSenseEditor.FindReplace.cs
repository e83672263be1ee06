using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Zallelor.Framework.FindReplaceBox;

namespace ScriptSenseControl
{
    /// <summary>
    /// Find, replace and mark, answering this editor's Find and Replace dialog from the shared
    /// FindReplaceState.
    /// </summary>
    public partial class ScriptSenseEditor
    {
        private static readonly Color MarkColor = Color.DarkOrange;

        private FindReplaceDialog _findReplaceDialog;
        private readonly ToolTip _notFoundTip = new ToolTip();
        private Regex _markPattern;
        private int _scopeStart;
        private int _scopeLength = -1;
        private int _leftStart;
        private int _leftLength;

        /// <summary>
        /// Shows this editor's dialog for the action; false for a value FindReplaceAction does
        /// not define.
        /// </summary>
        public bool ShowFindReplaceDlg(int action)
        {
            if (!Enum.IsDefined(typeof(FindReplaceAction), action))
            {
                return false;
            }
            FindReplaceState.FindReplaceAction = (FindReplaceAction)action;
            if (_findReplaceDialog == null)
            {
                _findReplaceDialog = new FindReplaceDialog(AllDocumentsSearchEnabled);
                _findReplaceDialog.FindReplaceRequested += OnFindReplaceRequested;
                _findReplaceDialog.ClearMarksRequested += (s, e) => ClearMarks();
            }
            _findReplaceDialog.Initialize(AllDocumentsSearchEnabled);
            _findReplaceDialog.SetLocationToSaved();
            if (!_findReplaceDialog.Visible)
            {
                _findReplaceDialog.Show(this);
            }
            _findReplaceDialog.Activate();
            return true;
        }

        public void CloseFindReplaceDlgAndResetState()
        {
            if (_findReplaceDialog != null)
            {
                _findReplaceDialog.Close();
            }
            FindReplaceState.NotifyResetState();
        }

        public void ClearMarks()
        {
            _markPattern = null;
            Decorate();
        }

        private void OnFindReplaceRequested(object sender, EventArgs e)
        {
            Regex pattern;
            try
            {
                pattern = SearchPattern();
            }
            catch (ArgumentException exception)
            {
                Tell(exception.Message);
                return;
            }

            int start = 0;
            int end = TextLength;
            FindReplaceLookIn lookIn = FindReplaceState.LookIn;
            if (lookIn == FindReplaceLookIn.CurrentSelection)
            {
                // The selection that a search starts from (the whole text when nothing is selected)
                // stays its scope while the matches found in it are selected one by one, that is
                // while the selection is the one the last search left.
                if (_scopeLength < 0 || SelectionStart != _leftStart || SelectionLength != _leftLength || _scopeStart + _scopeLength > TextLength)
                {
                    _scopeStart = SelectionLength > 0 ? SelectionStart : 0;
                    _scopeLength = SelectionLength > 0 ? SelectionLength : TextLength;
                }
                start = _scopeStart;
                end = _scopeStart + _scopeLength;
            }

            bool found;
            bool processAll = FindReplaceState.ShouldProcessAll;
            FindReplaceAction action = FindReplaceState.FindReplaceAction;
            int lengthBefore = TextLength;
            if (action == FindReplaceAction.Mark && processAll)
            {
                _markPattern = pattern;
                Decorate();
                found = Matches(pattern, 0, TextLength).Any();
            }
            else if (action == FindReplaceAction.Replace && processAll)
            {
                found = !ReadOnly && ReplaceAll(pattern, start, end);
            }
            else
            {
                if (action == FindReplaceAction.Replace && !ReadOnly)
                {
                    ReplaceSelection(pattern);
                    end += TextLength - lengthBefore;
                }
                found = FindNext(pattern, start, end, lookIn != FindReplaceLookIn.AllDocuments);
            }
            if (lookIn == FindReplaceLookIn.CurrentSelection)
            {
                _scopeLength += TextLength - lengthBefore;
                _leftStart = SelectionStart;
                _leftLength = SelectionLength;
            }

            if (lookIn == FindReplaceLookIn.AllDocuments && (processAll || !found))
            {
                // Nothing further here: the host goes on in its next document.
                IsFindInNextRequested = true;
            }
            else if (!found)
            {
                Tell(string.Format("\"{0}\" was not found.", FindReplaceState.SearchText));
            }
        }

        private static Regex SearchPattern()
        {
            string text = FindReplaceState.SearchText ?? "";
            string pattern = Regex.Escape(text);
            if (FindReplaceState.UseSpecialSearch)
            {
                pattern = FindReplaceState.SpecialSearch == FindReplaceSpecialSearch.RegularExpressions ? text : pattern.Replace(@"\*", ".*").Replace(@"\?", ".");
            }
            // Match case applies to a plain search only, as the dialog shows.
            bool matchCase = FindReplaceState.MatchCase && !FindReplaceState.UseSpecialSearch;
            return new Regex(pattern, RegexOptions.Multiline | (matchCase ? RegexOptions.None : RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// The non-empty matches in the text from start to end, with their index in the whole text.
        /// </summary>
        private Tuple<int, Match>[] Matches(Regex pattern, int start, int end)
        {
            return pattern.Matches(Text.Substring(start, end - start)).Cast<Match>().Where(m => m.Length > 0).Select(m => Tuple.Create(start + m.Index, m)).ToArray();
        }

        private bool FindNext(Regex pattern, int start, int end, bool wrap)
        {
            Tuple<int, Match>[] matches = Matches(pattern, start, end);
            Tuple<int, Match> found;
            if (FindReplaceState.FindReplaceDirection == FindReplaceDirection.Down)
            {
                found = matches.FirstOrDefault(m => m.Item1 >= SelectionStart + SelectionLength) ?? (wrap ? matches.FirstOrDefault() : null);
            }
            else
            {
                found = matches.LastOrDefault(m => m.Item1 + m.Item2.Length <= SelectionStart) ?? (wrap ? matches.LastOrDefault() : null);
            }
            if (found == null)
            {
                return false;
            }
            Select(found.Item1, found.Item2.Length);
            ScrollToCaret();
            return true;
        }

        private void ReplaceSelection(Regex pattern)
        {
            Match match = pattern.Match(SelectedText);
            if (SelectionLength > 0 && match.Success && match.Index == 0 && match.Length == SelectionLength)
            {
                SelectedText = Replacement(match);
            }
        }

        private bool ReplaceAll(Regex pattern, int start, int end)
        {
            int count = 0;
            int tail = 0;
            string replaced = pattern.Replace(Text.Substring(start, end - start), m =>
            {
                if (m.Length == 0)
                {
                    return m.Value;
                }
                count++;
                tail = end - start - m.Index - m.Length;
                return Replacement(m);
            });
            if (count > 0)
            {
                Select(start, end - start);
                SelectedText = replaced;
                // The replaced selection stays the scope of the next search; elsewhere the caret
                // goes after the last replacement.
                if (FindReplaceState.LookIn == FindReplaceLookIn.CurrentSelection)
                {
                    Select(start, replaced.Length);
                }
                else
                {
                    Select(start + replaced.Length - tail, 0);
                }
            }
            return count > 0;
        }

        /// <summary>
        /// ReplaceText, with a regular expression's substitutions ($1 and the like) when one is used.
        /// </summary>
        private static string Replacement(Match match)
        {
            string replaceText = FindReplaceState.ReplaceText ?? "";
            bool regularExpression = FindReplaceState.UseSpecialSearch && FindReplaceState.SpecialSearch == FindReplaceSpecialSearch.RegularExpressions;
            return regularExpression ? match.Result(replaceText) : replaceText;
        }

        /// <summary>
        /// Tells the user once, in a tip that goes by itself, so nothing waits on an answer.
        /// </summary>
        private void Tell(string message)
        {
            _notFoundTip.Show(message, this, GetPositionFromCharIndex(SelectionStart), 3000);
        }
    }
}
