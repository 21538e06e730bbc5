/*
 * A modal text editor that loads a string, tracks edits, and on close asks whether to apply them,
 * returning either the edited or the original text.
 */
using System.Windows.Forms;

namespace PandA.Controls.Assignments
{
    internal sealed class CommentEditor : Form
    {
        private readonly TextBox textBox;
        private bool changed, cancel;

        internal CommentEditor()
        {
            Icon = PandA.Properties.Resources.Icon;
            MinimumSize = Size = new(400, 600);
            textBox = new() { Top = 0, Left = 0, Dock = DockStyle.Fill, Multiline = true, Parent = this };
            textBox.TextChanged += (sender, e) => changed = true;
            FormClosing += ClosingEventHandler;
        }

        /// <summary>
        /// Prompts only when the text was edited: Yes applies the edits, No discards them, and
        /// Cancel keeps the form open.
        /// </summary>
        private void ClosingEventHandler(object? sender, FormClosingEventArgs e)
        {
            if (!changed) return;
            var result = MessageBox.Show("変更内容を適用しますか。", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            if (result == DialogResult.Yes) cancel = false;
            else if (result == DialogResult.No) cancel = true;
            else e.Cancel = true;
        }

        internal string ShowDialog(string text)
        {
            textBox.Text = text;
            // Cleared after setting Text, because that assignment raises TextChanged.
            changed = false;
            _ = ShowDialog();
            // A No answer returns the string passed in, dropping the edits.
            return cancel ? text : textBox.Text;
        }
    }
}
