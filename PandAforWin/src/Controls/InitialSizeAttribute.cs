/*
 * Attribute holding a width and height for a class, at most one per class and inherited by
 * subclasses; both default to 0.
 */
#nullable enable

using System;

namespace PandA.Controls
{
  [AttributeUsage( AttributeTargets.Class, AllowMultiple = false, Inherited = true )]
  internal class InitialSizeAttribute : Attribute {
    public int Width { get; set; }

    public int Height { get; set; }
  }
}
