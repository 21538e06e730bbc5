/*
 * A fixed-size modal dialog of four checkboxes that edits an AttachmentOptions value.
 * ShowDialog(options) loads the boxes from the given value, shows the dialog, and builds a new
 * value from the boxes only when OK closed it. Cancel or the window's close box returns the given
 * value unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PandA.Properties;

namespace PandA.Feedback
{
	[System.ComponentModel.DesignerCategory("Code")]
	internal sealed class OptionsForm : Form
	{
		private readonly CheckBox cb_logFile, cb_cpu, cb_os, cb_drive;
		private bool cancel;

		internal OptionsForm()
		{
			this.Text = "添付情報";
			// The minimum and maximum sizes equal the size, so the form cannot be resized.
			MinimumSize = MaximumSize = Size = new Size(250, 250);
			MaximizeBox = false;
			SizeGripStyle = SizeGripStyle.Hide;
			this.Icon = Resources.Icon;

			cb_logFile = new CheckBox
			{
				Text = "ログファイル",
				Top = 20,
				Left = 20,
				Width = 180,
				Parent = this
			};

			cb_cpu = new CheckBox
			{
				Text = "CPUの情報",
				Top = 50,
				Left = 20,
				Width = 180,
				Parent = this
			};

			cb_os = new CheckBox
			{
				Text = "オペレーティングシステムの情報",
				Top = 80,
				Left = 20,
				Width = 180,
				Parent = this
			};

			cb_drive = new CheckBox
			{
				Text = "ドライブの情報",
				Top = 110,
				Left = 20,
				Width = 180,
				Parent = this
			};

			var cancel = new Button
			{
				Text = "キャンセル",
				Top = 150,
				Left = 20,
				Size = new Size(80, 40),
				Parent = this
			};
			cancel.Click += (object sender, EventArgs e) =>
			{
				this.cancel = true;
				Close();
			};

			var ok = new Button
			{
				Text = "OK",
				Top = 150,
				Left = 120,
				Size = new Size(80, 40),
				Parent = this
			};
			ok.Click += (object sender, EventArgs e) =>
			{
				this.cancel = false;
				Close();
			};
		}

		internal AttachmentOptions ShowDialog(AttachmentOptions options)
		{
			// The dialog is assumed cancelled until OK clears the flag, which also covers closing
			// with the title-bar button.
			cancel = true;
			cb_logFile.Checked = options.LogFile;
			cb_cpu.Checked = options.CpuInfo;
			cb_os.Checked = options.OSInfo;
			cb_drive.Checked = options.DriveInfo;
			ShowDialog();
			// The four checkbox states are passed in the same order in which they were loaded
			// above.
			return cancel ? options : new AttachmentOptions(cb_logFile.Checked, cb_cpu.Checked, cb_os.Checked, cb_drive.Checked);
		}
	}
}
