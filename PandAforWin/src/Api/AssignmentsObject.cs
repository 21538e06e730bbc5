/*
 * Packs a list of assignment entries into a JSON message whose internal type is "remind". It is
 * built either empty or from configured assignments looked up by Guid, and it serializes to
 * compact UTF-8 JSON text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PandA.Api
{
  public class AssignmentsObject : JsonObjectBase
  {
    protected override string InternalType { get; set; } = "remind";

    [JsonPropertyName("assignments")]
    public List<AssignmentObject> Assignments { get; set; }

    public AssignmentsObject()
    {
      Assignments = new List<AssignmentObject>();
    }

    internal AssignmentsObject(List<Guid> guids)
    {
      // Each Guid becomes one entry, in list order.
      Assignments = new List<AssignmentObject>(guids.Count);
      foreach (var guid in guids)
      {
        Assignments.Add(new AssignmentObject(guid));
      }
    }

    public override string Serialize()
    {
      // Serializing is refused while JsonType is null or empty.
      if (string.IsNullOrEmpty(JsonType))
      {
        throw new InvalidOperationException();
      }
      var options = new JsonSerializerOptions { WriteIndented = false };
      var data = JsonSerializer.SerializeToUtf8Bytes(this, options);
      return Encoding.UTF8.GetString(data);
    }
  }
}
