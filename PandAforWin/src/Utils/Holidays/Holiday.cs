/*
 * Immutable holiday entry built from one key/value pair of downloaded JSON: the key is seconds
 * after UnixEpoch and the value is the name. Matching uses only the year, month and day of the
 * local time.
 */
using PandA.Config;

using System;
using System.Collections.Generic;

using static PandA.Kernel;

namespace PandA.Utils.Holidays
{
  /// <summary>
  /// 日付と祝日の名前を表す不変なクラスです。
  /// </summary>
  internal sealed class Holiday {

    /// <summary>
    /// 祝日の日付を取得します。
    /// </summary>
    /// <value>
    /// 祝日の日付。
    /// </value>
    internal DateTime Date { get; private set; }

    /// <summary>
    /// 祝日の西暦年を取得します。
    /// </summary>
    /// <value>
    /// 祝日の西暦年。
    /// </value>
    internal int Year => Date.Year;

    /// <summary>
    /// 祝日の月を取得します。
    /// </summary>
    /// <value>
    /// 祝日の月。
    /// </value>
    internal int Month => Date.Month;

    /// <summary>
    /// 祝日の日にちを取得します。
    /// </summary>
    /// <value>
    /// 祝日の日にち。
    /// </value>
    internal int Day => Date.Day;

    /// <summary>
    /// 祝日の名前を示す文字列を取得します。
    /// </summary>
    /// <value>
    /// 祝日の名前。
    /// </value>
    internal string Name { get; private set; }


    /// <summary>
    /// Only calendar fields are compared, so any time of day on that day matches. Date is converted
    /// to local time, so which day it falls on depends on the machine's time zone.
    /// </summary>
    internal bool Matches( DateTime date ) => Year == date.Year && Month == date.Month && Day == date.Day;


    /// <summary>
    /// キー <see cref="string" />、値 <see cref="string" />形式なディクショナリオブジェクトから <see cref="PandA.Utils.Holidays.Holiday" />オブジェクトに再構成します。
    /// </summary>
    /// <param name="data">
    /// 再構成するディクショナリオブジェクトを記録したディクショナリオブジェクト。
    /// </param>
    /// <returns>
    /// <see cref="PandA.Utils.Holidays.Holiday" />オブジェクト。
    /// </returns>
    /// <seealso href="https://learn.microsoft.com/ja-jp/dotnet/api/system.text.json.serialization.jsonserializer.deserialize?view=net-7.0">
    /// Deserialize(Stream, JsonSerializerOptions)
    /// </seealso>
    public static explicit operator Holiday( KeyValuePair<string, string> data ) {

      var holiday = new Holiday();
      DateTime date = UnixEpoch;
      // int.Parse reads the key as seconds. A non-numeric key throws FormatException, and a value
      // above 2147483647 throws OverflowException. For "1625407200" the date is UnixEpoch plus
      // 1625407200 seconds.
      date = date.AddSeconds( int.Parse( data.Key ) );
      // The conversion to local time happens before Year, Month and Day are read from Date.
      holiday.Date = date.ToLocalTime();
      holiday.Name = data.Value;

      return holiday;
    }
  } // class Holiday
}
