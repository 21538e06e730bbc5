/*
 * Dictionary from Unix-second string keys to holiday names, read from JSON through
 * Promise<string>. Then runs JsonSerializer.Deserialize, and Except is given an empty JsonHolidays
 * as the alternative value.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace PandA.Utils.Holidays
{
  /// <summary>
  /// <c>&quot;{&quot;1625407200&quot;: &quot;海の日&quot;,&quot;1628003600&quot;: &quot;東京五輪開会式 (スポーツの日)&quot;}&quot;</c> のような構造を持つ JSON オブジェクトです。
  /// </summary>
  public sealed class JsonHolidays : Dictionary<string, string> {

    public static JsonHolidays FromJson( string json ) =>
      new Promise<string>( in json ).Then<JsonHolidays>( s => JsonSerializer.Deserialize<JsonHolidays>( s ) )
                                    .Except( new JsonHolidays() )
                                    .Value;

  } // class JsonHolidays
}
