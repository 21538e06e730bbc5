/*
 * Carries one assignment in JSON form: its lecture name, title, due time as Unix seconds and a
 * remind value, either filled by deserialization or copied from the configured assignment stored
 * under a Guid.
 */
using System;
using System.Text.Json.Serialization;

namespace PandA.Api
{
  public class AssignmentObject
  {
    private readonly static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    [JsonPropertyName("lecture")]
    public string Lecture { get; set; }
    [JsonPropertyName("title")]
    public string Title { get; set; }
    [JsonIgnore]
    internal DateTime Due { get; set; }
    [JsonPropertyName("due")]
    public double DueUnix
    {
      // Seconds since the UTC epoch, for example a Due of 1970-01-02 00:00 UTC gives 86400.
      get { return (Due - epoch).TotalSeconds; }
      set { Due = epoch.AddSeconds(value); }
    }
    [JsonPropertyName("remain")]
    public int RemainHours { get; set; }

    public AssignmentObject()
    {

    }

    internal AssignmentObject(Guid guid)
    {
      var asm = Config.ConfigManager.Assignments[guid];
      Lecture = asm.Lecture.Name;
      Title = asm.Name;
      Due = asm.DueTime;
      RemainHours = (int)asm.Remind;
    }
  }
}
