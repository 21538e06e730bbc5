/*
 * Holds an HTTP response for the local server, defaulting to status 200, HTML and an empty body.
 * The explicit cast from byte[] wraps a body while keeping those defaults, which is how the pages
 * return their bytes.
 */
using System.Net;
using PandA.Utils;

namespace PandA.Net.Server
{
    internal sealed class ResponseData
    {
        #region property
        internal HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        internal MimeType Mime { get; set; } = MimeType.Html;
        internal byte[] Data { get; set; } = new byte[0];
        #endregion

        #region constructor
        internal ResponseData() { }

        internal ResponseData(HttpStatusCode status) { StatusCode = status; }
        #endregion

        #region method
        public static explicit operator ResponseData(byte[] data)
            => new ResponseData { Data = data };
        #endregion
    }
}
