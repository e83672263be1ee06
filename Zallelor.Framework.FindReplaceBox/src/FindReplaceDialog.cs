/*
 * Keeps a Windows Forms find-and-replace dialog in step with the static FindReplaceState in both
 * directions. Each control's change handler writes its value into the shared state, and
 * UpdateToFindReplaceState reads the state back into the controls; it runs during construction and
 * again whenever FindReplaceStateChanged fires. The dialog performs no search itself: Next and All
 * set ShouldProcessAll and raise FindReplaceRequested. A close is normally turned into a hide so
 * the instance can be reused, and the history lists are copied into the shared state on close and
 * reloaded by Initialize.
 */
using System;
using DevExpress.XtraEditors.Repository;
using System.Drawing;

namespace Zallelor.Framework.FindReplaceBox
{
    #region Using Directives
    
    using System.Windows.Forms;

    #endregion

    public partial class FindReplaceDialog : Form
    {
        /// <summary>
        /// No data travels with the event; the options live in FindReplaceState, and
        /// ShouldProcessAll is set just before raising it: false for Next, true for All.
        /// </summary>
        public event EventHandler<EventArgs> FindReplaceRequested;
        /// <summary>
        /// Raised only from the Clear Marks button, which UpdateToFindReplaceState shows only while
        /// Mark is checked.
        /// </summary>
        public event EventHandler<EventArgs> ClearMarksRequested;

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first so the controls exist before Initialize fills them.
        /// The handler is added to a static event, which keeps this form reachable until FormClosed
        /// or Dispose removes it.
        /// </summary>
        public FindReplaceDialog(bool allDocumentsSearchEnabled)
        {
            InitializeComponent();

            this.Initialize(allDocumentsSearchEnabled);
            
            FindReplaceState.FindReplaceStateChanged += this.OnFindReplaceState_FindReplaceStateChanged;
        }

        #endregion

        #region Public Methods
                
        /// <summary>
        /// Uses the saved position if there is one, otherwise the current Location, and stores the
        /// result. Example: DialogLocationX is null and Location.X is 200, so X stays 200 and 200
        /// is saved.
        /// </summary>
        public void SetLocationToSaved()
        {
            Point newLocation = new Point();
            newLocation.X = FindReplaceState.DialogLocationX ?? Location.X;
            newLocation.Y = FindReplaceState.DialogLocationY ?? Location.Y;

            FindReplaceState.DialogLocationX = newLocation.X;
            FindReplaceState.DialogLocationY = newLocation.Y;

            Location = newLocation;
        }

        /// <summary>
        /// Order matters: the history lists load first, and AllDocumentsSearchEnabled is set before
        /// UpdateToFindReplaceState, which reads it to move an AllDocuments choice back to
        /// CurrentDocument. The switch then picks focus; for Replace with search text already
        /// present, focus goes to the replacement box.
        /// </summary>
        public void Initialize(bool allDocumentsSearchEnabled)
        {
            this.LoadMrus();

            this.AllDocumentsSearchEnabled = allDocumentsSearchEnabled;
            this.UpdateToFindReplaceState();

            switch (FindReplaceState.FindReplaceAction)
            {
                case FindReplaceAction.Replace:
                    rbnReplace.Checked = true;

                    if (String.IsNullOrEmpty(mruSearch.Text))
                    {
                        mruSearch.Select();
                    }
                    else
                    {
                        mruReplaceWith.Focus();
                    }

                    break;
                case FindReplaceAction.Find:
                    rbnFind.Checked = true;

                    mruSearch.Select();

                    break;
                case FindReplaceAction.Mark:
                    rbnMark.Checked = true;

                    mruSearch.Select();

                    break;
                case FindReplaceAction.None:
                    rbnFind.Checked = true;

                    mruSearch.Select();

                    break;
            }

            // With the third item gone, only the selection and current-document indices remain, so
            // AllDocumentsText reads empty and its setter appends.
            if (!this.AllDocumentsSearchEnabled)
            {
                cboLookIn.Items.Remove("All Documents");
            }
        }
        #endregion

