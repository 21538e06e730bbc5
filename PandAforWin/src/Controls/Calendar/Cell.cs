/*
 * A square calendar button that shows one day of a month and raises CellClick and CellDoubleClick
 * with that day number. The owning form calls Set to show a day and Reset to hide the cell between
 * months. Day keeps the last value set, and both events read it when they are raised.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PandA.Controls.Calendar
{
	internal sealed class Cell : Button
	{
		/// <summary>
		/// Width and height in pixels. The selector places cells 51 pixels apart, which leaves one
		/// pixel between neighbours.
		/// </summary>
		internal const int CELL_SIZE = 50;
		internal int Day { get; set; }
		internal delegate void CellClickEventHandler(object sender, CellClickEventArgs e);
		internal event CellClickEventHandler CellClick;
		internal event CellClickEventHandler CellDoubleClick;
		internal Cell()
		{
			TextAlign = ContentAlignment.MiddleCenter;
			FlatStyle = FlatStyle.Flat;
			FlatAppearance.BorderColor = Color.Black;
			BackColor = Color.White;
			Size = new Size(CELL_SIZE, CELL_SIZE);
			// Buttons do not raise DoubleClick by default. Turning on StandardDoubleClick lets
			// DoubleClick fire, and with it CellDoubleClick.
			SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
			Click += OnCellClick;
			DoubleClick += OnDoubleClick;
		}
		internal void Reset()
		{
			Text = string.Empty;
			Visible = false;
		}
		internal void Set(int day)
		{
			Day = day;
			Text = Day.ToString();
			Visible = true;
		}
		private void OnCellClick(object sender, EventArgs e)
		{
			OnCellClick(new CellClickEventArgs(Day));
		}
		private void OnCellClick(CellClickEventArgs e) => CellClick?.Invoke(this, e);
		private void OnDoubleClick(object sender, EventArgs e) => OnCellDoubleClick(new CellClickEventArgs(Day));
		private void OnCellDoubleClick(CellClickEventArgs e) => CellDoubleClick?.Invoke(this, e);

		/// <summary>
		/// Arrow keys pressed without Alt count as input keys, so they reach the cell's key
		/// handling instead of moving focus to another control.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData.HasFlag(Keys.Alt)) return base.IsInputKey(keyData);
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Right:
				case Keys.Left:
				case Keys.Up:
				case Keys.Down:
					return true;
				default: return base.IsInputKey(keyData);
			}
		}
		protected override void OnKeyDown(KeyEventArgs e) => base.OnKeyDown(e);
	}
	sealed class CellClickEventArgs : EventArgs
	{
		internal int Day { get; }
		internal CellClickEventArgs(int day)
		{
			Day = day;
		}
	}
}
