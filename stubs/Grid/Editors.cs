// Stand-in for the commercial grid library (not the real library): the column editors that
// src/XtraGrid.cs calls.
using DevExpress.XtraEditors.Controls;
using System;

namespace DevExpress.XtraEditors.Controls
{
    public enum PopupFilterMode { Contains }

    public enum TextEditStyles { Standard }

    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(object value) => Value = value;

        /// <summary>The picked value; a handler may replace it before it is written.</summary>
        public object Value { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem { }

    /// <summary>A drop-down of its DataSource's values; free text where the style allows it.</summary>
    public class RepositoryItemLookUpEdit : RepositoryItem
    {
        public string NullText { get; set; }
        public PopupFilterMode PopupFilterMode { get; set; }
        public TextEditStyles TextEditStyle { get; set; }
        public object DataSource { get; set; }
        public bool UseReadOnlyAppearance { get; set; }

        public event CloseUpEventHandler CloseUp;

        /// <summary>The value that a closed drop-down writes, after the CloseUp handlers.</summary>
        internal object RaiseCloseUp(object value)
        {
            var args = new CloseUpEventArgs(value);
            CloseUp?.Invoke(new LookUpEdit { Properties = this }, args);
            return args.Value;
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>The editor that raises its repository item's CloseUp.</summary>
    public class LookUpEdit
    {
        public Repository.RepositoryItemLookUpEdit Properties { get; internal set; }
    }
}
