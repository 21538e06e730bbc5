/*
 * Three Windows Forms controls are defined here. The first is a menu item that runs an assignable
 * handler after its normal Click processing. The second is a combo box that lists every value of
 * an enum under its DisplayRepresentationAttribute text and exposes the choice as the enum value.
 * The third is a tab control whose tabs can be reordered by dragging. The tab control keeps a
 * mouse-down point and a drag box as shared state: OnMouseDown sets them, OnMouseMove starts
 * DoDragDrop once the cursor leaves the box, OnDragOver rebuilds the tab order as the dragged tab
 * crosses other tabs, and OnMouseUp or OnMouseLeave reset them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PandA.Config;
using PandA.Utils;

namespace PandA.Controls.CustomControls
{
    /// <summary>
    /// オリジナルの <see cref="CustomToolStripMenuItem"/> クラスを提供します。
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    class CustomToolStripMenuItem : ToolStripMenuItem
    {
        /// <summary>
        /// 実行する処理を設定・取得します。
        /// </summary>
        internal EventHandler ClickedEventHandler { get; set; }

        /// <summary>
        /// クリックされたときに実行する処理を表します。
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            // Base processing runs first, so handlers attached to Click fire before
            // ClickedEventHandler; when no handler is assigned, the null-conditional call skips
            // it.
            base.OnClick(e);
            ClickedEventHandler?.Invoke(this, e);
        }
    }

    /// <summary>
    /// <see cref="Enum"/> を選択するための <see cref="ComboBox"/> オブジェクトを提供します。
    /// </summary>
    /// <typeparam name="T">列挙型</typeparam>
    [System.ComponentModel.DesignerCategory("Code")]
    class EnumComboBox<T> : ComboBox where T : Enum
    {
        /// <summary>
        /// 選択している要素を示す <see cref="Enum"/> の値を設定・取得します。
        /// </summary>
        internal T SelectedValue
        {
            // The items are EnumItem wrappers, so the selected item is unwrapped here; with
            // nothing selected, SelectedItem is null and reading this property throws.
            get => ((EnumItem)SelectedItem).Value;
            // FindIndex returns -1 for a value not in the list, and setting SelectedIndex to -1
            // clears the selection rather than failing.
            set => SelectedIndex = Items.ToList().FindIndex(x => value.Equals(x));
        }

        /// <summary>
        /// すべての要素を示す <see cref="Enum"/> の値を取得します。
        /// </summary>
        internal IEnumerable<T> Items
        {
            get
            {
                // The wrapped enum values are yielded in list order, which matches base.Items, so
                // an index found in this sequence is a valid SelectedIndex.
                foreach (var item in base.Items.Cast<EnumItem>())
                {
                    yield return item.Value;
                }
            }
        }

        /// <summary>
        /// <see cref="EnumComboBox{T}"/> の新しいインスタンスを構築します。
        /// </summary>
        internal EnumComboBox()
        {
            // Every enum value gets one item, in the order Enum.GetValues returns them, so the
            // list always covers the whole enum.
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                base.Items.Add(new EnumItem(value));
            }
        }

        /// <summary>
        /// 列挙の要素を保持するクラスを提供します。
        /// </summary>
        class EnumItem
        {
            /// <summary>
            /// 要素を格納する <see cref="Enum"/> の値を取得します。
            /// </summary>
            internal T Value { get; }

            /// <summary>
            /// 文字列表現を取得します。
            /// </summary>
            internal string DisplayName { get; }

            /// <summary>
            /// 指定された <see cref="Enum"/> を示す <see cref="EnumItem"/> の新しいインスタンスを構築します。
            /// </summary>
            /// <param name="value">値</param>
            internal EnumItem(T value)
            {
                Value = value;
                // The combo box displays ToString, so this attribute-based text is what users see
                // in place of the member name.
                DisplayName = value.ToString<DisplayRepresentationAttribute>();
            }

            /// <summary>
            /// インスタンスの文字列表現を返します。
            /// </summary>
            public override string ToString()
                => DisplayName;
        }
    }

    /// <summary>
    /// オリジナルの <see cref="TabControl" /> クラスを提供します。
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    class CustomTabControl : TabControl
    {
        /// <summary>
        /// 指定した座標を含む <see cref="TabPage"/> を取得します。
        /// </summary>
        /// <param name="pt">座標</param>
        /// <returns>指定した座標に存在する <see cref="TabPage"/> (存在しない場合は <see langword="null"/>)</returns>
        private TabPage this[System.Drawing.Point pt]
        {
            get
            {
                // Each tab header rectangle is tested in client coordinates and the first one
                // containing the point wins; a point outside every header, such as one in the page
                // body, gives null.
                for (int i = 0; i < TabCount; i++)
                {
                    if (GetTabRect(i).Contains(pt))
                    {
                        return TabPages[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// このコントロールの <see cref="TabPage"/> を順次返します。
        /// </summary>
        internal IEnumerable<TabPage> Pages
        {
            get
            {
                foreach (TabPage page in TabPages)
                {
                    yield return page;
                }
            }
        }

        /// <summary>
        /// <see cref="CustomTabControl"/> の新しいインスタンスを構築します。
        /// </summary>
        internal CustomTabControl() => ClearDragTarget();

        /// <summary>
        /// <see cref="TabPage"/> をドラッグ & ドロップで移動させるときに、マウスカーソルの座標がタブ内に入ったときに実行する処理を表します。
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            using (new ControlDrawingSuspender(this))
            {
                // DragEventArgs reports screen coordinates while GetTabRect uses client
                // coordinates, so the cursor is converted before the hit test.
                System.Drawing.Point cursor = PointToClient(new System.Drawing.Point(e.X, e.Y));
                TabPage page = this[cursor];
                if (page == null)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                // オブジェクトが TabPage から派生でなければ何もしない
                Type type = e.Data.GetData(e.Data.GetFormats()[0]).GetType();
                if (!typeof(TabPage).IsAssignableFrom(type))
                {
                    return;
                }
                e.Effect = DragDropEffects.Move;
                TabPage dragged = (TabPage)e.Data.GetData(type);
                int dragIndex = TabPages.IndexOf(dragged);
                int hoverIndex = TabPages.IndexOf(page);
                // Hovering over the dragged tab itself does nothing, which keeps the reorder from
                // repeating on every DragOver while the tab sits under the cursor.
                if (dragIndex == hoverIndex)
                {
                    return;
                }
                // The order is rebuilt without the dragged tab, which is then inserted at the
                // hovered index. With tabs A, B, C, dragging A (0) over C (2) first gives B, C and
                // then B, C, A; dragging C (2) over A (0) gives A, B and then C, A, B.
                List<TabPage> tabPages = new List<TabPage>();
                for (int index = -1; ++index < TabPages.Count;)
                {
                    if (index != dragIndex)
                    {
                        tabPages.Add(TabPages[index]);
                    }
                }
                tabPages.Insert(hoverIndex, dragged);
                TabPages.Clear();
                TabPages.AddRange(tabPages.ToArray());
                // Selecting the moved tab keeps it shown, and since it now lies under the cursor,
                // the following DragOver events see equal indices until the cursor reaches another
                // tab.
                SelectedTab = dragged;
            }
        }

        /// <summary>
        /// マウスカーソルが移動したときに実行する処理を定義します。タブを上下左右に移動させている場合はドラッグを開始します。
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // An empty drag box means no left single-click is pending, so plain hovering never
            // starts a drag.
            if (dragBoxFromMouseDown == System.Drawing.Rectangle.Empty)
            {
                return;
            }
            // Movement inside the drag box is treated as a click, not a drag, so small jitters of
            // the mouse never reorder tabs.
            if (dragBoxFromMouseDown.Contains(e.X, e.Y))
            {
                return;
            }
            // With a single tab there is nothing to reorder, so no drag starts.
            if (TabCount <= 1)
            {
                return;
            }
            // The dragged tab is the one under the original mouse-down point, not the one under
            // the current cursor, which may already have moved off it.
            var tab = this[mouseDownPoint];
            if (tab == null)
            {
                return;
            }
            // The TabPage itself is passed as the drag data, and OnDragOver reads it back from the
            // first data format.
            DoDragDrop(tab, DragDropEffects.All);
        }

        /// <summary>
        /// マウスのボタンを離したときに実行する処理を定義します。クリックした Y 座標を初期化します。
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ClearDragTarget();
        }

        /// <summary>
        /// オブジェクトの範囲外にマウスカーソルを持ってきたときに実行する処理を表します。クリックした Y 座標を初期化します。
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            ClearDragTarget();
        }

        /// <summary>
        /// マウスのボタンを押したときに実行する処理を定義します。左クリックされた場合はクリックした Y 座標を取得します。
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Clearing first ensures that right clicks and double clicks leave no drag target
            // pending from an earlier press.
            ClearDragTarget();
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (e.Clicks > 1)
            {
                return;
            }
            SetDragTarget(e.X, e.Y);
        }

        /// <summary>
        /// クリックしたかどうかを判定する情報を初期化します。
        /// </summary>
        private void ClearDragTarget()
        {
            mouseDownPoint = System.Drawing.Point.Empty;
            dragBoxFromMouseDown = System.Drawing.Rectangle.Empty;
        }

        /// <summary>
        /// 指定した座標にある <see cref="TabPage"/> をドラッグ & ドロップの操作対象として設定します。
        /// </summary>
        /// <param name="x">X 座標</param>
        /// <param name="y">Y 座標</param>
        private void SetDragTarget(int x, int y)
        {
            var dragSize = SystemInformation.DragSize;
            // The box is centered on the press point and sized by the system drag size; for
            // example, a 4 x 4 drag size at (100, 10) gives a box spanning (98, 8) to (102, 12).
            dragBoxFromMouseDown = new Rectangle(x - (dragSize.Width / 2), y - (dragSize.Height / 2), dragSize.Width, dragSize.Height);
            mouseDownPoint = new System.Drawing.Point(x, y);
        }

        /// <summary>
        /// 現在操作対象となっている <see cref="TabPage"/> の座標を保持します。
        /// </summary>
        private System.Drawing.Point mouseDownPoint = System.Drawing.Point.Empty;

        /// <summary>
        /// ドラッグ & ドロップの開始をするための情報を保持します。
        /// </summary>
        private System.Drawing.Rectangle dragBoxFromMouseDown = System.Drawing.Rectangle.Empty;
    }
}
