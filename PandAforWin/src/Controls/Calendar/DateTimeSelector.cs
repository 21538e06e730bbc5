/*
 * A dialog for picking a date and time. The year and month spinners redraw a six-by-seven grid of
 * day cells, clicking a cell chooses the day, and the hour and minute spinners set the time. The
 * chosen day is kept in the day field, and UpdateTime rebuilds the preview label from that field
 * and the spinners. Each spinner allows one step past its valid ends, and its handler turns that
 * step into a carry: minute into hour, hour into day, month into year.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PandA.Properties;

namespace PandA.Controls.Calendar
{
	sealed class DateTimeSelector : Form
	{
		private const int SUNDAY = 0;
		private const int MONDAY = 1;

		private readonly ExtendedNumericUpDown year;
		private readonly ExtendedNumericUpDown month;
		private readonly ExtendedNumericUpDown hour;
		private readonly ExtendedNumericUpDown minute;
		private readonly Cell[,] cells;
		private readonly Label[] days;
		private int day;
		private readonly Label dateLabel;

		internal DateTimeSelector(DateTime dateTime) : this(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute) { }
		internal DateTimeSelector(int year, int month, int day) : this(year, month, day, 17, 0) { }
		internal DateTimeSelector(int year, int month, int day, int hour, int minute)
		{
			Text = "日時を選択";
			MaximumSize = MinimumSize = Size = new Size(605, 500);
			MaximizeBox = false;
			SizeGripStyle = SizeGripStyle.Hide;
			Icon = Resources.Icon;
			this.year = new ExtendedNumericUpDown()
			{
				Minimum = Kernel.SUPPORT_START,
				Maximum = Kernel.SUPPORT_END,
				Value = year,
				TextAlign = HorizontalAlignment.Right,
				Increment = 1,
				ScrollIncrement = 1,
				Size = new Size(70, 25),
				Top = 30,
				Left = 100,
				Parent = this
			};
			this.year.ValueChanged += SetDays;
			Label label_year = new()
			{
				Text = "年",
				TextAlign = ContentAlignment.MiddleCenter,
				Size = new Size(25, 25),
				Top = 30,
				Left = 170,
				Parent = this
			};
			// Month runs 0..13 so that stepping past January or December reaches MonthChanged,
			// which turns 0 and 13 into a change of year.
			this.month = new ExtendedNumericUpDown()
			{
				Minimum = 0,
				Maximum = 13,
				Value = month,
				TextAlign = HorizontalAlignment.Right,
				Increment = 1,
				ScrollIncrement = 1,
				Size = new Size(50, 25),
				Top = 30,
				Left = 200,
				Parent = this
			};
			this.month.ValueChanged += MonthChanged;
			Label label_month = new()
			{
				Text = "月",
				TextAlign = ContentAlignment.MiddleCenter,
				Size = new Size(25, 25),
				Top = 30,
				Left = 250,
				Parent = this
			};
			// -1 and 24 are carry values that HourChanged turns into the previous or next day. The
			// minute spinner's -1 and 60 carry into the hour the same way.
			this.hour = new ExtendedNumericUpDown()
			{
				Minimum = -1,
				Maximum = 24,
				Value = hour,
				TextAlign = HorizontalAlignment.Right,
				Increment = 1,
				ScrollIncrement = 1,
				Size = new Size(50, 25),
				Top = 320,
				Left = 410,
				Parent = this
			};
			this.hour.ValueChanged += HourChanged;
			Label label_hour = new()
			{
				Text = "時",
				TextAlign = ContentAlignment.MiddleCenter,
				Size = new Size(25, 25),
				Top = 320,
				Left = 460,
				Parent = this
			};
			this.minute = new ExtendedNumericUpDown()
			{
				Minimum = -1,
				Maximum = 60,
				Value = minute,
				TextAlign = HorizontalAlignment.Right,
				Increment = 1,
				ScrollIncrement = 1,
				Size = new Size(50, 25),
				Top = 320,
				Left = 485,
				Parent = this
			};
			this.minute.ValueChanged += MinuteChanged;
			Label label_minute = new()
			{
				Text = "分",
				TextAlign = ContentAlignment.MiddleCenter,
				Size = new Size(25, 25),
				Top = 320,
				Left = 535,
				Parent = this
			};
			this.day = day;
			days = new Label[7];
			for (var i = 0; i < 7; i++)
			{
				days[i] = new Label()
				{
					TextAlign = ContentAlignment.BottomCenter,
					Size = new Size(50, 25),
					Top = 75,
					Left = 30 + (51 * i),
					Parent = this
				};
			}
			// Cells are indexed cells[row, column]. The 1st falls in column 6 at the latest, so a
			// 31-day month uses at most 37 of the 42 cells.
			cells = new Cell[6, 7];
			for (var x = 0; x < 6; x++)
			{
				for (var y = 0; y < 7; y++)
				{
					cells[x, y] = new Cell()
					{
						Top = 105 + (51 * x),
						Left = 30 + (51 * y),
						Parent = this
					};
					cells[x, y].CellClick += (sender, e) =>
					{
						this.day = e.Day;
						UpdateTime();
					};
					// A double click returns that day at once. Close is queued with BeginInvoke,
					// so it runs after this click handling has finished.
					cells[x, y].CellDoubleClick += (sender, e) =>
					{
						returnValue = CreateDateTime(e.Day);
						BeginInvoke(new Action
							(() => Close())
						);
					};
				}
			}
			var box_disp = new GroupBox()
			{
				Text = "表示形式",
				Size = new Size(150, 100),
				Top = 105,
				Left = 410,
				Parent = this
			};
			var start_with_mon = new RadioButton()
			{
				Text = "月曜始まり",
				Checked = true,
				Size = new Size(120, 25),
				Top = 25,
				Left = 20,
				Parent = box_disp
			};
			start_with_mon.CheckedChanged += (sender, e) =>
			{
				// Only this radio button has a handler. Checking the Sunday button in the same
				// group unchecks this one, which raises this CheckedChanged as well.
				start = start_with_mon.Checked ? MONDAY : SUNDAY;
				SetDays();
			};
			_ = new RadioButton()
			{
				Text = "日曜始まり",
				Checked = false,
				Size = new Size(120, 25),
				Top = 55,
				Left = 20,
				Parent = box_disp
			};
			dateLabel = new Label()
			{
				Width = 150,
				Top = 370,
				Left = 410,
				Parent = this
			};
			var button_ok = new Button()
			{
				Text = "OK",
				Size = new Size(70, 25),
				Top = 410,
				Left = 410,
				Parent = this
			};
			button_ok.Click += (sender, e) =>
			{
				returnValue = CreateDateTime(this.day);
				Close();
			};
			SetDays();
			var button_cancel = new Button()
			{
				Text = "キャンセル",
				Size = new Size(70, 25),
				Top = 410,
				Left = 490,
				Parent = this
			};
			button_cancel.Click += (sender, e) => Close();
		}
		private int start = MONDAY;
		private DateTime returnValue = InvalidDate;
		internal static readonly DateTime InvalidDate = new(1, 1, 1);
		private static readonly string[] dayLabels = new string[] { "日", "月", "火", "水", "木", "金", "土" };

		/// <summary>
		/// Seconds are always zero. The day must exist in the spinners' month, which SetDays keeps
		/// true by clamping.
		/// </summary>
		private DateTime CreateDateTime(int day)
			=> new(year.ValueAsInt, month.ValueAsInt, day, hour.ValueAsInt, minute.ValueAsInt, 0);
		private void MonthChanged(object sender, EventArgs e)
		{
			// Below 1 the month goes to December of the previous year, and above 12 to January of
			// the next. At the first or last supported year it is held at 1 or 12 instead. A month
			// already in range only redraws the grid.
			if (month.ValueAsInt < 1)
			{
				if (year.ValueAsInt == Kernel.SUPPORT_START)
				{
					month.ValueAsInt = 1;
					return;
				}
				month.ValueAsInt = 12;
				year.ValueAsInt--;
			}
			else if (month.ValueAsInt > 12)
			{
				if (year.ValueAsInt == Kernel.SUPPORT_END)
				{
					month.ValueAsInt = 12;
					return;
				}
				month.ValueAsInt = 1;
				year.ValueAsInt++;
			}
			else SetDays();
		}

		private void HourChanged(object sender, EventArgs e)
		{
			// Example: at 2023/03/01 00:xx, stepping the hour to -1 sets it to 23 and moves to
			// 2023/02/28. If the previous day falls before the first supported year, the hour goes
			// back to 0.
			if (hour.ValueAsInt < 0)
			{
				hour.ValueAsInt = 23;
				var previous = CreateDateTime(day).AddDays(-1);
				if (previous.Year < year.Minimum)
				{
					hour.ValueAsInt = 0;
					return;
				}
				// The day is set before the year and month, and SetDays runs last, so the grid is
				// drawn with the final day whatever redraws the spinner changes cause.
				day = previous.Day;
				year.Value = previous.Year;
				month.Value = previous.Month;
				SetDays();
			}
			else if (hour.ValueAsInt > 23)
			{
				hour.ValueAsInt = 0;
				var next = CreateDateTime(day).AddDays(1);
				if (next.Year > year.Maximum)
				{
					hour.ValueAsInt = 23;
					return;
				}
				day = next.Day;
				year.Value = next.Year;
				month.Value = next.Month;
				SetDays();
			}
			else UpdateTime();
		}
		private void MinuteChanged(object sender, EventArgs e)
		{
			// The minute wraps and the hour moves by one, which leaves any change of day to
			// HourChanged.
			if (minute.ValueAsInt < 0)
			{
				minute.ValueAsInt = 59;
				hour.ValueAsInt--;
			}
			else if (minute.ValueAsInt > 59)
			{
				minute.ValueAsInt = 0;
				hour.ValueAsInt++;
			}
			else UpdateTime();
		}

		/// <summary>
		/// Hides Form.ShowDialog, so only calls made through a DateTimeSelector reference get the
		/// DateTime. The returned value is the choice read as local time and converted to UTC, or
		/// InvalidDate converted the same way when the dialog closes without OK or a double click.
		/// </summary>
		internal new DateTime ShowDialog()
		{
			returnValue = InvalidDate;
			base.ShowDialog();
			return returnValue.ToUniversalTime();
		}

		private void SetDays(object sender, EventArgs e) => SetDays();

		private void SetDays()
		{
			this.BeginControlUpdate();
			for (var i = 0; i < 7; i++)
			{
				// Rotates the header row by the week start. With Monday first, column 0 shows
				// dayLabels[1] (月) and column 6 wraps round to dayLabels[0] (日).
				days[i].Text = dayLabels[(i + this.start) % 7];
			}
			var year = this.year.ValueAsInt;
			var month = this.month.ValueAsInt;
			// Keeps the chosen day valid when the month gets shorter: day 31 moving to February
			// 2023 becomes 28.
			if (this.day > DateTime.DaysInMonth(year, month)) this.day = DateTime.DaysInMonth(year, month);
			foreach (var cell in cells)
			{
				cell.Reset();
			}
			// Gives the column of the 1st. For March 2023 (the 1st is a Wednesday, 3) with Monday
			// first: (3 - 1 + 7) % 7 = 2.
			var start = (int)(new DateTime(year, month, 1).DayOfWeek - this.start + 7) % 7;
			for (var day = 1; day <= DateTime.DaysInMonth(year, month); day++)
			{
				// Day d sits at position d + start - 1, counted row by row. With start 2, day 5
				// lands at row 0, column 6, and day 6 at row 1, column 0.
				cells[(day + start - 1) / 7, (day + start + 6) % 7].Set(day);
			}
			UpdateTime();
			this.EndControlUpdate();
		}

		private void UpdateTime(object sender, EventArgs e) => UpdateTime();
		private void UpdateTime() => dateLabel.Text = CreateDateTime(day).ToString(@"yyyy/MM/dd HH時mm分");
	}
}
