/*
 * Builds the main window: a menu bar plus a tab control with assignment, timetable, score and
 * settings tabs. The form starts hidden and out of the taskbar. Closing it normally only hides it,
 * and the process exits only through ExitForm. Tool menu commands act on the selected tab and only
 * when it implements the matching interface. Keyboard shortcuts switch tabs, hide the window or
 * exit.
 */
using static PandA.Config.ConfigManager;

namespace PandA.Controls;

internal class MainForm : Form
{
  private readonly TabControl tabControl;

  private readonly Assignments.AssignmentTab assignmentTab;

  private readonly Timetable.TimetableTab timetableTab;

  private readonly Scores.ScoreTab scoreTab;

  private readonly Configs.ConfigTab configTab;

  internal MainForm()
  {
    DebugAssist.DebugPrint($"Initializing main form");

    this.Text = "PandA for Win";

    // The size is set before the SizeChanged handler below is attached, so this assignment does
    // not run that handler while tabControl is still unassigned.
    base.MinimumSize = this.Size = new Size(1010, 700);

    Icon = Properties.Resources.Icon;
    this.Visible = false;
    this.ShowInTaskbar = false;

    base.FormClosing += ClosingEventHandler!;

    this.SizeChanged += (sender, e) =>
    {
      // The tab control keeps a fixed margin from the form's edges as the window is resized.
      tabControl.Width = Width - 55;
      tabControl.Height = Height - 95;
    };

    // KeyPreview lets the form's KeyDown see shortcuts before the focused control does.
    this.KeyPreview = true;
    this.KeyDown += KeyDownHandler;

    //MenuStripの生成と配置
    MenuStrip menuStrip = new()
    {
      Parent = this
    };

    //ファイルメニューの生成と，MenuStripへの挿入
    ToolStripMenuItem fileMenu = new()
    {
      Text = "ファイル (&F)"
    };
    menuStrip.Add(fileMenu);

    //ファイルメニューの子要素の生成と追加
    ToolStripMenuItem CloseItem = new()
    {
      Text = "閉じる (&C)"
    };
    CloseItem.Click += (sender, e) => Close();
    fileMenu.Add(CloseItem);

    ToolStripMenuItem restartItem = new()
    {
      Text = "再起動 (&R)",
    };
    restartItem.Click += (sender, e) => Kernel.Restart();
    fileMenu.Add(restartItem);

    ToolStripMenuItem KillItem = new()
    {
      Text = "終了 (&X)",
      ShortcutKeys = Keys.F4 | Keys.Alt
    };
    KillItem.Click += (sender, e) => ExitForm();
    fileMenu.Add(KillItem);

    ToolStripMenuItem toolsMenu = new()
    {
      Text = "ツール (&T)",
    };
    menuStrip.Add(toolsMenu);

    ToolStripMenuItem refresh = new()
    {
      Text = "更新 (&R)",
      ShortcutKeys = Keys.R | Keys.Control
    };
    refresh.Click += UpdatePage;
    // Enabled states are refreshed only when this menu opens; several handlers on the same event
    // each update one item.
    toolsMenu.DropDownOpening += (sender, e) => refresh.Enabled = tabControl.SelectedTab is IUpdateable;
    toolsMenu.Add(refresh);

    ToolStripMenuItem syncSubmission = new()
    {
      Text = "提出状況同期 (&S)",
    };
    syncSubmission.Click += Synchronize;
    toolsMenu.DropDownOpening += (sender, e) => syncSubmission.Enabled = tabControl.SelectedTab is ISynchronizable;
    toolsMenu.Add(syncSubmission);

    ToolStripMenuItem convertIntoCsv = new()
    {
      Text = "CSVとして保存 (&C)",
    };
    convertIntoCsv.Click += SaveAsCsv;
    toolsMenu.DropDownOpening += (sender, e) => convertIntoCsv.Enabled = tabControl.SelectedTab is ICsvExportable;
    toolsMenu.Add(convertIntoCsv);

    ToolStripMenuItem eraseAllMenu = new()
    {
      Text = "データ削除 (&D)",
    };
    toolsMenu.Add(eraseAllMenu);

    ToolStripMenuItem eraseAssignmentMenu = new()
    {
      Text = "課題情報削除 (&A)"
    };
    eraseAssignmentMenu.Click += DeleteAssignments;
    eraseAllMenu.Add(eraseAssignmentMenu);

    ToolStripMenuItem eraseCredentialMenu = new()
    {
      Text = "ログイン情報削除 (&C)"
    };
    eraseCredentialMenu.Click += DeleteCredential;
    eraseAllMenu.Add(eraseCredentialMenu);

    ToolStripMenuItem helpMenu = new()
    {
      Text = "ヘルプ (&H)"
    };
    menuStrip.Add(helpMenu);

    ToolStripMenuItem versionInfo = new()
    {
      Text = "バージョン情報を表示 (&V)"
    };
    versionInfo.Click += Kernel.ShowVersionInformation;
    helpMenu.Add(versionInfo);

    ToolStripMenuItem onlineHelp = new()
    {
      Text = "オンラインヘルプを表示 (&O)"
    };
    onlineHelp.Click += Kernel.ShowOnlineHelp;
    helpMenu.Add(onlineHelp);

    ToolStripMenuItem Twitter = new()
    {
      Text = "開発者のTwitterアカウントを表示 (&T)"
    };
    Twitter.Click += Kernel.ShowTwitter;
    helpMenu.Add(Twitter);

    tabControl = new()
    {
      Top = 35,
      Left = 20,
      Size = new Size(955, 605),
      SizeMode = TabSizeMode.Fixed,
      ItemSize = new Size(80, 30),
      Parent = this
    };

    assignmentTab = new();
    timetableTab = new();
    scoreTab = new();
    configTab = new();

    tabControl.Controls.AddRange(
    [
      assignmentTab,
      timetableTab,
      scoreTab,
      configTab,
    ]);

    this.Hide();
  }

