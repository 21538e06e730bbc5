/*
 * Parses one search word for ScoreTab and tests score rows against it. SetWord first reads an
 * optional leading "-" for negation. It then tries a text prefix in lowercase or uppercase, then a
 * numeric comparison prefix, and otherwise keeps the word as plain text. Matches applies whichever
 * Target was chosen and inverts the result for negated words.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PandA.Controls.Scores
{
    /// <summary>
    /// ScoreTabで検索するための文字列を表すクラスです。
    /// </summary>
    internal sealed class ScoreSearchWord : ISearchWord
    {
        internal string Word { get; private set; } = string.Empty;
        /// <summary>
        /// Set only by an uppercase text prefix such as "TITLE:" whose remainder compiles as a
        /// pattern. Otherwise it stays null and matching uses Contains.
        /// </summary>
        private Regex? regex;
        internal ScoreSearchTarget Target { get; private set; }

        /// <summary>
        /// 点数です。点数や割合の条件を指定しなかった場合は NaN です。
        /// </summary>
        internal float Value { get; private set; } = float.NaN;
        internal bool IsMinus { get; private set; }
        internal bool UseRegex => regex != null;

        private static readonly Dictionary<string, ScoreSearchTarget> strTargets = new()
        {
            ["title:"] = ScoreSearchTarget.Title,
            ["lecture:"] = ScoreSearchTarget.Lecture,
        };

        private static readonly Dictionary<string, ScoreSearchTarget> valTargets = new()
        {
            ["score="] = ScoreSearchTarget.ScoreEqualTo,
            ["score>"] = ScoreSearchTarget.ScoreGreaterThan,
            ["score>="] = ScoreSearchTarget.ScoreGreaterThanOrEqualTo,
            ["score<"] = ScoreSearchTarget.ScoreLessThan,
            ["score<="] = ScoreSearchTarget.ScoreLessThanOrEqualTo,

            ["percentage="] = ScoreSearchTarget.PercentageEqualTo,
            ["percentage>"] = ScoreSearchTarget.PercentageGreaterThan,
            ["percentage>="] = ScoreSearchTarget.PercentageGreaterThanOrEqualTo,
            ["percentage<"] = ScoreSearchTarget.PercentageLessThan,
            ["percentage<="] = ScoreSearchTarget.PercentageLessThanOrEqualTo,
        };

        public ScoreSearchWord() { }

        /// <summary>
        /// Removes filter from the front of word only when it is present there. When the check
        /// fails, word is left untouched. The comparison is case-sensitive.
        /// </summary>
        private static bool CheckFilter(string filter, ref string word)
        {
            if (!word.StartsWith(filter)) return false;

            word = word.Substring(filter.Length);
            return true;
        }

        public void SetWord(string word)
        {
            if (word.StartsWith("-"))
            {
                IsMinus = true;
                word = word.Substring(1);
            }
            foreach (KeyValuePair<string, ScoreSearchTarget> target in strTargets)
            {
                if (!CheckFilter(target.Key, ref word))
                {
                    // The uppercase form of a key, such as "LECTURE:", selects pattern matching.
                    // An invalid pattern leaves regex null, and the same text is then matched as a
                    // substring.
                    if (!CheckFilter(target.Key.ToUpper(), ref word)) continue;
                    try { regex = new(word); } catch (ArgumentException) { }
                }

                // Normalized the same way ScoreTab normalizes titles and lectures, so full-width
                // and half-width forms compare equal.
                Word = word.Normalize(System.Text.NormalizationForm.FormKC);
                Target = target.Value;
                return;
            }
            foreach (KeyValuePair<string, ScoreSearchTarget> target in valTargets)
            {
                // Works on a copy because CheckFilter rewrites its argument, and a failed parse
                // must not consume the prefix. For "score>=80", the "score>" key leaves "=80",
                // which does not parse, so only "score>=" succeeds and sets Value to 80.
                string w = word;
                if (!CheckFilter(target.Key, ref w) || !float.TryParse(w, out float v)) continue;

                Value = v;
                Target = target.Value;
                return;
            }
            
            // Reached when no prefix matched or no number parsed, as with "score>abc". The whole
            // word is then kept as plain text, and Target keeps its default.
            Word = word.Normalize(System.Text.NormalizationForm.FormKC);
        }

        internal bool Matches(string title, string lecture, Score.Score score)
        {
            // An ungraded score with a NaN Grade fails every score comparison, so only a negated
            // word can keep it.
            bool b = Target switch
            {
                ScoreSearchTarget.Title => regex?.IsMatch(title) ?? title.Contains(Word),
                ScoreSearchTarget.Lecture => regex?.IsMatch(lecture) ?? lecture.Contains(Word),
                ScoreSearchTarget.ScoreEqualTo => score.Grade == Value,
                ScoreSearchTarget.ScoreGreaterThan => score.Grade > Value,
                ScoreSearchTarget.ScoreGreaterThanOrEqualTo => score.Grade >= Value,
                ScoreSearchTarget.ScoreLessThan => score.Grade < Value,
                ScoreSearchTarget.ScoreLessThanOrEqualTo => score.Grade <= Value,
                ScoreSearchTarget.PercentageEqualTo => score.Percentage == Value,
                ScoreSearchTarget.PercentageGreaterThan => score.Percentage > Value,
                ScoreSearchTarget.PercentageGreaterThanOrEqualTo => score.Percentage >= Value,
                ScoreSearchTarget.PercentageLessThan => score.Percentage < Value,
                ScoreSearchTarget.PercentageLessThanOrEqualTo => score.Percentage <= Value,
                _ => title.Contains(Word) || lecture.Contains(Word),
            };
            // XOR with IsMinus inverts the result: "-title:abc" keeps only rows whose title lacks
            // "abc".
            return b ^ IsMinus;
        }
    }
}
