/*
 * Declares an interface for passing key events on, and a flags enum naming which edges and sizes
 * change on resize.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PandA.Utils;
using Path = System.IO.Path;

namespace PandA.Controls
{
	interface IHandleKeyEvents
	{
		void OnKeyDown(KeyEventArgs e);
		void OnKeyUp(KeyEventArgs e);
	}
	/// <summary>
	/// The low nibble holds horizontal bits and the high nibble vertical ones; AdjustSize is
	/// AdjustWidth|AdjustHeight and AdjustPosition is AdjustLeft|AdjustTop.
	/// </summary>
	[Flags]
	enum ResizeType : byte
	{
		Fixed          = 0b00000000,
		AdjustWidth    = 0b00000001,
		AdjustLeft     = 0b00000010,
		AdjustHeight   = 0b00010000,
		AdjustTop      = 0b00100000,
		AdjustSize     = 0b00010001,
		AdjustPosition = 0b00100010,
	}
}
