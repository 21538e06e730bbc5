/*
 * Modal login dialog that collects a username and password and turns them into a Credential. The
 * OK button stays disabled until both fields have text, and Ctrl+A selects all text in either
 * field. GetCredentials shows the dialog, blocks until it closes, then checks the fields again,
 * because the window can be closed without using the OK button.
 */
using PandA.Properties;
using System;
using System.Windows.Forms;

namespace PandA.Config
{
    internal sealed class CredentialsForm : Form
    {
        private readonly TextBox username;
        private readonly TextBox password;

        internal CredentialsForm()
        {
            Text = "ログイン情報";
            // Equal minimum and maximum sizes fix the window at 300 by 170.
            MinimumSize = MaximumSize = Size = new System.Drawing.Size(300, 170);
            SizeGripStyle = SizeGripStyle.Hide;
            MaximizeBox = false;
            Icon = Resources.Icon;

            Label usernameLabel = new Label();
            usernameLabel.Text = "ユーザ ID";
            usernameLabel.Top = 20;
            usernameLabel.Left = 10;
            usernameLabel.Width = 60;
            usernameLabel.Parent = this;

            username = new TextBox();
            username.Top = 20;
            username.Left = 70;
            username.Width = 200;
            username.Parent = this;
            username.KeyDown += new KeyEventHandler(KeyDown);

            Label passwordLabel = new Label();
            passwordLabel.Text = "パスワード";
            passwordLabel.Top = 50;
            passwordLabel.Left = 10;
            passwordLabel.Width = 60;
            passwordLabel.Parent = this;

            password = new TextBox();
            password.Top = 50;
            password.Left = 70;
            password.Width = 200;
            password.PasswordChar = '*';
            password.Parent = this;
            password.KeyDown += new KeyEventHandler(KeyDown);

            Button btn = new Button();
            btn.Text = "OK";
            btn.Top = 85;
            btn.Left = 170;
            btn.Size = new System.Drawing.Size(100, 30);
            btn.Enabled = false;
            // OK only closes the form. GetCredentials reads the text boxes after ShowDialog
            // returns.
            btn.Click += (_, __) => Close();
            btn.Parent = this;

            AcceptButton = btn;

            // The product of the two lengths is positive only when both fields are non-empty: for
            // example, 5 * 0 = 0 keeps OK disabled.
            username.TextChanged += (_, __) => btn.Enabled = username.TextLength * password.TextLength > 0;
            password.TextChanged += (_, __) => btn.Enabled = username.TextLength * password.TextLength > 0;
        }

        /// <summary>
        /// Shared by both text boxes. It acts on whichever box raised the event.
        /// </summary>
        private void KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox textBox && e.KeyCode == Keys.A && e.Control)
            {
                textBox.SelectAll();
            }
        }

        internal Credential GetCredentials()
        {
            ShowDialog();

            // This check is reached when the title bar closes the dialog with a field empty. The
            // exception propagates to the caller, such as the ConfigManager.Credential getter,
            // which then saves nothing.
            if (username.TextLength * password.TextLength == 0)
            {
                throw new Exception("ログイン情報を取得できませんでした。");
            }

            return new Credential(username.Text, password.Text);
        }
    }
}
