/*
 * Detail window for one announcement. It shows the title, the creation time in local time and the
 * plain-text body in a read-only multiline box, with an OK button that closes the window. A
 * SizeChanged handler keeps the body and the button following the window's size.
 */
using PandA.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace PandA.Controls.Announcements
{
    internal sealed class AnnouncementForm : Form
    {
        internal AnnouncementForm(Announcement.Announcement announcement)
        {
            Text = announcement.Title;
            // MinimumSize doubles as the starting size, so the window opens at 400 by 400.
            MinimumSize = new Size(400, 400);
            Size = MinimumSize;
            Icon = Resources.Icon;

            Label title = new Label();
            title.Text = "タイトル:";
            title.Top = 20;
            title.Left = 20;
            title.Width = 80;
            title.Parent = this;

            Label titleData = new Label();
            titleData.Text = announcement.Title;
            titleData.Top = 20;
            titleData.Left = 100;
            titleData.Width = 250;
            titleData.Parent = this;

            Label modified = new Label();
            modified.Text = "更新日時:";
            modified.Top = 50;
            modified.Left = 20;
            modified.Width = 80;
            modified.Parent = this;

            Label modifiedData = new Label();
            // CreatedOn is converted to local time before it is formatted with a 24-hour clock.
            modifiedData.Text = announcement.CreatedOn.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
            modifiedData.Top = 50;
            modifiedData.Left = 100;
            modifiedData.Width = 250;
            modifiedData.Parent = this;

            // Read-only, with the form's own background color and a vertical scroll bar for long
            // bodies.
            TextBox body = new TextBox
            {
                Text = announcement.Body.PlainText,
                Top = 80,
                Left = 20,
                Size = new Size(350, 200),
                Multiline = true,
                ReadOnly = true,
                BackColor = BackColor,
                BorderStyle = BorderStyle.FixedSingle,
                ScrollBars = ScrollBars.Vertical,
                Parent = this
            };

            Button close = new Button();
            close.Text = "OK";
            close.Top = 300;
            close.Left = 290;
            close.Size = new Size(80, 40);
            close.Click += (_, __) => Close();
            close.Parent = this;

            // The offsets reproduce the initial layout at the minimum size: at 400 by 400 the body
            // is 350 by 200 and the button sits at top 300, left 290.
            SizeChanged += (_, __) =>
            {
                body.Width = Width - 50;
                body.Height = Height - 200;
                close.Top = Height - 100;
                close.Left = Width - 110;
            };

            // Clears the selection once the form is shown, so the body text is not left
            // highlighted.
            Shown += (_, __) => body.SelectionLength = 0;
        }
    }
}
