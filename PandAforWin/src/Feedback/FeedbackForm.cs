/*
 * A form for writing feedback that POSTs it as JSON to a fixed endpoint and reports the outcome in
 * a toast. Every text change re-runs ValidateForm, which enables the send button only when the
 * title and text are non-empty and the email is either empty or passes ValidateEmailAddress.
 * Attachment choices stay in options between OptionsForm dialogs and are copied into the payload
 * on send. Sending closes the form at once and lets the post finish in the background.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

using PandA.Properties;
using PandA.Toast;

namespace PandA.Feedback
{
	[System.ComponentModel.DesignerCategory("Code")]
	internal sealed class FeedbackForm : Form
	{
		private const string URL = "https://feedback.example/panda-for-win/";
		private static readonly HttpClientHandler handler = new()
		{
			UseCookies = true
		};
		/// <summary>
		/// One static client over the cookie-keeping handler is shared by every instance of the
		/// form.
		/// </summary>
		private static readonly HttpClient client = new(handler);
		private readonly Label lb_email;
		private readonly TextBox tb_title, tb_text, tb_email;
		private readonly Button send, editAttachment;

		/// <summary>
		/// This starts as AttachmentOptions.None and keeps its value when OptionsForm is cancelled.
		/// </summary>
		private AttachmentOptions options = AttachmentOptions.None;

		internal FeedbackForm()
		{
			this.Text = "フィードバック";
			MinimumSize = Size = new Size(400, 460);
			Icon = Resources.Icon;

			var lb_title = new Label
			{
				Text = "タイトル",
				Top = 20,
				Left = 20,
				Width = 120,
				Parent = this,
			};

			tb_title = new TextBox
			{
				Top = 20,
				Left = 140,
				Width = 225,
				Parent = this
			};
			tb_title.TextChanged += ValidateForm;

			var lb_text = new Label
			{
				Text = "内容",
				Top = 50,
				Left = 20,
				Width = 120,
				Parent = this
			};

			tb_text = new TextBox
			{
				Top = 50,
				Left = 140,
				Multiline = true,
				Size = new Size(225, 250),
				Parent = this
			};
			tb_text.TextChanged += ValidateForm;

			lb_email = new Label
			{
				Text = "Eメールアドレス (任意)",
				Top = 320,
				Left = 20,
				Width = 120,
				Parent = this
			};

			tb_email = new TextBox
			{
				Top = 320,
				Left = 140,
				Width = 225,
				Parent = this
			};
			tb_email.TextChanged += ValidateForm;

			editAttachment = new Button
			{
				Text = "添付情報を編集",
				Top = 80,
				Left = 20,
				Size = new Size(100, 40),
				Parent = this
			};
			editAttachment.Click += EditAttachments;

			send = new Button
			{
				Text = "送信",
				Enabled = false,
				Top = 370,
				Left = 285,
				Size = new Size(80, 40),
				Parent = this
			};
			send.Click += Send;

			SizeChanged += SizeChangedEventHandler;
		}

		private void SizeChangedEventHandler(object sender, EventArgs e)
		{
			// The 175 px offset matches the constructor's layout: at the 400 px minimum width the
			// boxes are 225 px wide and the button's Left is 285.
			tb_email.Width = tb_text.Width = this.Width - 175;
			// At the 460 px minimum height this gives a text height of 250, an email top of 320
			// and a send top of 370, the same values the constructor sets.
			tb_text.Height = this.Height - 210;
			lb_email.Top = tb_email.Top = this.Height - 140;
			send.Top = this.Height - 90;
			send.Left = this.Width - 115;
		}

		private void EditAttachments(object sender, EventArgs e)
		{
			OptionsForm form = new();
			// The dialog receives the current choices and hands them back unchanged on cancel.
			options = form.ShowDialog(options);
		}

		private void Send(object sender, EventArgs e)
		{
			FeedbackContent content = new()
			{
				Title = tb_title.Text,
				Text = tb_text.Text,
				Email = tb_email.Text,
				Attachment = new(options)
			};
			// The post is not awaited, so the form closes right away and the toast appears when
			// Send(content) finishes.
			_ = Send(content);
			Close();
		}

		private async Task Send(FeedbackContent content)
		{
			StringContent json = new(content.Serialize(), Encoding.UTF8, "application/json");
			HttpResponseMessage response;
			// Request failures and timeouts become a null response, which falls into the failure
			// branch below. Other exceptions are not caught here.
			try { response = await client.PostAsync(URL, json); }
			catch (Exception e) when (e is HttpRequestException or TaskCanceledException) { response = null; }
			ToastBuilder builder = new();
			// Only status 200 counts as success, so any other code, including other 2xx codes,
			// shows the error toast.
			if (response?.StatusCode is HttpStatusCode.OK)
				builder.AddText("フィードバックを送信しました。");
			else
			{
				DebugAssist.DebugPrint($"Sending feedback failed with status {response?.StatusCode}.", LogLevel.Warning);
				builder
					.AddText("エラー")
					.AddText("フィードバックの送信に失敗しました。");
			}
			ToastNotificationManager.ShowToast(builder);
		}

		internal void ValidateForm(object sender, EventArgs e)
		{
			// An empty email is allowed, but any text typed there must pass validation.
			bool email = tb_email.TextLength is 0 || ValidateEmailAddress(tb_email.Text);
			// The product is positive only when both lengths are positive, so an empty title or an
			// empty text disables sending.
			send.Enabled = tb_title.TextLength * tb_text.TextLength > 0 && email;
		}

		internal static bool ValidateEmailAddress(string email)
		{
			if (string.IsNullOrWhiteSpace(email))
				return false;

			try
			{
				// Normalize the domain
				email = Regex.Replace(
					email,
					"(@)(.+)$",
					DomainMapper,
					RegexOptions.None,
					TimeSpan.FromMilliseconds(200)
				);

				// Examines the domain part of the email and normalizes it.
				static string DomainMapper(Match match)
				{
					// Use IdnMapping class to convert Unicode domain names.
					var idn = new IdnMapping();

					// Pull out and process domain name (throws ArgumentException on invalid)
					string domainName = idn.GetAscii(match.Groups[2].Value);
					// The "@" is kept and the domain is replaced by its ASCII form, so a Unicode
					// domain becomes its "xn--" form.
					return match.Groups[1].Value + domainName;
				}

				return Regex.IsMatch(
					email,
					@"^[^@\s]+@[^@\s]+\.[^@\s]+$",
					RegexOptions.IgnoreCase,
					TimeSpan.FromMilliseconds(250)
				);
			}
			catch (Exception e) when (e is RegexMatchTimeoutException or ArgumentException)
			{
				// A match timeout or a domain that IdnMapping rejects is reported as invalid
				// instead of throwing.
				return false;
			}
		}
	}
}
