/*
 * Drives FindReplaceDialog through its named child controls and checks both the controls and the
 * static FindReplaceState they read and write. Each test starts from ResetState and opens dialogs
 * through Open, which counts the events each dialog raises. It then acts by PerformClick, by
 * setting Text or SelectedIndex, or by Press and Click, which call the protected handlers. Because
 * FindReplaceState is shared, the assembly attribute turns off parallel runs that would let one
 * test's dialogs change another's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;
using Zallelor.Framework.FindReplaceBox;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives the real dialog: text typed into its boxes, clicks, key presses on its controls.
    /// </summary>
    public class FindReplaceDialogTests : IDisposable
    {
        /// <summary>
        /// Every dialog a test opens, including one built without Open, so Dispose can give each a
        /// final close.
        /// </summary>
        private readonly List<FindReplaceDialog> _dialogs = new List<FindReplaceDialog>();
        /// <summary>
        /// Counts of FindReplaceRequested and ClearMarksRequested events; xUnit makes a new
        /// instance for each test, so both start at zero in every test.
        /// </summary>
        private int _requests;
        private int _clearMarks;

        public FindReplaceDialogTests()
        {
            ResetState();
        }

        /// <summary>
        /// Puts every FindReplaceState member the tests set back to its start: empty histories,
        /// Find, Down, the current document, no special search, empty texts, no process-all flag
        /// and no saved location.
        /// </summary>
        internal static void ResetState()
        {
            FindReplaceState.SearchTerms.Clear();
            FindReplaceState.ReplaceTerms.Clear();
            FindReplaceState.FindReplaceAction = FindReplaceAction.Find;
            FindReplaceState.FindReplaceDirection = FindReplaceDirection.Down;
            FindReplaceState.LookIn = FindReplaceLookIn.CurrentDocument;
            FindReplaceState.MatchCase = false;
            FindReplaceState.UseSpecialSearch = false;
            FindReplaceState.SpecialSearch = FindReplaceSpecialSearch.RegularExpressions;
            FindReplaceState.SearchText = "";
            FindReplaceState.ReplaceText = "";
            FindReplaceState.ShouldProcessAll = false;
            FindReplaceState.DialogLocationX = null;
            FindReplaceState.DialogLocationY = null;
        }

        public void Dispose()
        {
            // xUnit calls this after each test; a dialog left open would keep following
            // FindReplaceState into the next test.
            _dialogs.ForEach(Release);
        }

        /// <summary>
        /// A final close (as at shutdown) unhooks the dialog from the shared state.
        /// </summary>
        internal static void Release(FindReplaceDialog dialog)
        {
            // Without this flag Close only hides and keeps the dialog, as
            // CloseAndEscapeHideTheDialogSavingHistoriesAndPosition checks, so it is set first to
            // get the final, disposing close.
            dialog.AppRequestClose = true;
            dialog.Close();
            dialog.Dispose();
        }

        /// <summary>
        /// Both counters are hooked before Initialize and Show, so an event raised while the dialog
        /// opens is counted; DoEvents lets the messages that Show queues be handled before the test
        /// reads controls.
        /// </summary>
        private FindReplaceDialog Open(bool allDocuments)
        {
            FindReplaceDialog dialog = new FindReplaceDialog(allDocuments);
            dialog.FindReplaceRequested += (s, e) => _requests++;
            dialog.ClearMarksRequested += (s, e) => _clearMarks++;
            dialog.Initialize(allDocuments);
            dialog.SetLocationToSaved();
            dialog.Show();
            Application.DoEvents();
            _dialogs.Add(dialog);
            return dialog;
        }

        /// <summary>
        /// Controls.Find with true also searches nested controls such as those in group boxes, and
        /// Single throws when the name matches no control or several, so a renamed control fails
        /// the test at once.
        /// </summary>
        internal static T Get<T>(Form dialog, string name) where T : Control
        {
            return (T)dialog.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Calls the protected OnKeyDown by reflection instead of sending a key message; Invoke
        /// dispatches virtually, so an override such as MRUEdit's, which remembers the term on
        /// Return, runs too.
        /// </summary>
        internal static void Press(Control control, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        /// <summary>
        /// Calls the protected OnClick the same way; for a CheckBox with AutoCheck on, OnClick
        /// toggles Checked, which is how the options test ticks its boxes.
        /// </summary>
        internal static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// The box's stored terms as strings, in stored order, which the stub keeps oldest first.
        /// </summary>
        private static string[] History(FindReplaceDialog dialog, string name)
        {
            return Get<MRUEdit>(dialog, name).Properties.Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        [Fact]
        public void OpenShowsTheSharedState()
        {
            FindReplaceState.FindReplaceAction = FindReplaceAction.Replace;
            FindReplaceState.FindReplaceDirection = FindReplaceDirection.Up;
            FindReplaceState.SearchText = "Sub";
            FindReplaceState.ReplaceText = "Function";
            FindReplaceState.MatchCase = true;
            FindReplaceState.LookIn = FindReplaceLookIn.AllDocuments;
            FindReplaceState.SearchTerms.Enqueue("older");
            FindReplaceState.SearchTerms.Enqueue("newer");
            FindReplaceState.ReplaceTerms.Enqueue("Function");

            FindReplaceDialog dialog = Open(true);
            Assert.True(Get<RadioButton>(dialog, "rbnReplace").Checked);
            Assert.True(Get<RadioButton>(dialog, "rbnUp").Checked);
            Assert.Equal("Sub", Get<MRUEdit>(dialog, "mruSearch").Text);
            Assert.Equal("Function", Get<MRUEdit>(dialog, "mruReplaceWith").Text);
            Assert.True(Get<CheckBox>(dialog, "chkMatchCase").Checked);
            Assert.Equal("All Documents", Get<ComboBox>(dialog, "cboLookIn").Text);
            Assert.Equal(new[] { "older", "newer" }, History(dialog, "mruSearch"));
            Assert.Equal(new[] { "Function" }, History(dialog, "mruReplaceWith"));
            Assert.True(Get<Button>(dialog, "btnAll").Enabled);
            Assert.False(Get<Button>(dialog, "btnClearMarks").Visible);

            FindReplaceDialog withoutAll = Open(false);
            // A dialog opened without all documents offers two entries, and opening it moved the
            // shared LookIn from AllDocuments to CurrentDocument.
            Assert.Equal(2, Get<ComboBox>(withoutAll, "cboLookIn").Items.Count);
            Assert.Equal(FindReplaceLookIn.CurrentDocument, FindReplaceState.LookIn);
            Assert.Equal("Current Document", Get<ComboBox>(withoutAll, "cboLookIn").Text);
            Assert.Equal("", withoutAll.AllDocumentsText);
            withoutAll.AllDocumentsText = "Open Scripts";
            Assert.Equal("Open Scripts", withoutAll.AllDocumentsText);
            withoutAll.CurrentDocumentText = "This Script";
            Assert.Equal("This Script", Get<ComboBox>(withoutAll, "cboLookIn").Items[1]);
        }

        [Fact]
        public void NextRequestsOneSearchAndKeepsTheTermInTheHistory()
        {
            FindReplaceDialog dialog = Open(true);
            // The search box is still empty, so Next raises no request.
            Get<Button>(dialog, "btnNext").PerformClick();
            Assert.Equal(0, _requests);

            MRUEdit search = Get<MRUEdit>(dialog, "mruSearch");
            search.Text = "alpha";
            // Set beforehand so the assertions show that Next clears it.
            FindReplaceState.ShouldProcessAll = true;
            Get<Button>(dialog, "btnNext").PerformClick();
            Assert.Equal("alpha", FindReplaceState.SearchText);
            Assert.False(FindReplaceState.ShouldProcessAll);
            Assert.Equal(1, _requests);

            // Each Return in the search box requests a search; adding alpha again keeps it once,
            // now as the newest term.
            search.Text = "beta";
            Press(search, Keys.Return);
            search.Text = "alpha";
            Press(search, Keys.Return);
            Assert.Equal(3, _requests);
            Assert.Equal(new[] { "beta", "alpha" }, History(dialog, "mruSearch"));
        }

        [Fact]
        public void AllRequestsEveryMatchAndAsksFirstForAllDocuments()
        {
            FindReplaceState.FindReplaceAction = FindReplaceAction.Replace;
            FindReplaceDialog dialog = Open(true);
            Get<MRUEdit>(dialog, "mruSearch").Text = "x";
            Get<Button>(dialog, "btnAll").PerformClick();
            Assert.True(FindReplaceState.ShouldProcessAll);
            Assert.Equal(1, _requests);

            FindReplaceState.ShouldProcessAll = false;
            // The Look In entries are Current Selection, Current Document and All Documents, at
            // indices 0, 1 and 2.
            Get<ComboBox>(dialog, "cboLookIn").SelectedIndex = 2;
            Assert.Equal(FindReplaceLookIn.AllDocuments, FindReplaceState.LookIn);
            // Over all documents All first asks a question; No leaves the flag clear and raises
            // nothing, while Yes sets it and raises the second request.
            string asked = Answer(f => f.DialogResult = DialogResult.No, () => Get<Button>(dialog, "btnAll").PerformClick());
            Assert.Equal("Continue Replace All?", asked);
            Assert.False(FindReplaceState.ShouldProcessAll);
            Assert.Equal(1, _requests);

            Answer(f => f.DialogResult = DialogResult.Yes, () => Get<Button>(dialog, "btnAll").PerformClick());
            Assert.True(FindReplaceState.ShouldProcessAll);
            Assert.Equal(2, _requests);
        }

        /// <summary>
        /// Runs action, answering the modal form it opens with answer; gives the form's title.
        /// </summary>
        internal static string Answer(Action<Form> answer, Action action)
        {
            string title = null;
            Timer timer = new Timer { Interval = 100 };
            // A modal form runs its own message loop on this thread, and that loop still
            // dispatches this timer's ticks, so the tick can answer the form while action is
            // blocked in it. The timer stops first so the form is answered once, and setting
            // DialogResult on a modal form closes it.
            timer.Tick += (s, e) =>
            {
                Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (modal != null)
                {
                    timer.Stop();
                    title = modal.Text;
                    answer(modal);
                }
            };
            timer.Start();
            action();
            timer.Dispose();
            return title;
        }

        [Fact]
        public void ReturnRunsAllWhenNextIsDisabled()
        {
            FindReplaceDialog dialog = Open(true);
            Get<MRUEdit>(dialog, "mruSearch").Text = "x";
            // Mark disables Next, so Return in the search box runs All instead.
            Get<RadioButton>(dialog, "rbnMark").PerformClick();
            Press(Get<MRUEdit>(dialog, "mruSearch"), Keys.Return);
            Assert.True(FindReplaceState.ShouldProcessAll);
            Assert.Equal(1, _requests);
            Press(Get<Button>(dialog, "btnAll"), Keys.Return);
            Assert.Equal(1, _requests);
        }

        [Fact]
        public void MarkDisablesDirectionNextReplaceAndLookInAndClearMarksIsRequested()
        {
            // AllDocuments is saved first to show that choosing Mark moves the shared LookIn back
            // to CurrentDocument.
            FindReplaceState.LookIn = FindReplaceLookIn.AllDocuments;
            FindReplaceDialog dialog = Open(true);
            Get<RadioButton>(dialog, "rbnMark").PerformClick();
            Assert.Equal(FindReplaceAction.Mark, FindReplaceState.FindReplaceAction);
            Assert.False(Get<GroupBox>(dialog, "grpDirection").Enabled);
            Assert.False(Get<Button>(dialog, "btnNext").Enabled);
            Assert.False(Get<MRUEdit>(dialog, "mruReplaceWith").Enabled);
            Assert.False(Get<ComboBox>(dialog, "cboLookIn").Enabled);
            Assert.Equal(FindReplaceLookIn.CurrentDocument, FindReplaceState.LookIn);
            Assert.True(Get<Button>(dialog, "btnClearMarks").Visible);

            // Clear Marks raises ClearMarksRequested and no FindReplaceRequested.
            Get<Button>(dialog, "btnClearMarks").PerformClick();
            Assert.Equal(1, _clearMarks);
            Assert.Equal(0, _requests);

            Get<RadioButton>(dialog, "rbnFind").PerformClick();
            Assert.True(Get<Button>(dialog, "btnNext").Enabled);
            Assert.False(Get<Button>(dialog, "btnAll").Enabled);
            Assert.False(Get<MRUEdit>(dialog, "mruReplaceWith").Enabled);
        }

        [Fact]
        public void OptionsWriteTheSharedState()
        {
            FindReplaceState.FindReplaceAction = FindReplaceAction.Replace;
            FindReplaceDialog dialog = Open(true);
            Get<RadioButton>(dialog, "rbnUp").PerformClick();
            Assert.Equal(FindReplaceDirection.Up, FindReplaceState.FindReplaceDirection);
            Click(Get<CheckBox>(dialog, "chkMatchCase"));
            Assert.True(FindReplaceState.MatchCase);
            // Turning special search on disables Match Case and enables the special search list,
            // whose index 1 is Wildcards.
            Click(Get<CheckBox>(dialog, "chkUseSpecialSearch"));
            Assert.True(FindReplaceState.UseSpecialSearch);
            Assert.False(Get<CheckBox>(dialog, "chkMatchCase").Enabled);
            Assert.True(Get<ComboBox>(dialog, "cboSpecialSearch").Enabled);
            Get<ComboBox>(dialog, "cboSpecialSearch").SelectedIndex = 1;
            Assert.Equal(FindReplaceSpecialSearch.Wildcards, FindReplaceState.SpecialSearch);
            Click(Get<CheckBox>(dialog, "chkUseSpecialSearch"));
            Assert.True(Get<CheckBox>(dialog, "chkMatchCase").Enabled);
            Get<ComboBox>(dialog, "cboLookIn").SelectedIndex = 0;
            Assert.Equal(FindReplaceLookIn.CurrentSelection, FindReplaceState.LookIn);
            // Typing into the replace box updates ReplaceText at once, without Return.
            Get<MRUEdit>(dialog, "mruReplaceWith").Text = "beta";
            Assert.Equal("beta", FindReplaceState.ReplaceText);
        }

        [Fact]
        public void CloseAndEscapeHideTheDialogSavingHistoriesAndPosition()
        {
            FindReplaceState.FindReplaceAction = FindReplaceAction.Replace;
            FindReplaceDialog dialog = Open(true);
            foreach (string term in new[] { "one", "two", "three" })
            {
                Get<MRUEdit>(dialog, "mruSearch").Properties.Items.Add(term);
            }
            Get<MRUEdit>(dialog, "mruReplaceWith").Text = "uno";
            Press(Get<MRUEdit>(dialog, "mruReplaceWith"), Keys.Return);
            // DoEvents lets the move be handled before the dialog closes and its position is
            // saved.
            dialog.Location = new System.Drawing.Point(120, 90);
            Application.DoEvents();
            // A plain Close only hides the dialog and keeps it, yet saves both histories and the
            // position to FindReplaceState.
            dialog.Close();
            Assert.False(dialog.Visible);
            Assert.False(dialog.IsDisposed);
            Assert.Equal(new object[] { "one", "two", "three" }, FindReplaceState.SearchTerms.ToArray());
            Assert.Equal(new object[] { "uno" }, FindReplaceState.ReplaceTerms.ToArray());
            Assert.Equal(120, FindReplaceState.DialogLocationX);
            Assert.Equal(90, FindReplaceState.DialogLocationY);

            // Reopening the hidden dialog the way Open does restores the saved position and search
            // history.
            dialog.Initialize(true);
            dialog.SetLocationToSaved();
            dialog.Show();
            Application.DoEvents();
            Assert.Equal(new System.Drawing.Point(120, 90), dialog.Location);
            Assert.Equal(new[] { "one", "two", "three" }, History(dialog, "mruSearch"));
            Press(Get<MRUEdit>(dialog, "mruReplaceWith"), Keys.Escape);
            Assert.False(dialog.Visible);
            Assert.Equal(new[] { "one", "two", "three" }, History(Open(true), "mruSearch"));
        }

        [Fact]
        public void AnApplicationRequestedCloseSavesHistoriesClosesAndStopsFollowingTheState()
        {
            FindReplaceDialog dialog = Open(true);
            MRUEdit search = Get<MRUEdit>(dialog, "mruSearch");
            search.Properties.Items.Add("kept");
            // With AppRequestClose set, Close disposes the dialog and saves its history, and the
            // box no longer follows later changes to SearchText.
            dialog.AppRequestClose = true;
            dialog.Close();
            Assert.True(dialog.IsDisposed);
            Assert.Equal(new object[] { "kept" }, FindReplaceState.SearchTerms.ToArray());
            FindReplaceState.SearchText = "later";
            Assert.Equal("", search.Text);
        }

        [Fact]
        public void StateChangedElsewhereRefreshesEveryOpenDialogAndFindOnShowSearches()
        {
            FindReplaceDialog first = Open(true);
            FindReplaceDialog second = Open(true);
            FindReplaceState.SearchText = "gamma";
            FindReplaceState.FindReplaceAction = FindReplaceAction.Mark;
            foreach (FindReplaceDialog dialog in new[] { first, second })
            {
                Assert.Equal("gamma", Get<MRUEdit>(dialog, "mruSearch").Text);
                Assert.True(Get<RadioButton>(dialog, "rbnMark").Checked);
            }

            FindReplaceState.FindReplaceAction = FindReplaceAction.Find;
            // Built without Open, so neither Initialize nor SetLocationToSaved runs; with
            // PerformFindOnShow, Show alone raises one request and puts the current SearchText,
            // gamma, into its history.
            FindReplaceDialog third = new FindReplaceDialog(true);
            third.FindReplaceRequested += (s, e) => _requests++;
            third.PerformFindOnShow = true;
            _dialogs.Add(third);
            third.Show();
            Application.DoEvents();
            Assert.Equal(1, _requests);
            Assert.Equal(new[] { "gamma" }, History(third, "mruSearch"));
        }
    }
}
