/*
 * Formats a remaining time; TimeSpan formats drop the sign, so negative spans get a "-" prefix, as
 * in -1日02時間00分.
 */
using System;
using PandA.Utils;

namespace PandA.Assignment
{
    public struct RemainItem
    {
        public TimeSpan Time { get; }
        public RemainItem(TimeSpan timeSpan) => Time = timeSpan;

        public override string ToString()
            => (Time < TimeSpan.Zero ? "-" : string.Empty) + Time.ToString(@"d'日'hh'時間'mm'分'");
    }
}
