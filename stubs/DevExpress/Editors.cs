// Stand-in for the DevExpress editors (MRUEdit, PictureEdit and their Properties) that the Find and
// Replace dialog uses, built on Windows Forms controls, with only the members the dialog calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// An editable drop-down that remembers the terms added to Properties.Items, and its own text
    /// when that is validated (Return, or leaving the box); the drop-down lists them newest first.
    /// </summary>
    public class MRUEdit : ComboBox
    {
        public MRUEdit()
        {
            Properties = new RepositoryItemMRUEdit(this);
        }

        public RepositoryItemMRUEdit Properties { get; private set; }

        public object EditValue
        {
            get { return Text; }
            set { Text = value == null ? "" : value.ToString(); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Remember();
            }
            base.OnKeyDown(e);
        }

        protected override void OnValidated(System.EventArgs e)
        {
            Remember();
            base.OnValidated(e);
        }

        private void Remember()
        {
            if (Text.Length > 0)
            {
                Properties.Items.Add(Text);
            }
        }

        internal void ShowHistory()
        {
            string text = Text;
            Items.Clear();
            for (int i = Properties.Items.Count - 1; i >= 0; i--)
            {
                Items.Add(Properties.Items[i]);
            }
            Text = text;
        }
    }

    /// <summary>
    /// Shows the image given as its EditValue.
    /// </summary>
    public class PictureEdit : PictureBox
    {
        public PictureEdit()
        {
            Properties = new RepositoryItemPictureEdit(this);
        }

        public RepositoryItemPictureEdit Properties { get; private set; }

        public object EditValue
        {
            get { return Image; }
            // In this stub a value that is not an Image, such as a byte array, shows no picture
            // because as gives null; DevExpress's PictureEdit also takes image bytes.
            set { Image = value as Image; }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemMRUEdit : ISupportInitialize
    {
        public RepositoryItemMRUEdit(MRUEdit owner)
        {
            Items = new MRUEditItemCollection(this, owner);
            // In this stub, buttons added to this list draw nothing, and EditorButton ignores its
            // kind; in DevExpress they are the editor's buttons and each keeps its kind.
            Buttons = new List<EditorButton>();
            LookAndFeel = new UserLookAndFeel();
        }

        /// <summary>
        /// The history, oldest first: an added term is kept once, as the newest, and the oldest
        /// terms beyond MaxItemCount are dropped.
        /// </summary>
        public MRUEditItemCollection Items { get; private set; }

        public int MaxItemCount { get; set; }

        public List<EditorButton> Buttons { get; private set; }

        public UserLookAndFeel LookAndFeel { get; private set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class MRUEditItemCollection : Collection<object>
    {
        private readonly RepositoryItemMRUEdit _properties;
        private readonly MRUEdit _owner;

        internal MRUEditItemCollection(RepositoryItemMRUEdit properties, MRUEdit owner)
        {
            _properties = properties;
            _owner = owner;
        }

        protected override void InsertItem(int index, object item)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (Equals(this[i], item))
                {
                    base.RemoveItem(i);
                }
            }
            base.InsertItem(Count, item);
            while (Count > _properties.MaxItemCount)
            {
                base.RemoveItem(0);
            }
            _owner.ShowHistory();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _owner.ShowHistory();
        }
    }

    public class RepositoryItemPictureEdit : ISupportInitialize
    {
        private readonly PictureEdit _owner;

        public RepositoryItemPictureEdit(PictureEdit owner)
        {
            _owner = owner;
            Appearance = new AppearanceObject();
        }

        public bool AllowFocused { get; set; }

        public AppearanceObject Appearance { get; private set; }

        public BorderStyles BorderStyle { get; set; }

        public Image InitialImage
        {
            get { return _owner.InitialImage; }
            set { _owner.InitialImage = value; }
        }

        public void BeginInit()
        {
        }

        /// <summary>
        /// In this stub, AllowFocused, BorderStyle and the back colour reach the PictureBox only
        /// here, when EndInit runs; DevExpress applies changes to them as they are made.
        /// </summary>
        public void EndInit()
        {
            _owner.TabStop = AllowFocused;
            _owner.BorderStyle = BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
            if (Appearance.Options.UseBackColor)
            {
                _owner.BackColor = Appearance.BackColor;
            }
        }
    }

    public class AppearanceObject
    {
        public AppearanceObject()
        {
            Options = new AppearanceOptions();
        }

        public Color BackColor { get; set; }

        public AppearanceOptions Options { get; private set; }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines
    {
        Combo,
    }

    public enum BorderStyles
    {
        Default,
        NoBorder,
    }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle
    {
        Office2003,
    }

    public class UserLookAndFeel
    {
        /// <summary>
        /// Style and UseWindowsXPTheme are only stored in this stub and change nothing on screen,
        /// unlike DevExpress, where they set how the editor is painted.
        /// </summary>
        public LookAndFeelStyle Style { get; set; }

        public bool UseWindowsXPTheme { get; set; }
    }
}
