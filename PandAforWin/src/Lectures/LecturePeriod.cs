/*
 * Describes a lecture's weekly slot (weekday and period) together with its academic year and term,
 * and maps it to and from XML attributes. The academic year starts in April: months January to
 * March count toward the previous year, April to September is the first term, and the rest is the
 * second. Equality looks only at the weekday and period.
 */
using PandA.Utils;

namespace PandA.Lectures;

[Serializable]
[XmlRoot("time")]
public class LecturePeriod
{
  /// <summary>
  /// Example: in February 2024 this returns 2023; in May 2024 it returns 2024.
  /// </summary>
  internal static int CurrentYear => DateTime.Now.Month < 4 ? DateTime.Now.Year - 1 : DateTime.Now.Year;

  internal static Terms CurrentTerm => 3 < DateTime.Now.Month && DateTime.Now.Month <= 9 ? Terms.First : Terms.Second;

  /// <summary>
  /// Three-letter codes used for the "day" attribute in XML.
  /// </summary>
  private static readonly Dictionary<DayOfWeek, string> days = new()
  {
    { DayOfWeek.Sunday, "sun" },
    { DayOfWeek.Monday, "mon" },
    { DayOfWeek.Tuesday, "tue" },
    { DayOfWeek.Wednesday, "wed" },
    { DayOfWeek.Thursday, "thu" },
    { DayOfWeek.Friday, "fri" },
    { DayOfWeek.Saturday, "sat" }
  };

  /// <summary>
  /// Indexed by the DayOfWeek value, which starts at Sunday = 0.
  /// </summary>
  private static readonly string[] dayLabels = ["日", "月", "火", "水", "木", "金", "土"];

  internal static HashSet<TermObject> TermList { get; } = [];

  internal static TermObject CurrentTermObject => new(CurrentYear, CurrentTerm);

  /// <summary>
  /// Year and Term are stored in TermInfo, so setting them on a deserialized object replaces the
  /// current-term defaults.
  /// </summary>
  [XmlAttribute("year")]
  public int Year
  {
    get => TermInfo.Year;
    set => TermInfo.Year = value;
  }

  [XmlIgnore]
  internal Config.SerializableEnum<Terms> Term
  {
    get => TermInfo.Term;
    set => TermInfo.Term = value;
  }

  [XmlAttribute("term")]
  public string TermStr
  {
    get => Term.Value;
    set => Term = new Config.SerializableEnum<Terms> { Value = value };
  }

  [XmlIgnore]
  internal DayOfWeek? OpenDayOfWeek { get; set; }

  [XmlAttribute("day")]
  public string Day
  {
    // "-" stands for a slot with no weekday.
    get => OpenDayOfWeek == null ? "-" : days[(DayOfWeek)OpenDayOfWeek];
    set
    {
      try
      {
        // An unknown code such as "-" makes First throw, and the slot is left without a weekday.
        OpenDayOfWeek = days.First(x => x.Value == value).Key;
      }
      catch (InvalidOperationException)
      {
        OpenDayOfWeek = null;
      }
    }
  }

  [XmlAttribute("period")]
  public int Period { get; set; }

  internal TermObject TermInfo { get; set; } = new TermObject();

  public LecturePeriod() { }

  public LecturePeriod(int year, Terms term, DayOfWeek? day, int period)
  {
    this.Year = year;
    this.Term = term;
    this.OpenDayOfWeek = day;
    this.Period = period;
  }

  /// <summary>
  /// Monday, period 2 prints as "月2".
  /// </summary>
  public override string ToString() => OpenDayOfWeek == null ?
      "-" :
      $"{dayLabels[(int)OpenDayOfWeek]}{Period}";

  /// <summary>
  /// Year and term are ignored, so the same weekday and period in different terms compare equal;
  /// GetHashCode uses the same two fields to stay consistent with this.
  /// </summary>
  public override bool Equals(object? obj) => obj is LecturePeriod period &&
                                              OpenDayOfWeek == period.OpenDayOfWeek &&
                                              Period == period.Period;

  public override int GetHashCode() => (OpenDayOfWeek, Period).GetHashCode();
}
