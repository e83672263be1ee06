namespace Zallelor.Framework.FindReplaceBox
{
    partial class FindReplaceDialog
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindReplaceDialog));
            this.rbnUp = new System.Windows.Forms.RadioButton();
            this.rbnDown = new System.Windows.Forms.RadioButton();
            this.grpDirection = new System.Windows.Forms.GroupBox();
            this.btnAll = new System.Windows.Forms.Button();
            this.cboLookIn = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.grpAction = new System.Windows.Forms.GroupBox();
            this.rbnMark = new System.Windows.Forms.RadioButton();
            this.rbnReplace = new System.Windows.Forms.RadioButton();
            this.rbnFind = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.mruSearch = new DevExpress.XtraEditors.MRUEdit();
            this.mruReplaceWith = new DevExpress.XtraEditors.MRUEdit();
            this.chkUseSpecialSearch = new System.Windows.Forms.CheckBox();
            this.cboSpecialSearch = new System.Windows.Forms.ComboBox();
            this.chkMatchCase = new System.Windows.Forms.CheckBox();
            this.btnClearMarks = new System.Windows.Forms.Button();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.btnNext = new System.Windows.Forms.Button();
            this.grpDirection.SuspendLayout();
            this.grpAction.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mruSearch.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mruReplaceWith.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // rbnUp
            // 
            this.rbnUp.AutoSize = true;
            this.rbnUp.Location = new System.Drawing.Point(12, 19);
            this.rbnUp.Name = "rbnUp";
            this.rbnUp.Size = new System.Drawing.Size(39, 17);
            this.rbnUp.TabIndex = 1;
            this.rbnUp.Text = "U&p";
            this.rbnUp.UseVisualStyleBackColor = true;
            this.rbnUp.CheckedChanged += new System.EventHandler(this.OnDirectionRadioButtons_CheckedChanged);
            this.rbnUp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // rbnDown
            // 
            this.rbnDown.AutoSize = true;
            this.rbnDown.Checked = true;
            this.rbnDown.Location = new System.Drawing.Point(57, 19);
            this.rbnDown.Name = "rbnDown";
            this.rbnDown.Size = new System.Drawing.Size(53, 17);
            this.rbnDown.TabIndex = 0;
            this.rbnDown.TabStop = true;
            this.rbnDown.Text = "&Down";
            this.rbnDown.UseVisualStyleBackColor = true;
            this.rbnDown.CheckedChanged += new System.EventHandler(this.OnDirectionRadioButtons_CheckedChanged);
            this.rbnDown.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // grpDirection
            // 
            this.grpDirection.Controls.Add(this.rbnUp);
            this.grpDirection.Controls.Add(this.rbnDown);
            this.grpDirection.Location = new System.Drawing.Point(12, 104);
            this.grpDirection.Name = "grpDirection";
            this.grpDirection.Size = new System.Drawing.Size(115, 46);
            this.grpDirection.TabIndex = 10;
            this.grpDirection.TabStop = false;
            this.grpDirection.Text = "Direction";
            // 
            // btnAll
            // 
            this.btnAll.Location = new System.Drawing.Point(185, 156);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new System.Drawing.Size(75, 23);
            this.btnAll.TabIndex = 7;
            this.btnAll.Text = "&All";
            this.btnAll.UseVisualStyleBackColor = true;
            this.btnAll.Click += new System.EventHandler(this.OnAll_Click);
            // 
            // cboLookIn
            // 
            this.cboLookIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLookIn.FormattingEnabled = true;
            this.cboLookIn.Items.AddRange(new object[] {
            "Current Selection",
            "Current Document",
            "All Documents"});
            this.cboLookIn.Location = new System.Drawing.Point(161, 52);
            this.cboLookIn.Name = "cboLookIn";
            this.cboLookIn.Size = new System.Drawing.Size(180, 21);
            this.cboLookIn.TabIndex = 5;
            this.cboLookIn.SelectedIndexChanged += new System.EventHandler(this.OnLookIn_SelectedIndexChanged);
            this.cboLookIn.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(111, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "&Look in:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(76, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "F&ind or replace: ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // grpAction
            // 
            this.grpAction.Controls.Add(this.rbnMark);
            this.grpAction.Controls.Add(this.rbnReplace);
            this.grpAction.Controls.Add(this.rbnFind);
            this.grpAction.Location = new System.Drawing.Point(133, 104);
            this.grpAction.Name = "grpAction";
            this.grpAction.Size = new System.Drawing.Size(208, 46);
            this.grpAction.TabIndex = 6;
            this.grpAction.TabStop = false;
            this.grpAction.Text = "Action";
            // 
            // rbnMark
            // 
            this.rbnMark.AutoSize = true;
            this.rbnMark.Location = new System.Drawing.Point(153, 19);
            this.rbnMark.Name = "rbnMark";
            this.rbnMark.Size = new System.Drawing.Size(49, 17);
            this.rbnMark.TabIndex = 2;
            this.rbnMark.Text = "&Mark";
            this.rbnMark.UseVisualStyleBackColor = true;
            this.rbnMark.CheckedChanged += new System.EventHandler(this.OnActionRadioButtons_CheckedChanged);
            this.rbnMark.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // rbnReplace
            // 
            this.rbnReplace.AutoSize = true;
            this.rbnReplace.Location = new System.Drawing.Point(72, 19);
            this.rbnReplace.Name = "rbnReplace";
            this.rbnReplace.Size = new System.Drawing.Size(65, 17);
            this.rbnReplace.TabIndex = 1;
            this.rbnReplace.Text = "&Replace";
            this.rbnReplace.UseVisualStyleBackColor = true;
            this.rbnReplace.CheckedChanged += new System.EventHandler(this.OnActionRadioButtons_CheckedChanged);
            this.rbnReplace.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // rbnFind
            // 
            this.rbnFind.AutoSize = true;
            this.rbnFind.Checked = true;
            this.rbnFind.Location = new System.Drawing.Point(11, 19);
            this.rbnFind.Name = "rbnFind";
            this.rbnFind.Size = new System.Drawing.Size(45, 17);
            this.rbnFind.TabIndex = 0;
            this.rbnFind.TabStop = true;
            this.rbnFind.Text = "&Find";
            this.rbnFind.UseVisualStyleBackColor = true;
            this.rbnFind.CheckedChanged += new System.EventHandler(this.OnActionRadioButtons_CheckedChanged);
            this.rbnFind.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(84, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(75, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "R&eplace with: ";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // mruSearch
            // 
            this.mruSearch.EditValue = "";
            this.mruSearch.Location = new System.Drawing.Point(162, 6);
            this.mruSearch.Name = "mruSearch";
            this.mruSearch.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.mruSearch.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.mruSearch.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.mruSearch.Properties.MaxItemCount = 25;
            this.mruSearch.Size = new System.Drawing.Size(179, 20);
            this.mruSearch.TabIndex = 1;
            this.mruSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            this.mruSearch.TextChanged += new System.EventHandler(this.OnSearchTextChanged);
            // 
            // mruReplaceWith
            // 
            this.mruReplaceWith.EditValue = "";
            this.mruReplaceWith.Location = new System.Drawing.Point(162, 29);
            this.mruReplaceWith.Name = "mruReplaceWith";
            this.mruReplaceWith.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.mruReplaceWith.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.mruReplaceWith.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.mruReplaceWith.Properties.MaxItemCount = 25;
            this.mruReplaceWith.Size = new System.Drawing.Size(179, 20);
            this.mruReplaceWith.TabIndex = 3;
            this.mruReplaceWith.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            this.mruReplaceWith.TextChanged += new System.EventHandler(this.OnReplaceWithTextChanged);
            // 
            // chkUseSpecialSearch
            // 
            this.chkUseSpecialSearch.AutoSize = true;
            this.chkUseSpecialSearch.Location = new System.Drawing.Point(111, 78);
            this.chkUseSpecialSearch.Name = "chkUseSpecialSearch";
            this.chkUseSpecialSearch.Size = new System.Drawing.Size(48, 17);
            this.chkUseSpecialSearch.TabIndex = 11;
            this.chkUseSpecialSearch.Text = "&Use:";
            this.chkUseSpecialSearch.UseVisualStyleBackColor = true;
            this.chkUseSpecialSearch.CheckedChanged += new System.EventHandler(this.OnChkUseSpecialSearch_CheckedChanged);
            this.chkUseSpecialSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // cboSpecialSearch
            // 
            this.cboSpecialSearch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSpecialSearch.FormattingEnabled = true;
            this.cboSpecialSearch.Items.AddRange(new object[] {
            "Regular expressions",
            "Wildcards"});
            this.cboSpecialSearch.Location = new System.Drawing.Point(161, 76);
            this.cboSpecialSearch.Name = "cboSpecialSearch";
            this.cboSpecialSearch.Size = new System.Drawing.Size(180, 21);
            this.cboSpecialSearch.TabIndex = 7;
            this.cboSpecialSearch.SelectedIndexChanged += new System.EventHandler(this.cboSpecialSearch_SelectedIndexChanged);
            this.cboSpecialSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // chkMatchCase
            // 
            this.chkMatchCase.AutoSize = true;
            this.chkMatchCase.Location = new System.Drawing.Point(17, 78);
            this.chkMatchCase.Name = "chkMatchCase";
            this.chkMatchCase.Size = new System.Drawing.Size(82, 17);
            this.chkMatchCase.TabIndex = 9;
            this.chkMatchCase.Text = "Match &case";
            this.chkMatchCase.UseVisualStyleBackColor = true;
            this.chkMatchCase.CheckStateChanged += new System.EventHandler(this.OnChkMatchCase_CheckStateChanged);
            this.chkMatchCase.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // btnClearMarks
            // 
            this.btnClearMarks.Location = new System.Drawing.Point(12, 156);
            this.btnClearMarks.Name = "btnClearMarks";
            this.btnClearMarks.Size = new System.Drawing.Size(75, 23);
            this.btnClearMarks.TabIndex = 12;
            this.btnClearMarks.Text = "Clear Mar&ks";
            this.btnClearMarks.UseVisualStyleBackColor = true;
            this.btnClearMarks.Click += new System.EventHandler(this.OnClearMarks_Click);
            // 
            // pictureEdit1
            // 
            this.pictureEdit1.EditValue = resources.GetObject("pictureEdit1.EditValue");
            this.pictureEdit1.Location = new System.Drawing.Point(12, 9);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.AllowFocused = false;
            this.pictureEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit1.Properties.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureEdit1.Properties.InitialImage")));
            this.pictureEdit1.Size = new System.Drawing.Size(48, 48);
            this.pictureEdit1.TabIndex = 16;
            // 
            // btnNext
            // 
            this.btnNext.Image = global::Zallelor.Framework.FindReplaceBox.Properties.Resources.Find_Next;
            this.btnNext.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnNext.Location = new System.Drawing.Point(266, 156);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 8;
            this.btnNext.Text = "&Next";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.OnFind_Click);
            this.btnNext.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAllInputControls_KeyDown);
            // 
            // FindReplaceDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(353, 186);
            this.Controls.Add(this.btnClearMarks);
            this.Controls.Add(this.chkMatchCase);
            this.Controls.Add(this.cboSpecialSearch);
            this.Controls.Add(this.chkUseSpecialSearch);
            this.Controls.Add(this.pictureEdit1);
            this.Controls.Add(this.mruReplaceWith);
            this.Controls.Add(this.mruSearch);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.grpAction);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cboLookIn);
            this.Controls.Add(this.btnAll);
            this.Controls.Add(this.grpDirection);
            this.Controls.Add(this.btnNext);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximumSize = new System.Drawing.Size(359, 210);
            this.MinimumSize = new System.Drawing.Size(359, 210);
            this.Name = "FindReplaceDialog";
            this.Text = "Find and Replace";
            this.Shown += new System.EventHandler(this.OnFindReplaceDialog_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFindReplaceDialog_FormClosed);
            this.Move += new System.EventHandler(this.OnFindReplaceDialog_Move);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFindReplaceDialog_FormClosing);
            this.grpDirection.ResumeLayout(false);
            this.grpDirection.PerformLayout();
            this.grpAction.ResumeLayout(false);
            this.grpAction.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mruSearch.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mruReplaceWith.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.RadioButton rbnUp;
        private System.Windows.Forms.RadioButton rbnDown;
        private System.Windows.Forms.GroupBox grpDirection;
        private System.Windows.Forms.Button btnAll;
        private System.Windows.Forms.ComboBox cboLookIn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox grpAction;
        private System.Windows.Forms.RadioButton rbnMark;
        private System.Windows.Forms.RadioButton rbnReplace;
        private System.Windows.Forms.RadioButton rbnFind;
        private System.Windows.Forms.Label label3;
        private DevExpress.XtraEditors.MRUEdit mruSearch;
        private DevExpress.XtraEditors.MRUEdit mruReplaceWith;
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;
        private System.Windows.Forms.CheckBox chkUseSpecialSearch;
        private System.Windows.Forms.ComboBox cboSpecialSearch;
        private System.Windows.Forms.CheckBox chkMatchCase;
        private System.Windows.Forms.Button btnClearMarks;
    }
}
