/*
 * Converts a deserialized alert into an internal Alert by reading the "time" entry of its
 * EventDate as a 64-bit number and turning it into a DateTime.
 */
using System;
using PandA.Alerts.Json;
using PandA.Utils;

namespace PandA.Alerts {
    internal sealed class Alert {
        internal DateTime EventDate { get; set; }
        internal int Id { get; set; }

        internal Alert () {

        }

        public static explicit operator Alert (JsonAlert json) {
            return new Alert {
                EventDate = TimeConverter.ToDateTime (((System.Text.Json.JsonElement) json.EventDate ["time"]).GetInt64 ()),
                Id = json.Id
            };
        }
    }
}
