/*
 * A settings tab whose controls are filled from ConfigManager and write each change straight back
 * to it, with no apply step. It covers starting with Windows, how many assignments the tray menu
 * lists, the default reminder time, automatic reload and a webhook URL.
 */
using PandA.Assignment;
using PandA.Config;
using PandA.Net;
using PandA.Utils;
using System;
using System.Linq;
using System.Windows.Forms;

namespace PandA.Controls.Configs
{
	internal sealed class ConfigTab : TabPage
	{
		internal ConfigTab()
		{
			Text = "設定";
			CheckBox cb_startup = new()
			{
				Text = "Windows開始時に起動",
				Checked = Kernel.StartupRegistered(),
				Top = 30,
				Left = 30,
				Width = 200,
				Parent = this
			};
			// Each toggle registers or removes the startup entry at once.
			cb_startup.CheckedChanged += (sender, e) =>
			{
				if (cb_startup.Checked) Kernel.AddToStartup();
				else Kernel.RemoveFromStartup();
			};
			Label l_maxcount = new()
			{
				Text = "タスクトレイに表示する課題の最大数",
				Width = 180,
				Top = 80,
				Left = 30,
				Parent = this
			};
			// 0 means no limit, so the tray menu then lists every open, unsubmitted assignment.
			ExtendedNumericUpDown maxCount = new()
			{
				Minimum = 0,
				Maximum = int.MaxValue,
				Value = ConfigManager.MaxCount,
				// Under Mono right-aligned text lies under the up/down buttons.
				TextAlign = Environment.OSVersion.Platform == PlatformID.Unix ? HorizontalAlignment.Left : HorizontalAlignment.Right,
				Increment = 1,
				ScrollIncrement = 1,
				Size = new System.Drawing.Size(70, 25),
				Top = 76,
				Left = 210,
				Parent = this
			};
			maxCount.ValueChanged += (sender, e) => ConfigManager.MaxCount = maxCount.ValueAsInt;
			Label l_maxcount_0 = new()
			{
				Text = "0: すべて表示",
				Width = 80,
				Top = 105,
				Left = 210,
				Parent = this
			};

			Label l_defaultremindtime = new()
			{
				Text = "既定のリマインド時間",
				Width = 180,
				Top = 150,
				Left = 30,
				Parent = this
			};
			ComboBox cb_defaultRemindTime = new()
			{
				Top = 150,
				Left = 210,
				Width = 70,
				Parent = this
			};
			// The handler is attached before the items are filled. Setting SelectedIndex below to
			// the stored value therefore raises it, and it writes that same value back.
			cb_defaultRemindTime.SelectedIndexChanged += (sender, e) 
				=> ConfigManager.DefaultRemindTime = ((DefaultRemindTimeItem)cb_defaultRemindTime.SelectedItem).DefaultRemindTime;
			// Adds one entry per RemindTime value in enum order, each shown by its display text.
			foreach (var remindTime in Enum.GetValues(typeof(RemindTime)))
			{
				cb_defaultRemindTime.Items.Add(new DefaultRemindTimeItem((RemindTime)remindTime));
			}
			cb_defaultRemindTime.SelectedIndex = cb_defaultRemindTime.Items.Cast<DefaultRemindTimeItem>().ToList().FindIndex(x => x.DefaultRemindTime == ConfigManager.DefaultRemindTime);

			Label l_reload = new()
			{
				Text = "自動再読み込み",
				Width = 180,
				Top = 200,
				Left = 30,
				Parent = this
			};
			ComboBox cb_reload = new ComboBox()
			{
				Top = 200,
				Left = 210,
				Width = 70,
				Parent = this
			};
			cb_reload.SelectedIndexChanged += (sender, e)
				=> ConfigManager.AutoReload = ((AutoReloadItem)cb_reload.SelectedItem).AutoReloadType;
			foreach (var reload in Enum.GetValues(typeof(AutoReloadType)))
			{
				cb_reload.Items.Add(new AutoReloadItem((AutoReloadType)reload));
			}
			// If the stored value matches no item, FindIndex gives -1 and nothing is selected.
			cb_reload.SelectedIndex = cb_reload.Items.Cast<AutoReloadItem>().ToList().FindIndex(x => x.AutoReloadType == ConfigManager.AutoReload);

			Label l_webhook = new()
			{
				Text = "Webhook URL",
				Width = 180,
				Top = 250,
				Left = 30,
				Parent = this
			};
			CustomTextBox tb_webhook = new()
			{
				Text = ConfigManager.WebhookUrl,
				Top = 250,
				Left = 210,
				Width = 250,
				DelayedTextChangedTimeout = 1000,
				Parent = this
			};
			// The URL is saved on DelayedTextChanged rather than on every TextChanged.
			tb_webhook.DelayedTextChanged += (sender, e) => ConfigManager.WebhookUrl = tb_webhook.Text;
		}
	}
}
