/*
 * A list of Holiday built from JsonHolidays, plus a per-year cache. GetHolidays fetches through
 * Client.GetHolidays at most once per calendar year and keeps the result in static state shared by
 * every caller. MatchesAny reads that cache and checks whether any entry falls on the given day.
 */
using PandA.Net;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using static PandA.Kernel;

namespace PandA.Utils.Holidays
{
  /// <summary>
  /// 日付と祝日の名前を格納するコレクションです。
  /// </summary>
  internal sealed class HolidayCollection : List<Holiday> {

    private static HolidayCollection? holidays;
    /// <summary>
    /// 日付と祝日の名前を格納するコレクションを取得します。
    /// </summary>
    /// <returns>
    /// 日付と祝日の名前を格納したコレクション。
    /// </returns>
    internal static async Task<HolidayCollection> GetHolidays() {
      // The cache is used while the current year equals the year of the last finished fetch.
      // lastLoaded starts at UnixEpoch, so the first call fetches unless the current year is that
      // value's year. The first call in each new year fetches again.
      if( DateTime.Now.Year == lastLoaded.Year && holidays != null ) return holidays;
      holidays = await Client.GetHolidays();
      lastLoaded = DateTime.Now;
      return holidays;
    }

    /// <summary>
    /// 最後に祝日の情報を取得した時刻を保持します。
    /// </summary>
    private static DateTime lastLoaded = UnixEpoch;

    internal static async Task<bool> MatchesAny( DateTime date ) => ( await GetHolidays() ).Any( holiday => holiday.Matches( date ) );

    /// <summary>
    /// The DateTime constructor throws ArgumentOutOfRangeException for impossible dates, such as
    /// month 13 or 30 February, before any fetch.
    /// </summary>
    internal static async Task<bool> MatchesAny( int year, int month, int day ) => await MatchesAny( new DateTime( year, month, day ) );

    /// <summary>
    /// JsonHolidays 形式なオブジェクトから <see cref="PandA.Utils.Holidays.HolidayCollection" />オブジェクトに再構成します。
    /// </summary>
    /// <param name="json">
    /// 再構成する JsonHolidays オブジェクトを記録したコレクションオブジェクト。
    /// </param>
    /// <returns>
    /// <see cref="PandA.Utils.Holidays.HolidayCollection" />オブジェクト。
    /// </returns>
    /// <example>
    /// <code><![CDATA[
    /// using System.Text.Json;
    /// 
    /// var json = @"{""1625407200"": ""海の日"",""1628003600"": ""東京五輪開会式 (スポーツの日)""}";
    /// var result = JsonSerializer.Deserialize<JsonHolidays>(json);
    /// var holidays = (HolidayCollection)result;
    /// Console.WriteLine($"needs {holidays.Count} areas, but allocates only {holidays.Capacity} areas.");
    /// ]]></code>
    /// </example>
    /// <seealso href="https://learn.microsoft.com/ja-jp/dotnet/api/system.text.json.serialization.jsonserializer.deserialize?view=net-7.0">
    /// Deserialize(Stream, JsonSerializerOptions)
    /// </seealso>
    public static explicit operator HolidayCollection( JsonHolidays json ) {

      var holidays = new HolidayCollection();

      // Pairs are converted in the dictionary's enumeration order. A key that fails Holiday's
      // parsing throws, and no collection is returned.
      foreach( var data in json ) {
        var holiday = (Holiday)data;

        holidays.Add( holiday );
      }

      return holidays;
    }
  } // class HolidayCollection
}
