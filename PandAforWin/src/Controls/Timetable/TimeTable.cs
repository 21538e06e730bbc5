/*
 * Draws a 5 by 5 weekly timetable of LectureCell controls with day and period header labels, which
 * are kept on the table's parent, not inside it. OnParentChanged and OnLocationChanged move them
 * so they follow the table. MakeTable clears the grid and labels the axes for the configured
 * layout. It then fills cells through SetLecture from the lecture time table and its aliases, and
 * a click raises CellClicked with the cell's Id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using PandA.Assignments;
using PandA.Config;
using PandA.Lectures;
using PandA.Utils;

namespace PandA.Controls.Timetable
{
	[System.ComponentModel.DesignerCategory("Code")]
	internal sealed class TimeTable : Control
	{
		internal static readonly string[] DayLabels = { "月", "火", "水", "木", "金" };
		internal static readonly string[] PeriodLabels = { "1", "2", "3", "4", "5" };
		private readonly Label[] days;
		private readonly Label[] periods;
		/// <summary>
		/// The first index is the screen column (Left) and the second the row (Top).
		/// </summary>
		private readonly LectureCell[,] cells;
		/// <summary>
		/// tabel-->[row,col] Properties.
		/// </summary>
		internal LectureCell this[int row, int col] => cells[row, col];

		internal event CellClickedEventHandler CellClicked;

		/// <summary>
		/// 提出課題アイコンの表示
		/// </summary>
		internal bool ShowAssignments { get; set; } = true;

		internal TimeTable()
		{
			//Create Label[5]
			(days = new Label[5]).For(
				i => days[i] = new Label
				{
					Top = 0,
					Left = 80 * i + 35,
					Width = 75,
					Height = 30,
					TextAlign = ContentAlignment.MiddleCenter,
					Parent = this,
				});

			//Create Label[5]
			(periods = new Label[5]).For(
				i => periods[i] = new Label
				{
					Top = 80 * i + 35,
					Left = 0,
					Width = 30,
					Height = 75,
					TextAlign = ContentAlignment.MiddleCenter,
					Parent = this,
				});

			//Create LectureCell[5,5]
			foreach (var (iRow, iCol) in (cells = new LectureCell[5, 5]).Range())
			{
				cells[iRow, iCol] = new LectureCell
				{
					Top = 80 * iCol + 35,
					Left = 80 * iRow + 35,
					Size = new Size(75, 75),
					Parent = this,
				};

				//Attach event-handler
				cells[iRow, iCol].Click += (sender, e) =>
				{
					if (sender is LectureCell c)
					{
						OnCellClicked(new CellClickedEventArgs(c.Id));
					}
				};
			}
		}

		private void OnCellClicked(CellClickedEventArgs e)
		{
			CellClicked?.Invoke(this, e);
		}

		/// <summary>
		/// メインフォームの時間割に講義情報をセット
		/// </summary>
		internal void MakeTable()
		{
			MakeTable(LecturePeriod.CurrentTermObject);
		}

		/// <summary>
		/// メインフォームの時間割に講義情報をセット
		/// </summary>
		/// <param name="current">現在の学年・学期 (<see cref="LecturePeriod.CurrentTermObject"/> の値)</param>
		internal void MakeTable(TermObject current)
		{
			// The whole rebuild runs in one ControlDrawingSuspender scope, disposed even if an
			// exception escapes.
			using (new ControlDrawingSuspender(this))
			{
				string[] dayLabels, periodLabels;

				//時間割のレイアウトに従って表示を作成する


				if (ConfigManager.TimetableLayout == TimetableLayout.Classic)
				{
					dayLabels = DayLabels;
					periodLabels = PeriodLabels;
				}
				else
				{
					// The header texts swap in the other layout, matching the swapped indexing in
					// SetLecture.
					dayLabels = PeriodLabels;
					periodLabels = DayLabels;
				}

				//時間割（授業名の欄）を空っぽにして，
				//一旦全ての講義を未登録扱いとする
				for (int i = 0; i < 5; i++)
				{
					days[i].Text = dayLabels[i];
					periods[i].Text = periodLabels[i];

					for (int j = 0; j < 5; j++)
					{
						//空欄でセットしておく
						cells[i, j].Reset();
					}
				}

				//時間割データをもとに再構築する

				//現在日時 (UTC)
				var now = DateTime.UtcNow;

				//lecture_time 定義に従って情報を抽出
				foreach (var (id, time) in Lecture.LectureTime.Items())
				{
					// Aliases reuse the same id, so their cells show the same name; where two
					// entries share a slot, the later call wins.
					SetLecture(id, time, current, now);

					//別名も同様の時限を占有する
					foreach (var alias in ConfigManager.PeriodAliases[id])
					{
						SetLecture(id, alias.Period, current, now);
					}
				}

				//他の初期化タスク
				Kernel.UpdateLecturesList();
			}
		}

		/// <summary>
		/// Places one lecture if it is in the current year and term, on day 1 to 5 and in period 1
		/// to 5; anything else is ignored. Classic indexes [day, period], so day 3, period 2 lands
		/// in cells[2,1], at Left 195 and Top 115 from the table's origin.
		/// </summary>
		private void SetLecture(
			string id,
			LecturePeriod time,
			TermObject current,
			DateTime now)
		{
			//年度
			if (time.Year != current.Year)
			{
				return;
			}

			//学期
			if (time.Term != current.Term)
			{
				return;
			}

			//曜日
			//LecturePeriod の曜日表記 (1 - 5) を LectureCell の曜日表記 (0 - 4) に変換
			int iDayOfWeek = (int)time.OpenDayOfWeek.GetValueOrDefault() - 1;
			// A missing day reads as 0 and becomes -1, so it is rejected here.
			if (iDayOfWeek < 0 || iDayOfWeek >= 5)
			{
				return;
			}

			//時限
			//LecturePeriod の時限表記 (1 - 5) を LectureCell の時限表記 (0 - 4) に変換
			int iPeriod = time.Period - 1;
			if (iPeriod < 0 || iPeriod >= 5)
			{
				return;
			}

			//各授業をテーブルに格納する
			LectureCell cell = ConfigManager.TimetableLayout == TimetableLayout.Classic
				? this[iDayOfWeek, iPeriod]
				: this[iPeriod, iDayOfWeek];

			cell.Id = id;
			cell.Text = Lecture.LectureNames[id];

			cell.ApplyAppropriateWordWrap();

			//ホバーしたときのメッセージ
			if (!ShowAssignments)
			{
				return;
			}

			// The cell is colored by the time left, which is negative once DueTime has passed.
			if (ConfigManager.Assignments.GetPressing(id) is Assignment pressing)
			{
				var diff = pressing.DueTime - now;
				cell.SetPressingColor(diff);
				Kernel.SetToolTip(cell, RemainItem.Format(diff));
			}
			else
			{
				Kernel.SetToolTip(cell, "未提出課題なし");
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			// Moves labels and cells onto the table's parent as siblings, replacing the Parent =
			// this set during construction.
			foreach (var (day, period) in IterateHelper.Zip((days, periods)))
			{
				day.Parent = period.Parent = Parent;
			}

			foreach (var cell in cells)
			{
				cell.Parent = Parent;
			}
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);

			// Each position is the constructor's offset plus the table's location, so with Left
			// 10, day label 1 goes to Left 125.
			foreach (var (i, (day, period)) in IterateHelper.Zip((days, periods)).Enumerate())
			{
				day.Top = Top;
				day.Left = 80 * i + 35 + Left;

				period.Top = 80 * i + 35 + Top;
				period.Left = Left;
			}

			foreach (var (row, col, cell) in cells.Enumerate())
			{
				cell.Top = 80 * col + 35 + Top;
				cell.Left = 80 * row + 35 + Left;
			}
		}
	}
}
