/*
 * Dialog that lets the user add an extra weekly period to a lecture of the current term. A click
 * on a free timetable cell stores its two-digit Id as the selected day and period, and the combo
 * box lists lectures that have a scheduled weekday. The add button records a LecturePeriodAlias in
 * ConfigManager and saves the configuration. MakeTable rebuilds the grid after each addition,
 * giving free cells their day-period Id and disabling the rest. Escape closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PandA.Config;
using PandA.Controls.Timetable;
using PandA.Lectures;
using PandA.Utils;

namespace PandA.Controls.Lectures
{
    [DesignerCategory("Code")]
    internal sealed class AddLecturePeriodForm : Form
    {
        private readonly TimeTable timeTable;
        private readonly ComboBox cb_name;
        private readonly Label lb_period;

        /// <summary>
        /// Id of the clicked cell: the first digit is the day, 0 Monday to 4 Friday, and the second
        /// is the zero-based period; it is null until a cell is clicked.
        /// </summary>
        private string? selectedPeriod;

        internal AddLecturePeriodForm()
        {
            this.Text = "開講時限を追加";
            this.MinimumSize = this.MaximumSize = this.Size = new Size(500, 600);
            this.MaximizeBox = false;
            // Lets the form see Escape in OnKeyDown even when a child control has focus.
            this.KeyPreview = true;

            this.timeTable = new TimeTable()
            {
                Top = 20,
                Left = 20,
                ShowAssignments = false,
                Parent = this,
            };
            this.timeTable.CellClicked += this.SelectedPeriodChanged;

            Label label_name = new Label();
            label_name.Text = "科目名:";
            label_name.Top = 490;
            label_name.Left = 55;
            label_name.Width = 80;
            label_name.Parent = this;
            this.cb_name = new ComboBox()
            {
                Top = 490,
                Left = 135,
                Width = 200,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Parent = this,
            };

            // Only lectures with a weekday in the current term are offered, sorted by their
            // period.
            var temp = Lecture.LectureTime
                .Where(time => time.Value.OpenDayOfWeek.HasValue && time.Value.TermInfo == LecturePeriod.CurrentTermObject)
                .OrderBy(time => time.Value);
            // Measures each item's text so the drop-down is as wide as the longest entry plus 20
            // pixels, while the box itself stays 200 wide.
            using (var graphics = this.cb_name.CreateGraphics())
            {
                var font = this.cb_name.Font;
                var dropWidth = 0;
                foreach (var pair in temp)
                {
                    var id = pair.Key;
                    var lecturePeriod = pair.Value;
                    var name = Lecture.LectureNames[id];
                    var item = new LectureDropDownItem(id, name, lecturePeriod);
                    this.cb_name.Items.Add(item);
                    dropWidth = (int)Math.Max(dropWidth, graphics.MeasureString(item.ToString(), font).Width);
                }
                this.cb_name.DropDownWidth = dropWidth + 20;
            }

            Label period_label = new Label();
            period_label.Text = "開講時限:";
            period_label.Top = 520;
            period_label.Left = 55;
            period_label.Width = 80;
            period_label.Parent = this;
            this.lb_period = new Label()
            {
                Text = "-",
                Top = 520,
                Left = 135,
                Width = 100,
                Parent = this,
            };

            var button_add = new Button()
            {
                Text = "追加",
                Top = 490,
                Left = 370,
                Size = new Size(80, 40),
                Parent = this,
            };
            button_add.Click += this.Add;

            this.MakeTable();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
            base.OnKeyDown(e);
        }

        private void SelectedPeriodChanged(object sender, CellClickedEventArgs e)
        {
            this.selectedPeriod = e.Id;
            // Updates the period label at once by building the period from the new Id.
            this.lb_period.Text = this.GetSelectedPeriod().ToString();
        }

        /// <summary>
        /// The null-forgiving operator relies on callers having a selected Id; a first digit
        /// outside 0 to 4 gives a null day.
        /// </summary>
        private DayOfWeek? GetSelectedDay() => this.selectedPeriod!.Substring(0, 1) switch
        {
            "0" => DayOfWeek.Monday,
            "1" => DayOfWeek.Tuesday,
            "2" => DayOfWeek.Wednesday,
            "3" => DayOfWeek.Thursday,
            "4" => DayOfWeek.Friday,
            _ => (DayOfWeek?)null
        };

        /// <summary>
        /// Reads the second digit of the Id, and GetSelectedPeriod adds 1, so Id "23" means
        /// Wednesday, period 4.
        /// </summary>
        private int GetSelectedTime() => int.Parse(this.selectedPeriod!.Substring(1, 1));

        private LecturePeriod GetSelectedPeriod() => new LecturePeriod
        {
            TermInfo = LecturePeriod.CurrentTermObject,
            OpenDayOfWeek = this.GetSelectedDay(),
            Period = this.GetSelectedTime() + 1,
        };

        /// <summary>
        /// Reports whether the chosen slot is already taken, either as a lecture's own time or as
        /// any alias of any lecture, comparing with ==.
        /// </summary>
        private bool CheckExists()
        {
            var time = this.GetSelectedPeriod();
            foreach (var (id, d) in Lecture.LectureTime.Items())
            {
                if (d == time)
                    return true;

                foreach (var alias in ConfigManager.PeriodAliases[id])
                {
                    if (alias.Period == time)
                        return true;
                }
            }

            return false;
        }

        private void Add(object? sender, EventArgs e)
        {
            // Does nothing unless a cell and a lecture are both chosen and the slot is still free;
            // no message is shown.
            if (string.IsNullOrEmpty(this.selectedPeriod))
                return;
            if (this.cb_name.SelectedIndex < 0)
                return;
            if (this.CheckExists())
                return;

            var name = ((LectureDropDownItem)this.cb_name.SelectedItem).Id;
            var period = this.GetSelectedPeriod();
            ConfigManager.PeriodAliases.Add(new LecturePeriodAlias(name, period));
            ConfigManager.Save(true);

            // Rebuilds the grid so it reflects the saved alias.
            this.MakeTable();
        }

        private void MakeTable()
        {
            this.timeTable.MakeTable();
            // The product of two Range(5) gives all 25 pairs. i is always written as the day digit
            // and j as the period, and only the indexer order follows the layout, so Ids mean the
            // same in both layouts.
            foreach (var (i, j) in IterateHelper.Product(IterateHelper.Range(5), IterateHelper.Range(5)))
            {
                var cell = ConfigManager.TimetableLayout switch
                {
                    TimeTableLayout.Horizontal => this.timeTable[i, j],
                    _ => this.timeTable[j, i],
                };
                // Cells with no Id, or an Id of two characters, are treated as free and get a
                // fresh Id. Any other Id leaves the cell disabled with a grey border.
                if (string.IsNullOrEmpty(cell.Id) || cell.Id.Length == 2)
                {
                    cell.Id = $"{i}{j}";
                    cell.FlatAppearance.BorderColor = Color.Black;
                }
                else
                {
                    cell.Enabled = false;
                    cell.FlatAppearance.BorderColor = Color.LightGray;
                }
            }
        }
    }

    internal sealed class LectureDropDownItem
    {
        internal string Id { get; }
        internal LecturePeriod Time { get; }
        internal string Name { get; }

        internal LectureDropDownItem(string id, string name, LecturePeriod time)
        {
            this.Id = id;
            this.Name = name;
            this.Time = time;
        }

        /// <summary>
        /// Used both as the combo box text and for measuring the drop-down width.
        /// </summary>
        public override string ToString() => $"[{this.Time}] {this.Name}";
    }
}