        #region Event Handlers

        private void OnClearMarks_Click(object sender, EventArgs e)
        {
            if (ClearMarksRequested != null)
            {
                ClearMarksRequested(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Replaces the shared queues with the current list items, in list order, before deciding
        /// whether to hide.
        /// </summary>
        private void OnFindReplaceDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            FindReplaceState.SearchTerms.Clear();
            foreach (object item in this.mruSearch.Properties.Items)
            {
                FindReplaceState.SearchTerms.Enqueue(item.ToString());
            }
                        
            FindReplaceState.ReplaceTerms.Clear();
            foreach (object item in this.mruReplaceWith.Properties.Items)
            {
                FindReplaceState.ReplaceTerms.Enqueue(item.ToString());
            }
            
            // Unless the application asks for a real close (AppRequestClose), cancelling the close
            // and hiding keeps this instance alive for reuse. The history lists are copied into the
            // shared state first, so that LoadMrus can restore them the next time Initialize runs.
            if (!this.AppRequestClose)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        /// <summary>
        /// Runs only on a real close, since a cancelled close leaves the form hidden and still
        /// subscribed.
        /// </summary>
        private void OnFindReplaceDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            FindReplaceState.FindReplaceStateChanged -= this.OnFindReplaceState_FindReplaceStateChanged;
        }

        private void OnFindReplaceDialog_Shown(object sender, EventArgs e)
        {
            if (this.PerformFindOnShow)
            {
                // Lets the caller open the dialog and run Next at once; PerformClick does nothing
                // while the button is disabled, as in Mark or None.
                this.btnNext.PerformClick();
            }
        }

        private void OnAll_Click(object sender, EventArgs e)
        {
            // With no search text the click is ignored without asking anything.
            if (string.IsNullOrEmpty(FindReplaceState.SearchText))
            {
                return;
            }

            // Searching all documents needs a Yes/No confirmation first; No cancels with state
            // unchanged.
            if (FindReplaceState.LookIn == FindReplaceLookIn.AllDocuments)
            {
                DialogResult rslt =
                    MessageBox.Show("This action will replace all matches in the available documents.  Do you wish to continue?", "Continue Replace All?",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1);

                if (rslt == DialogResult.No)
                {
                    return;
                }
            }

            FindReplaceState.ShouldProcessAll = true;
            // The term goes into the history list before handlers run; MaxItemCount limits that
            // list to 25 entries.
            this.mruSearch.Properties.Items.Add(this.mruSearch.Text);
            this.NotifyFindReplaceRequested();
        }

        private void OnSearchTextChanged(object sender, EventArgs e)
        {
            // Updated on every keystroke, so the empty-text guards in Next and All see the latest
            // text.
            FindReplaceState.SearchText = this.mruSearch.Text;
        }

        private void OnFind_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(FindReplaceState.SearchText))
            {
                return;
            }

            FindReplaceState.ShouldProcessAll = false;
            this.mruSearch.Properties.Items.Add(this.mruSearch.Text);
            this.NotifyFindReplaceRequested();
        }

        private void OnFindReplaceState_FindReplaceStateChanged(object sender, EventArgs e)
        {
            // Any change to the shared state, wherever it comes from, re-reads every control.
            this.UpdateToFindReplaceState();
        }

        private void OnFindReplaceDialog_Move(object sender, EventArgs e)
        {
            // Saved on every move so SetLocationToSaved can put a later showing back at the same
            // place.
            FindReplaceState.DialogLocationX = Location.X;
            FindReplaceState.DialogLocationY = Location.Y;
        }

        private void OnReplaceWithTextChanged(object sender, EventArgs e)
        {
            FindReplaceState.ReplaceText = this.mruReplaceWith.Text;
        }

        private void OnDirectionRadioButtons_CheckedChanged(object sender, EventArgs e)
        {
            // Fires for the radio that turns off as well as the one that turns on, so the value is
            // read from rbnDown rather than from sender.
            FindReplaceState.FindReplaceDirection = rbnDown.Checked ? FindReplaceDirection.Down : FindReplaceDirection.Up;
            this.UpdateNextButtonImage();
        }

