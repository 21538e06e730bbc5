/*
 * Extension methods for strings: one checks whether a string both starts and ends with a pattern,
 * and one is a lazy splitter. The splitter cuts on separator characters but keeps each quoted run,
 * quotes included, as a single token.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PandA.Utils
{
  internal static class StringUtil {

    /// <summary>
    /// 文字列が特定の文字列で始まり、かつ、特定の文字列で終わっているかを確認します。
    /// </summary>
    /// <param name="this">
    /// 検査対象の文字列を指定します。
    /// </param>
    /// <param name="pattern">
    /// 検索する文字列を指定します。
    /// </param>
    /// <returns>
    /// pattern が文字列の先頭で利用され、かつ、文字列の最後にも一致する場合は true。それ以外の場合は false。
    /// </returns>
    internal static bool StartsAndEndsWith( this string @this, string pattern ) => @this.StartsWith( pattern ) && @this.EndsWith( pattern );


    /// <summary>
    /// 少々高機能な文字列の分割機能を提供します。
    /// </summary>
    /// <param name="this">
    /// 分割する文字列を指定します。
    /// </param>
    /// <param name="quotes">
    /// 引用符を指定します。
    /// </param>
    /// <returns>
    /// 分割された文字列。
    /// </returns>
    /// <exception cref="System.ArgumentException">
    /// <paramref name="quotes"/> に '\0' が含まれています。
    /// </exception>
    internal static IEnumerable<string> AdvancedSplit( this string @this, params char[] quotes ) =>
      @this.AdvancedSplit( quotes, char.IsWhiteSpace );

    /// <summary>
    /// 少々高機能な文字列の分割機能を提供します。
    /// </summary>
    /// <param name="this">
    /// 分割する文字列を指定します。
    /// </param>
    /// <param name="quotes">
    /// 引用符を指定します。
    /// </param>
    /// <param name="isSeparator">
    /// <paramref name="this"/> の分割条件を定義するデリゲートを指定します。
    /// </param>
    /// <returns>
    /// 分割された文字列。
    /// </returns>
    /// <exception cref="System.ArgumentException">
    /// <paramref name="quotes"/> に '\0' が含まれています。
    /// </exception>
    internal static IEnumerable<string> AdvancedSplit( this string @this, char[] quotes, System.Func<char, bool> isSeparator ) {

      // quotes に '\0' が含まれている場合は、引用符が切り替わったことを認識できなくなるため、ここで弾く
      if( quotes.Contains( '\0' ) ) throw new System.ArgumentException( "'\0' cannot be used as a quotation mark." );
      // quotes が指定されていない場合は、一重引用符と二重引用符をデフォルトの引用符とする
      if( quotes.Length == 0 ) quotes = new char[] { '\'', '"' };

      // q holds the quote that is currently open, and '\0' means none. The iterator body runs only
      // when enumerated, so the '\0' check and its ArgumentException happen at the first MoveNext,
      // not at the call.
      char q = '\0';
      var sb = new StringBuilder();
      foreach( var c in @this ) {

        // 引用符を終了したい場合
        if( c == q ) {
          // Only the character that opened the quote closes it, so inside "..." a ' is plain text.
          // Example: a "b c"d yields "a", "\"b c\"" and "d".
          sb.Append( c );
          yield return sb.ToString();
          sb.Clear();
          q = '\0';
        }
        // 引用符を開始したい場合
        else if( q == 0 && quotes.Contains( c ) ) {
          // もし未返却の文字列がある場合は、返却する
          if( sb.Length > 0 ) yield return sb.ToString();
          // An opening quote in the middle of a word ends the pending token: ab"c" yields "ab" and
          // "\"c\"".
          sb.Clear();
          sb.Append( c );
          q = c;
        }
        // セパレータ記号が登場した場合
        else if( q == 0 && isSeparator( c ) ) {
          // もし未返却の文字列がある場合は、返却する
          if( sb.Length > 0 ) yield return sb.ToString();
          // Runs of separators produce no empty tokens, since only a non-empty builder is yielded.
          sb.Clear();
        }
        // それ以外の場合は、単純に結合する
        else sb.Append( c );
      }
 
      // An unclosed quote yields the rest of the string with its opening quote, so 'x y gives "'x
      // y". An empty input yields nothing.
      if( sb.Length > 0 ) yield return sb.ToString();
    }
  } // class StringUtil
}
