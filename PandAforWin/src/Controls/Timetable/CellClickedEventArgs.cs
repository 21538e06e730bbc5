/*
 * Event data that carries only a string Id, set once when constructed.
 */
using System;

namespace PandA.Controls.Timetable {
    internal class CellClickedEventArgs : EventArgs {
        internal string Id { get; }
        internal CellClickedEventArgs(string id) {
            this.Id = id;
        }
    }
}