  /// <summary>
  /// Ctrl+1 to Ctrl+4 select tabs by position and Ctrl+9 selects the last tab. Ctrl+W hides the
  /// window through Close, and Ctrl+Shift+W exits. Any other Ctrl combination has Handled reset to
  /// false, so menu shortcuts such as Ctrl+R still reach the menu.
  /// </summary>
  private void KeyDownHandler(object? sender, KeyEventArgs e)
  {
    if (e.Control)
    {
      e.Handled = true;
      if (e.KeyCode == Keys.D1 || e.KeyCode == Keys.NumPad1)
      {
        tabControl.SelectedIndex = 0;
      }
      else if (e.KeyCode == Keys.D2 || e.KeyCode == Keys.NumPad2)
      {
        tabControl.SelectedIndex = 1;
      }
      else if (e.KeyCode == Keys.D3 || e.KeyCode == Keys.NumPad3)
      {
        tabControl.SelectedIndex = 2;
      }
      else if (e.KeyCode == Keys.D4 || e.KeyCode == Keys.NumPad4)
      {
        tabControl.SelectedIndex = 3;
      }
      else if (e.KeyCode == Keys.D9 || e.KeyCode == Keys.NumPad9)
      {
        tabControl.SelectedIndex = tabControl.TabCount - 1;
      }
      else if (e.KeyCode == Keys.W)
      {
        if (e.Shift)
        {
          ExitForm();
        }
        else
        {
          Close();
        }
      }
      else
      {
        e.Handled = false;
      }
    }
  }

  private void UpdatePage(object? sender, EventArgs e)
  {
    // The type check is repeated here because the Ctrl+R shortcut can fire without the menu
    // opening; on a tab that does not support the command it does nothing.
    if (tabControl.SelectedTab is IUpdateable updateableTab) updateableTab.UpdatePage();
  }

  private void Synchronize(object? sender, EventArgs e)
  {
    if (tabControl.SelectedTab is ISynchronizable synchronizableTab) synchronizableTab.Synchronize();
  }

  private void SaveAsCsv(object? sender, EventArgs e)
  {
    if (tabControl.SelectedTab is ICsvExportable exportableTab) exportableTab.SaveAsCsv();
  }

  /// <summary>
  /// Brings an already visible window to the front. Otherwise it puts the window back in the
  /// taskbar before showing it.
  /// </summary>
  internal new void Show()
  {
    if (this.Visible)
    {
      this.Activate();
    }
    else
    {
      this.ShowInTaskbar = true;
      base.Show();
    }
  }

  private bool isClosing = false;

  /// <summary>
  /// Setting isClosing before Close makes ClosingEventHandler let the close through and end the
  /// application.
  /// </summary>
  internal void ExitForm()
  {
    this.isClosing = true;
    this.Close();
  }

  internal void ShowAssignmentInformation(Guid guid)
  {
    // The timetable tab is selected first so that the assignment details appear on the visible
    // page.
    tabControl.SelectedTab = timetableTab;
    timetableTab.ShowAssignmentInformation(guid);
  }


  private void DeleteAssignments(object? sender, EventArgs e)
  {
    if (MessageBox.Show("課題情報を削除すると，提出状況や追加した課題が失われます。\n本当によろしいですか。", "PandA for Win", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
      return;

    // After the stored assignments are cleared, they are fetched again from the server.
    ClearAssignments();
    PandA.Net.Client.GetAssignments();
  }

  private void DeleteCredential(object? sender, EventArgs e)
  {
    if (MessageBox.Show("ログイン情報を削除して終了します。\n本当によろしいですか。", "PandA for Win", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
      return;

    ClearCredential();
    // Environment.Exit ends the process directly, so the FormClosing logic is not run.
    Environment.Exit(Kernel.EXIT_NORMAL);

  }

  /// <summary>
  /// Without isClosing the close is cancelled and the window is only hidden and removed from the
  /// taskbar, so the application keeps running.
  /// </summary>
  private void ClosingEventHandler(object sender, FormClosingEventArgs e)
  {
    if (isClosing)
    {
      // Application.Exit closes this form again (Mono raises FormClosing once more).
      base.FormClosing -= ClosingEventHandler!;
      Application.Exit();
    }
    else
    {
      // Under Mono changing ShowInTaskbar re-creates the window and shows it: the window is hidden after it.
      ShowInTaskbar = false;
      Visible = false;
      e.Cancel = true;
    }
  }
}
