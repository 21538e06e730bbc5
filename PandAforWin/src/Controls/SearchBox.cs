namespace PandA.Controls;

internal class SearchBox<T> : CustomTextBox where T : ISearchWord, new()
{
  /// <summary>
  /// Rebuilt from Text on every read. An empty separator array makes Split break the text on
  /// whitespace, empty pieces are dropped, and each remaining token becomes a new T through
  /// SetWord. Blank text yields an empty list; "a  b" yields two words.
  /// </summary>
  internal List<T> Words
  {
    get
    {
      List<T> list = [];

      string[] spl = Text.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);

      foreach (var item in spl)
      {
        T word = new();
        word.SetWord(item);
        list.Add(word);
      }
      return list;
    }
  }

  internal SearchBox() : base()
  {
    this.DelayedTextChangedTimeout = 1000;
  }
}
