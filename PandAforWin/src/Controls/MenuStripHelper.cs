/*
 * Adds Add extension methods so the menu-building code can append items the same way to the menu
 * bar and to submenus.
 */
namespace PandA.Controls;

internal static class MenuStripHelper
{
  /// <summary>
  /// A submenu's children go into DropDownItems, while top-level menus go into the strip's Items,
  /// whose Add returns the new index.
  /// </summary>
  internal static void Add(this ToolStripMenuItem @this, ToolStripMenuItem item) => @this.DropDownItems.Add(item);

  internal static int Add(this MenuStrip @this, ToolStripMenuItem item) => @this.Items.Add(item);
}
