/*
 * List of strings parsed from a JSON string array. The private constructor makes FromJson the only
 * way to build one, and its Promise chain is given null as the fallback result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PandA.Utils;

namespace PandA.BookRoll
{
    internal class ResponseContent : List<string>
    {
        #region constructor
        private ResponseContent(string[] arr) : base(arr) { }
        #endregion

        #region method
        internal static ResponseContent FromJson(string json) => new Promise<string>(json)
            .Then(s => JsonSerializer.Deserialize<string[]>(s))
            .Then(arr => new ResponseContent(arr))
            .Except((ResponseContent?)null)
            .Value;
        #endregion
    }
}
