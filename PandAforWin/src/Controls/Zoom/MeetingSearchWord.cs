/*
 * Parses one token of a meeting search query and tests meetings against it. SetWord first checks
 * for a leading minus for negation. It then looks for a topic: or id: prefix, then a start or end
 * comparison with a date, and otherwise keeps the token as plain text. The result is held in Word,
 * Time, Target and an optional regex, which Matches reads to compare a meeting's topic, id, start
 * and end. SetWord must run before Matches.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using PandA.Utils;

namespace PandA.Controls.Zoom
{
    internal sealed class MeetingSearchWord : ISearchWord
    {
        /// <summary>
        /// Text filters; the upper-case spelling of a key turns the rest of the token into a
        /// regular expression.
        /// </summary>
        private static readonly Dictionary<string, MeetingSearchTarget> strTargets = new Dictionary<string, MeetingSearchTarget>()
        {
            { "topic:", MeetingSearchTarget.Topic },
            { "id:", MeetingSearchTarget.Id },
        };

        /// <summary>
        /// With start&gt; listed before start&gt;=, a token such as start&gt;=… first matches
        /// start&gt;. The leftover = then fails re_datetime, so the loop moves on to start&gt;=.
        /// </summary>
        private static readonly Dictionary<string, MeetingSearchTarget> datetimeTargets = new Dictionary<string, MeetingSearchTarget>()
        {
            { "start=", MeetingSearchTarget.StartAt },
            { "start>", MeetingSearchTarget.StartAfter },
            { "start>=", MeetingSearchTarget.StartAtOrAfter },
            { "start<", MeetingSearchTarget.StartBefore },
            { "start<=", MeetingSearchTarget.StartAtOrBefore },
            { "end=", MeetingSearchTarget.EndAt },
            { "end>", MeetingSearchTarget.EndAfter },
            { "end>=", MeetingSearchTarget.EndAtOrAfter },
            { "end<", MeetingSearchTarget.EndBefore },
            { "end<=", MeetingSearchTarget.EndAtOrBefore },
        };

        /// <summary>
        /// Year, month and day are joined by hyphens, then an optional -hour:minute with an
        /// optional :second follows. Groups 1, 2, 3, 5, 6 and 8 hold the numbers, and groups 4 and
        /// 7 the optional parts.
        /// </summary>
        private static readonly Regex re_datetime = new Regex(@"^(\d{4})-(\d{1,2})-(\d{1,2})(-(\d{1,2}):(\d{1,2})(:(\d{1,2}))?)?$");

        /// <summary>
        /// Set only for an upper-case TOPIC: or ID: prefix whose pattern compiles.
        /// </summary>
        private Regex? regex;

        internal string Word { get; private set; } = String.Empty;
        internal DateTime Time { get; private set; }
        internal MeetingSearchTarget Target { get; private set; }
        internal bool IsMinus { get; private set; }

        internal bool UseRegex => this.regex != null;

        /// <summary>
        /// Cleared when the word was quoted, so Matches then compares topic and id without NFKC
        /// normalisation too.
        /// </summary>
        private bool normalize = true;
        public MeetingSearchWord() { }

        /// <summary>
        /// Strips filter from word only when word starts with it; otherwise word is left untouched.
        /// </summary>
        private static bool CheckFilter(string filter, ref string word)
        {
            if (!word.StartsWith(filter))
                return false;
            word = word.Substring(filter.Length);
            return true;
        }

        public void SetWord(string word)
        {
            // A value wrapped in double quotes is used literally without the quotes; anything else
            // is NFKC-normalised.
            void Set(string val)
            {
                if (val.StartsAndEndsWith("\""))
                {
                    this.Word = val.Substring(1, val.Length - 2);
                    this.normalize = false;
                }
                else
                {
                    this.Word = val.Normalize(NormalizationForm.FormKC);
                }
            }

            // A leading minus negates the whole token and is removed before the prefix checks.
            if (word.StartsWith("-"))
            {
                this.IsMinus = true;
                word = word.Substring(1);
            }

            foreach (var pair in strTargets)
            {
                if (!CheckFilter(pair.Key, ref word))
                {
                    // For the upper-case prefix, an invalid pattern is ignored, leaving regex null
                    // so Matches falls back to substring search.
                    if (!CheckFilter(pair.Key.ToUpper(), ref word))
                        continue;

                    try { this.regex = new Regex(word); } catch (ArgumentException) { }
                }

                Set(word);
                this.Target = pair.Value;
                return;
            }

            foreach (var pair in datetimeTargets)
            {
                // rest is a copy, so a failed date does not consume the prefix from word before
                // the next key is tried.
                var rest = word;
                if (CheckFilter(pair.Key, ref rest) && !String.IsNullOrEmpty(rest))
                {
                    var m = re_datetime.Match(rest);
                    if (m.Success)
                    {
                        if (m.Groups[1].Success && int.TryParse(m.Groups[1].Value, out var year))
                        {
                            if (m.Groups[2].Success && int.TryParse(m.Groups[2].Value, out var month) && 1 <= month && month <= 12)
                            {
                                // Day is checked against the real month length, so a 31st in a
                                // 30-day month rejects this key.
                                if (m.Groups[3].Success && int.TryParse(m.Groups[3].Value, out var day) && 1 <= day && day <= DateTime.DaysInMonth(year, month))
                                {
                                    int hour, minute, second;
                                    if (m.Groups[5].Success)
                                    {
                                        // Any field out of range skips to the next key; if none
                                        // fits, the whole token ends up as plain text.
                                        if (!int.TryParse(m.Groups[5].Value, out hour))
                                            continue;
                                        if (hour > 23)
                                            continue;
                                    }
                                    else
                                    {
                                        hour = 0;
                                    }
                                    if (m.Groups[6].Success)
                                    {
                                        if (!int.TryParse(m.Groups[6].Value, out minute))
                                            continue;
                                        if (minute > 59)
                                            continue;
                                    }
                                    else
                                    {
                                        minute = 0;
                                    }
                                    if (m.Groups[8].Success)
                                    {
                                        if (!int.TryParse(m.Groups[8].Value, out second))
                                            continue;
                                        if (second > 59)
                                            continue;
                                    }
                                    else
                                    {
                                        second = 0;
                                    }
                                    // Stored in UTC. DateTime comparisons ignore Kind, so Matches
                                    // compares the start and end ticks against this UTC value.
                                    this.Time = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local).ToUniversalTime();
                                    this.Target = pair.Value;
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // When no prefix matched, only Word is set and Target keeps its current value.
            Set(word);
        }

        private string Normalize(string value) => this.normalize ? value.Normalize(NormalizationForm.FormKC) : value;

        internal bool Matches(string topic, string id, DateTime start, DateTime end)
        {
            // Text targets use the regex when present, else a substring test on the normalised
            // value; the fallback branch searches both topic and id.
            var ret = this.Target switch
            {
                MeetingSearchTarget.Topic => this.regex?.IsMatch(topic) ?? this.Normalize(topic).Contains(this.Word),
                MeetingSearchTarget.Id => this.regex?.IsMatch(id) ?? this.Normalize(id).Contains(this.Word),
                MeetingSearchTarget.StartAt => start == this.Time,
                MeetingSearchTarget.StartAfter => start > this.Time,
                MeetingSearchTarget.StartAtOrAfter => start >= this.Time,
                MeetingSearchTarget.StartBefore => start < this.Time,
                MeetingSearchTarget.StartAtOrBefore => start <= this.Time,
                MeetingSearchTarget.EndAt => end == this.Time,
                MeetingSearchTarget.EndAfter => end > this.Time,
                MeetingSearchTarget.EndAtOrAfter => end >= this.Time,
                MeetingSearchTarget.EndBefore => end < this.Time,
                MeetingSearchTarget.EndAtOrBefore => end <= this.Time,
                _ => this.Normalize(topic).Contains(this.Word) || this.Normalize(id).Contains(this.Word),
            };
            // XOR applies the minus: a match with IsMinus true yields false, and a miss yields
            // true.
            return ret ^ this.IsMinus;
        }
    }
}
