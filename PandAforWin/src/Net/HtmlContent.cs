/*
 * Holds an assignment or description body as an HTML string that round-trips through XML
 * serialization as element text. It offers the HTML with tags stripped, and can render it into a
 * RichTextBox. Rendering goes through one shared, hidden WebBrowser and the clipboard.
 */
namespace PandA.Net;

/// <summary>
/// PandA内部から取得された説明及び課題本体を含んだHTML字句及び平文を提供します。
/// </summary>
[Serializable]
public sealed class HtmlContent
{
  /// <summary>
  /// Removes everything from a '&lt;' to the next '&gt;', so entities stay as written:
  /// "&lt;p&gt;a&amp;amp;b&lt;/p&gt;" becomes "a&amp;amp;b".
  /// </summary>
  private static readonly Regex re_tag = new("<[^>]*>");
  // RichTextBoxでレンダリングした字句を取得するために使用するブラウザのインスタンス作る
  private static readonly WebBrowser browser = new();

  /// <summary>
  /// PandA内部から取得された説明及び課題本体を含んだHTML字句を取得及び設定します。
  /// </summary>
  [XmlText]
  public string? HtmlString { get; set; }

  /// <summary>
  /// PandA内部から取得された説明及び課題本体を含んだ字句を平文の文字列に変換して取得します。
  /// </summary>
  [XmlIgnore]
  public string? PlainText => re_tag.Replace(HtmlString ?? string.Empty, string.Empty);

  /// <summary>
  /// Returns the raw HTML unchanged.
  /// </summary>
  public string? FormattedText => HtmlString;

  /// <summary>
  /// XMLシリアライザ用空白コンストラクタ
  /// </summary>
  public HtmlContent() { }

  internal HtmlContent(string s) => HtmlString = s;

  /// <summary>
  /// The browser renders the HTML, and its whole document is copied to the clipboard and pasted as
  /// rich text, so any clipboard content the user had is replaced. The browser is static, so every
  /// call reuses and overwrites the same document.
  /// </summary>
  internal void AddToRichTextBox(RichTextBox rtb)
  {
    //html文字列をWebbrowserに表示させ、読み込みが終わるまで待ちます
    var loaded = false;
    WebBrowserDocumentCompletedEventHandler completed = (sender, e) => loaded = true;
    browser.DocumentCompleted += completed;
    browser.DocumentText = HtmlString;
    while (!loaded) Application.DoEvents();
    browser.DocumentCompleted -= completed;

    // Webbrowser上で、Richtext部分を取得します
    browser.Document!.ExecCommand("SelectAll", false, null);
    browser.Document.ExecCommand("Copy", false, null);

    // 表示を消します
    rtb.ReadOnly = false;
    // ReadOnly is lifted first because a read-only RichTextBox ignores Paste; Clear makes the
    // paste replace the old body instead of appending to it.
    rtb.Clear();

    // RichTextBoxにhtml文字列が表示されます
    rtb.Paste();

    // 読み取り専用に戻します
    rtb.ReadOnly = true;
  }
}
