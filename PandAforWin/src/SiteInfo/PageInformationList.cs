/*
 * Converts deserialized JSON page records into PageInformation objects and collects them in a list
 * type. The explicit casts copy each field one for one. The list cast sizes the new list to the
 * input count and converts the elements in their original order.
 */
using System.Collections.Generic;
using PandA.SiteInfo.Json;

namespace PandA.SiteInfo;

internal sealed class PageInformation
{
    internal string? Id { get; set; }
    internal int Position { get; set; }
    internal string? Reference { get; set; }
    internal string? SiteId { get; set; }
    internal string? Title { get; set; }
    internal string? Url { get; set; }

    public static explicit operator PageInformation(JsonPageInformation jsonInfo)
    {
        return new PageInformation()
        {
            Id = jsonInfo.Id,
            Position = jsonInfo.Position,
            Reference = jsonInfo.Reference,
            SiteId = jsonInfo.SiteId,
            Title = jsonInfo.Title,
            Url = jsonInfo.Url
        };
    }
}

internal sealed class PageInformationList : List<PageInformation>
{
    internal PageInformationList() : base() { }

    internal PageInformationList(int capacity) : base(capacity) { }

    #region Cast
    /// <summary>
    /// A null input throws when Count is read; an empty input gives an empty list.
    /// </summary>
    public static explicit operator PageInformationList(List<JsonPageInformation> jsonList)
    {
        PageInformationList list = new(jsonList.Count);
        foreach (JsonPageInformation jsonInfo in jsonList)
        {
            list.Add((PageInformation)jsonInfo);
        }
        return list;
    }
    #endregion
}
