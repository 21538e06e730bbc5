/*
 * Builds a dialog that describes a plugin from the PluginInformation passed in. It shows the
 * plugin's name, its assembly location and a read-only multi-line description, plus an OK button
 * that closes the form. Controls are placed at absolute coordinates. A SizeChanged handler keeps
 * the description box and the button in step with the form's size.
 */
namespace PandA.Controls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using PandA.Plugins;
    using PandA.Properties;

    [DesignerCategory("Code")]
    internal sealed class PluginInfoForm : Form
    {
        internal PluginInfoForm(PluginInformation info)
        {
            this.Text = info.Name;
            // The starting size is also the minimum, so the form can never shrink below the layout
            // placed here.
            this.MinimumSize = this.Size = new Size(450, 430);
            // Falls back to the application icon when the plugin supplies none.
            this.Icon = info.Icon ?? Resources.Icon;

            var nameCaption = new Label
            {
                Text = "名前:",
                Top = 20,
                Left = 20,
                Width = 40,
                Parent = this,
            };
            var nameLabel = new Label
            {
                Text = info.Name,
                Top = 20,
                Left = 60,
                Width = 350,
                Parent = this,
            };

            var locationCaption = new Label
            {
                Text = "場所:",
                Top = 50,
                Left = 20,
                Width = 40,
                Parent = this,
            };
            var locationLabel = new Label
            {
                Text = info.Assembly.Location,
                Top = 50,
                Left = 60,
                Width = 350,
                Height = 45,
                Parent = this,
            };

            var descriptionCaption = new Label
            {
                Text = "説明:",
                Top = 110,
                Left = 20,
                Width = 40,
                Parent = this,
            };
            var description = new TextBox
            {
                Text = info.Description,
                ReadOnly = true,
                Multiline = true,
                ForeColor = Color.Black,
                Top = 110,
                Left = 60,
                Size = new Size(350, 200),
                Parent = this,
            };

            var close = new Button
            {
                Text = "OK",
                Top = 330,
                Left = 330,
                Size = new Size(80, 40),
                Parent = this,
            };

            close.Click += (sender, e) => this.Close();

            // The offsets reproduce the starting layout: at 450×430 the box is 350 wide and 200
            // high, and the button sits at left 330, top 330. Growing the form stretches the box
            // and moves the button with the bottom-right corner.
            this.SizeChanged += (sender, e) =>
            {
                description.Width = this.Width - 100;
                description.Height = this.Height - 230;

                close.Top = this.Height - 100;
                close.Left = this.Width - 120;
            };
        }
    }
}
