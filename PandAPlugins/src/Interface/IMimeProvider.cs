using System.Collections.Generic;
using PandA.Utils;

namespace PandA.Plugins.Interface
{
    /// <summary>
    /// ローカルHTTPサーバーが使用するMIMEを追加するための<see langword="interface" />です。
    /// </summary>
    public interface IMimeProvider
    {
        /// <summary>
        /// MIMEの一覧を取得します。
        /// </summary>
        IEnumerable<MimeType> GetMimeTypes();
    }
}
