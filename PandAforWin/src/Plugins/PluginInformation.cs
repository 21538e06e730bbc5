using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace PandA.Plugins
{
    /// <summary>
    /// What PluginManager keeps of a loaded plugin: its type's Guid, its assembly, and what the plugin says of itself.
    /// </summary>
    internal sealed class PluginInformation
    {
        internal Guid Guid { get; }
        internal Assembly Assembly { get; }
        internal string Name { get; }
        internal string Description { get; }
        internal IEnumerable<ToolStripItem> Menu { get; }
        internal Icon Icon { get; }

        internal PluginInformation(Guid guid, Assembly assembly, string name, string description, IEnumerable<ToolStripItem> menu, Icon icon)
        {
            Guid = guid;
            Assembly = assembly;
            Name = name;
            Description = description;
            Menu = menu;
            Icon = icon;
        }
    }
}