        private void OnActionRadioButtons_CheckedChanged(object sender, EventArgs e)
        {
            // Reads the radios instead of sender and falls back to None when no action radio is
            // checked.
            FindReplaceState.FindReplaceAction = rbnFind.Checked ? FindReplaceAction.Find : (rbnReplace.Checked ? FindReplaceAction.Replace : (rbnMark.Checked ? FindReplaceAction.Mark : FindReplaceAction.None));
        }

        /// <summary>
        /// Escape closes, which FormClosing normally turns into a hide. Enter on a button is left
        /// to the button; on other controls it runs Next, or All when Next is disabled.
        /// </summary>
        private void OnAllInputControls_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
            if (sender is Button)
            {
                if (sender == btnAll)
                {
                    return;
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                if (btnNext.Enabled)
                {
                    btnNext.PerformClick();
                    return;
                }

                // Example: in Mark mode Next is disabled and All is enabled, so Enter runs All.
                btnAll.PerformClick();
            }
        }

        private void OnLookIn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is cast straight to the enum, so the item order in cboLookIn must match
            // the FindReplaceLookIn numbers.
            FindReplaceState.LookIn = (FindReplaceLookIn)(cboLookIn.SelectedIndex);
        }

        private void cboSpecialSearch_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same rule: the item order must match the FindReplaceSpecialSearch numbers.
            FindReplaceState.SpecialSearch = (FindReplaceSpecialSearch)(cboSpecialSearch.SelectedIndex);
        }

        private void OnChkMatchCase_CheckStateChanged(object sender, EventArgs e)
        {
            FindReplaceState.MatchCase = chkMatchCase.Checked;
        }

        private void OnChkUseSpecialSearch_CheckedChanged(object sender, EventArgs e)
        {
            FindReplaceState.UseSpecialSearch = chkUseSpecialSearch.Checked;
            cboSpecialSearch.Enabled = FindReplaceState.UseSpecialSearch;
            // Special search and match case exclude each other in the UI; the stored MatchCase
            // value is kept while its box is disabled.
            chkMatchCase.Enabled = !FindReplaceState.UseSpecialSearch;
        }

        #endregion

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Also removes the static subscription here, so a form disposed without a real close
            // does not stay subscribed.
            FindReplaceState.FindReplaceStateChanged -= this.OnFindReplaceState_FindReplaceStateChanged;
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        private void NotifyFindReplaceRequested()
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot leave a null to invoke.
            EventHandler<EventArgs> handler = this.FindReplaceRequested;
            if (handler != null) 
            {
                handler(this, EventArgs.Empty);
            }
        }


        private void UpdateNextButtonImage()
        {
            // Sets no direction-specific image; it only clears the designer's Find_Next image, so
            // after the first update the button shows text only.
            btnNext.Image = null;
        }

        private void UpdateToFindReplaceState()
        {
            // Everything is enabled first; each action case below then disables what it does not
            // use, and None disables all controls.
            foreach (Control control in Controls)
            {
                control.Enabled = true;
            }

            // Keeps an unavailable choice out of the state: with the feature off, AllDocuments
            // becomes CurrentDocument.
            if ((!this.AllDocumentsSearchEnabled) && (FindReplaceState.LookIn == FindReplaceLookIn.AllDocuments))
            {
                FindReplaceState.LookIn = FindReplaceLookIn.CurrentDocument;
            }

            switch (FindReplaceState.FindReplaceAction)
            {
                case FindReplaceAction.Find:
                    rbnFind.Checked = true;
                    btnAll.Enabled = false;
                    mruReplaceWith.Enabled = false;
                    break;
                case FindReplaceAction.Replace:
                    rbnReplace.Checked = true;
                    break;
                case FindReplaceAction.Mark:
                    rbnMark.Checked = true;
                    // Mark needs no direction or Next step, and has no replacement text.
                    grpDirection.Enabled = false;
                    btnNext.Enabled = false;
                    mruReplaceWith.Enabled = false; 
                    cboLookIn.Enabled = false;
                    // Mark always works on the current document. Setting the index raises
                    // SelectedIndexChanged, which writes LookIn back into the shared state.
                    cboLookIn.SelectedIndex = (int)FindReplaceLookIn.CurrentDocument;
                    break;
                case FindReplaceAction.None:
                    foreach (Control control in Controls)
                    {
                        control.Enabled = false;
                    }
                    break;
            }

            switch (FindReplaceState.FindReplaceDirection)
            {
                case FindReplaceDirection.Down:
                    rbnDown.Checked = true;
                    break;
                case FindReplaceDirection.Up:
                    rbnUp.Checked = true;
                    break;
            }

            // Setting these raises the controls' change handlers, which write the same values back
            // into the state.
            this.mruSearch.Text = FindReplaceState.SearchText;
            this.mruReplaceWith.Text = FindReplaceState.ReplaceText;
            this.chkMatchCase.Checked = FindReplaceState.MatchCase;
            this.chkUseSpecialSearch.Checked = FindReplaceState.UseSpecialSearch;
            // These lines and btnAll below run after the switch, so they keep None's controls off.
            bool actionChosen = FindReplaceState.FindReplaceAction != FindReplaceAction.None;
            this.cboSpecialSearch.Enabled = actionChosen && FindReplaceState.UseSpecialSearch;
            this.chkMatchCase.Enabled = actionChosen && !FindReplaceState.UseSpecialSearch;

            // Exceptions from setting SelectedIndex, such as an enum value past the last item, are
            // swallowed and the box keeps its previous selection.
            try
            {
                cboLookIn.SelectedIndex = (int)FindReplaceState.LookIn;
                cboSpecialSearch.SelectedIndex = (int)FindReplaceState.SpecialSearch;
            }
            catch (Exception)
            {
            }

            // All stays enabled only for Replace and Mark.
            this.btnAll.Enabled = actionChosen && FindReplaceState.FindReplaceAction != FindReplaceAction.Find;
            this.btnClearMarks.Visible = rbnMark.Checked;

            this.UpdateNextButtonImage();
        }

        private void LoadMrus()
        {
            // Clearing first avoids duplicate entries when Initialize runs again on a reused
            // instance; items come back in queue order.
            this.mruSearch.Properties.Items.Clear();
            foreach (object item in FindReplaceState.SearchTerms)
            {
                this.mruSearch.Properties.Items.Add(item);
            }

            this.mruReplaceWith.Properties.Items.Clear();
            foreach (object item in FindReplaceState.ReplaceTerms)
            {
                this.mruReplaceWith.Properties.Items.Add(item);
            }

        }
        #endregion

        #region Public Properties

        public string CurrentDocumentText
        {
            // Relabels the item by its enum index; the index, not the text, is what LookIn stores.
            get { return cboLookIn.Items[(int)FindReplaceLookIn.CurrentDocument].ToString(); }
            set { cboLookIn.Items[(int)FindReplaceLookIn.CurrentDocument] = value; }
        }

        public string AllDocumentsText
        {
            get { return cboLookIn.Items.Count > (int)FindReplaceLookIn.AllDocuments ? cboLookIn.Items[(int)FindReplaceLookIn.AllDocuments].ToString() : string.Empty; }
            // When the item was removed, the setter appends it as the last item, which lands at
            // the AllDocuments index.
            set { if (cboLookIn.Items.Count > (int)FindReplaceLookIn.AllDocuments) cboLookIn.Items[(int)FindReplaceLookIn.AllDocuments] = value; else cboLookIn.Items.Add(value); }
        }

        /// <summary>
        /// True lets the next close go through instead of being turned into a hide.
        /// </summary>
        public Boolean AppRequestClose { set; get; }

        public Boolean PerformFindOnShow { get; set; }

        /// <summary>
        /// Read by Initialize and UpdateToFindReplaceState; setting it alone neither adds nor
        /// removes the All Documents item.
        /// </summary>
        public Boolean AllDocumentsSearchEnabled { get; set; }

        #endregion
    }
}
