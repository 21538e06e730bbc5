namespace PandA.Contents
{
    /// <summary>
    /// Represents a URL in PandA.
    /// </summary>
    internal sealed class ContentUrl : Content
    {
        internal ContentUrl()
        {
            ContentType = ContentType.Url;

        }
    }
}
