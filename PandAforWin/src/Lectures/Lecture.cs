/*
 * Keeps process-wide tables that map lecture ids to names and to weekly periods, and builds
 * Lecture objects from them. Replacing the period table through LectureTime raises
 * LectureTimeUpdated. The tables can be filled once from stored assignments, and a period can be
 * looked up back to a lecture name.
 */
using PandA.Config;

namespace PandA.Lectures;

[Serializable]
[XmlRoot("lecture")]
public sealed class Lecture
{
  internal static Dictionary<string, string>? LectureNames { get; set; }

  private static Dictionary<string, LecturePeriod>? _lectureTime;

  internal static Dictionary<string, LecturePeriod>? LectureTime
  {
    get => _lectureTime;
    set
    {
      _lectureTime = value;
      // Subscribers are notified only when the whole table is assigned through this property;
      // writes into the dictionary or to _lectureTime do not raise the event.
      OnLectureTimeUpdated(EventArgs.Empty);
    }
  }

  internal static event EventHandler? LectureTimeUpdated;

  [XmlText]
  public string? Name { get; set; }

  [XmlAttribute("id")]
  public string Id { get; set; }

  [XmlElement("period")]
  public LecturePeriod? Time { get; set; }

  /// <summary>
  /// XMLシリアライザ用空白コンストラクタ
  /// </summary>
  public Lecture() { }

  /// <summary>
  /// Requires both tables to be loaded. An id without a name throws ArgumentException, and an id
  /// without a period gets a null Time.
  /// </summary>
  public Lecture(string id)
  {
    this.Id = id;
    try
    {
      Name = LectureNames![id];
    }
    catch (KeyNotFoundException)
    {
      throw new ArgumentException();
    }

    if (LectureTime!.TryGetValue(id, out LecturePeriod? period))
      Time = period;
    else
      Time = null;
  }

  public Lecture(string id, string name)
  {
    this.Id = id;
    this.Name = name;
  }

  internal static bool listInitialized = false;

  /// <summary>
  /// Runs at most once per process because of listInitialized. It merges into existing tables, and
  /// when several assignments share a lecture id, the last one's name and time win. It writes
  /// _lectureTime directly, so no update event is raised.
  /// </summary>
  internal static void MakeListFromAssignment()
  {
    if (listInitialized) return;

    DebugAssist.DebugPrint("Collecting lecture information from local data.");
    listInitialized = true;

    LectureNames ??= [];
    _lectureTime ??= [];

    foreach (var assignment in ConfigManager.Assignments!)
    {
      Lecture lecture = assignment.Lecture;
      LectureNames[lecture.Id] = lecture.Name!;
      if (lecture.Time != null) _lectureTime[lecture.Id] = lecture.Time;
    }
  }

  internal static void OnLectureTimeUpdated(EventArgs e) => LectureTimeUpdated?.Invoke(null, e);

  public override string ToString() => Name!;

  /// <summary>
  /// Returns the name of the first lecture found whose period equals the given one by weekday and
  /// period, skipping null periods. It returns null when no table is loaded or nothing matches.
  /// </summary>
  internal static string? GetNameFromPeriod(LecturePeriod period)
  {
    if (LectureTime == null) return null;

    try
    {
      string id = LectureTime.First(x => x.Value?.Equals(period) ?? false).Key;
      return LectureNames![id];
    }
    catch (InvalidOperationException)
    {
      return null;
    }
  }
}
