/*
 * Tags a single field with a ResizeType value, which is given to the constructor and read back
 * through the ResizeType property.
 */
namespace PandA.Controls
{
    using System;

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    internal class ResizeModeAttribute : Attribute
    {
        internal ResizeType ResizeType { get; set; }

        internal ResizeModeAttribute(ResizeType resizeType)
        {
            this.ResizeType = resizeType;
        }
    }
}
