/*
 * Parses one search term from the assignment search box and tests assignments against it. SetWord
 * strips an optional leading minus and then a field prefix, and records the negation, the target
 * field and, for an upper-case prefix, a compiled regular expression. Matches then reads that
 * state to check the title, lecture name or comment. SetWord must run before Matches for the term
 * to have any effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PandA.Controls.Assignments {
   /// <summary>
   /// AssignmentSearchBoxで使用される検索語を提供します。
   /// </summary>
   internal sealed class AssignmentSearchWord : ISearchWord {
      /// <summary>
      /// Keys are the lower-case prefixes; SetWord also tries each one in upper case, and only that
      /// form turns on regex matching.
      /// </summary>
      private static readonly Dictionary<string, AssignmentSearchTarget> targets = new Dictionary<string, AssignmentSearchTarget>() {
         { "title:", AssignmentSearchTarget.Title },
         { "lecture:", AssignmentSearchTarget.Lecture },
         { "comment:", AssignmentSearchTarget.Comment },
      };

      /// <summary>
      /// Null unless an upper-case prefix was given and the rest of the term compiled as a pattern;
      /// when it is null, Matches falls back to substring search.
      /// </summary>
      private Regex regex;

      /// <summary>
      /// 検索対象を提供します。
      /// </summary>
      internal AssignmentSearchTarget Target { get; private set; }

      /// <summary>
      /// 否定を行うかを表す値を提供します。
      /// </summary>
      internal bool IsMinus { get; private set; }

      /// <summary>
      /// 正規表現を使用するかを表す値を提供します。
      /// </summary>
      internal bool UseRegex {
         get { return regex != null; }
      }

      /// <summary>
      /// 検索語を提供します。
      /// </summary>
      internal string Word { get; private set; } = string.Empty;

      /// <summary>
      /// 文字列が指定先頭から始まっている場合は、文字列から指定先頭を取り除いたうえで
      /// <c>true</c>を返します。
      /// </summary>
      /// <param name="filter">指定先頭</param>
      /// <param name="word">検索された文字列</param>
      /// <returns>文字列の先頭が指定先頭と一致する場合は<c>true</c></returns>
      private static bool CheckFilter(string filter, ref string word) {
         if(!word.StartsWith(filter)) return false;
         else {
            word = word.Substring(filter.Length);
            return true;
         }
      }

      /// <summary>
      /// 新しい検索語を設定します。
      /// </summary>
      /// <param name="word">文字列</param>
      public void SetWord(string word) {
         // For example, "-LECTURE:^Math" sets IsMinus, then the upper-case prefix leaves "^Math"
         // as a regex, so Matches accepts lectures not starting with Math.
         if(word.StartsWith("-")) {
            IsMinus = true;
            word = word.Substring(1);
         }

         foreach(var pair in targets) {
            if(!CheckFilter(pair.Key, ref word)) {
               if(!CheckFilter(pair.Key.ToUpper(), ref word)) continue;
               // An invalid pattern is ignored, which leaves plain substring matching; the regex
               // is built from the text before FormKC normalization.
               try { regex = new Regex(word); } catch(ArgumentException) { }
            }

            this.Word = word.Normalize(NormalizationForm.FormKC);
            this.Target = pair.Value;
            return;
         }

         // With no prefix, Target keeps its current value.
         this.Word = word.Normalize(NormalizationForm.FormKC);
      }

      /// <summary>
      /// 指定されたセットが検索語と一致するかを返します。
      /// </summary>
      /// <param name="title">課題の件名</param>
      /// <param name="lecture">講義の名前</param>
      /// <param name="comment">課題の説明</param>
      /// <returns>一致した場合<c>true</c>、
      /// それ以外は<c>false</c></returns>
      internal bool Matches(string title, string lecture, string comment) {
         bool b;
         switch(Target) {
            case AssignmentSearchTarget.Title:
               b = regex?.IsMatch(title) ?? title.Contains(Word);
               break;
            case AssignmentSearchTarget.Lecture:
               b = regex?.IsMatch(lecture) ?? lecture.Contains(Word);
               break;
            case AssignmentSearchTarget.Comment:
               b = regex?.IsMatch(comment) ?? comment.Contains(Word);
               break;
            default:
               // Substring search across all three fields; the regex is not consulted here.
               b = title.Contains(Word) || lecture.Contains(Word) || comment.Contains(Word);
               break;
         }
         // XOR inverts the result for minus terms.
         return b ^ IsMinus;
      }
   }
}
