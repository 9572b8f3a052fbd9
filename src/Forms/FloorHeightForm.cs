/*
 * Builds a floor elevation list in a dialog and inserts it into the active drawing as a table
 * entity. Each edit to a parameter box that leaves numbers rebuilds the whole list with the
 * standard height and binds it to the grid, so the grid's bound list is the only store of rows.
 * Selecting a row copies its floor and height into the side boxes. Leaving the height box rebuilds
 * the list with that one height changed and shifts the elevations above it, or for a basement the
 * ones below it. The list is always ordered top first: optional roof, above-ground floors
 * descending, then basements.
 * Confirm reads that list, closes the dialog, asks for an insertion point and writes the rows into
 * a one-column or three-column table sized by the proportion.
 */
#region

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using ObraRix.CommonFunction;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

#endregion

namespace ObraRix.Forms
{
    public class FloorHeightForm : Form
    {
        #region 字段程序集

        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        /// <summary>
        /// The list bound here is the only copy of the rows; every rebuild replaces it, and confirm
        /// reads it back.
        /// </summary>
        private DataGridView dataGridView1;
        public Button btn_Confirm;
        private Button btn_Cancel;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        private Label label11;
        private Label label12;
        /// <summary>
        /// Read-only and fixed at 1 by the designer; it is the reference floor that sits at the
        /// start elevation.
        /// </summary>
        private TextBox txtStartFloor;
        private TextBox txtStartElevation;
        private TextBox txtTotalFloors;
        private TextBox txtStandardHeight;
        /// <summary>
        /// Drawing scale: multiplies the row height, column width and text height of the inserted
        /// table.
        /// </summary>
        private TextBox txtProportion;
        private TextBox txtCurrentFloor;
        /// <summary>
        /// Holds the selected floor's height; a new value is applied only when the box loses focus.
        /// </summary>
        private TextBox txtCurrentHeight;
        private Label label13;
        /// <summary>
        /// Adds a roof row above the top floor, one floor height higher than it.
        /// </summary>
        private CheckBox chk_RoofHeight;
        private CheckBox chk_UnderNumbers;
        /// <summary>
        /// Basement count, shown only while chk_UnderNumbers is checked.
        /// </summary>
        private TextBox txt_UnderNumbers;
        private Label lbl_UnderNumbers;
        /// <summary>
        /// Picks the single-column or three-column output by comparing item text.
        /// </summary>
        private ComboBox cbo_Pattern;
        private System.ComponentModel.IContainer components = null;

        #endregion 字段程序集

        #region 构造函数程序集

        /// <summary>
        /// InitializeComponent must run first because InitializeData writes into the boxes it
        /// creates; each write fires TextChanged, but only the last one completes the required
        /// fields.
        /// </summary>
        public FloorHeightForm()
        {
            InitializeComponent();
            InitializeData();
        }

        #endregion 构造函数程序集

        #region 方法程序集

        /// <summary>
        /// Validates the two numeric boxes, then writes the bound list into a drawing table at a
        /// picked point; with a proportion of 100, rows are 150 high, columns 1500 wide and text
        /// 100 high.
        /// </summary>
        private void btn_Confirm_Click(object sender, EventArgs e)
        {
            //判断输入框是否是纯数字
            var reg = new System.Text.RegularExpressions.Regex(@"^[+-]?\d*[.]?\d*$");
            // The pattern allows an optional sign, digits and one dot, and it also matches an
            // empty string, so only letters and other symbols are rejected by it; the proportion
            // must also be a whole number.
            if (!reg.IsMatch(txtProportion.Text) || !reg.IsMatch(txtCurrentHeight.Text) || !int.TryParse(txtProportion.Text, out var Proportion))
            {
                MessageBox.Show("比例或当前层高应输入纯数字");
            }
            else
            {
                // DataSource stays null until TextBoxOnChangeEvent has bound a list.
                if (dataGridView1.DataSource == null)
                {
                    return;
                }
                else
                {
                    // This is the same list object the grid shows, top floor first, including any
                    // roof row.
                    var list = (List<FloorHeightClass>)dataGridView1.DataSource;
                    // The message box has only an OK button, so it informs but never cancels
                    // generation.
                    MessageBox.Show("确认生成层高表？");
                    // The dialog closes before the point prompt, so the pick happens in the
                    // drawing with the form gone; the list reference taken above is still held.
                    Close();
                    var doc = Application.DocumentManager.MdiActiveDocument;
                    var db = doc.Database;
                    var ed = doc.Editor;
                    var pr = ed.GetPoint("请选择一个点");
                    // Only a cancel aborts; any other status goes on to use pr.Value.
                    if (pr.Status == PromptStatus.Cancel) return;
                    // The document lock is needed because the database is changed from a form
                    // event rather than from inside a command.
                    using (doc.LockDocument())
                    {
                        using (var trans = db.TransactionManager.StartTransaction())
                        {
                            // Opened for read and upgraded to write only just before the table is
                            // appended.
                            var cspace = trans.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                            // Rows per column pair in the three-column layout; Count / 3 + 1
                            // always leaves room for every row, e.g. 11 rows (roof plus 10 floors)
                            // give 4 rows per pair, room for 12.
                            var HalfRow = list.Count / 3 + 1;
                            var table = new Table();
                            if (cbo_Pattern.SelectedItem.ToString() == "三列模式")
                            {
                                table.Position = pr.Value;
                                //表格有三列时，一张表格图有HalfRow行
                                table.SetSize(HalfRow + 3, 6);
                                table.SetRowHeight(1.5 * Proportion);
                                table.SetColumnWidth(15 * Proportion);
                                // Row 0 is merged across all six columns to hold the title.
                                var range = CellRange.Create(table, 0, 0, 0, 5);
                                table.MergeCells(range);
                                table.Cells[0, 0].TextString = "层高表";
                                table.Cells[0, 0].TextHeight = 1 * Proportion;
                                table.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
                                // Row 1 repeats the floor and elevation header once for each
                                // column pair.
                                table.Cells[1, 0].TextString = "层数";
                                table.Cells[1, 0].TextHeight = 1 * Proportion;
                                table.Cells[1, 0].Alignment = CellAlignment.MiddleCenter;
                                table.Cells[1, 1].TextString = "标高";
                                table.Cells[1, 1].TextHeight = 1 * Proportion;
                                table.Cells[1, 1].Alignment = CellAlignment.MiddleCenter;

                                table.Cells[1, 2].TextString = "层数";
                                table.Cells[1, 2].TextHeight = 1 * Proportion;
                                table.Cells[1, 2].Alignment = CellAlignment.MiddleCenter;
                                table.Cells[1, 3].TextString = "标高";
                                table.Cells[1, 3].TextHeight = 1 * Proportion;
                                table.Cells[1, 3].Alignment = CellAlignment.MiddleCenter;

                                table.Cells[1, 4].TextString = "层数";
                                table.Cells[1, 4].TextHeight = 1 * Proportion;
                                table.Cells[1, 4].Alignment = CellAlignment.MiddleCenter;
                                table.Cells[1, 5].TextString = "标高";
                                table.Cells[1, 5].TextHeight = 1 * Proportion;
                                table.Cells[1, 5].Alignment = CellAlignment.MiddleCenter;
                                // The list is read backwards (index Count - i - 1), so the lowest
                                // level fills the first pair first; with 11 rows and HalfRow 4, 1F
                                // to 4F go to columns 0-1, 5F to 8F to columns 2-3, and 9F, 10F
                                // and the roof to columns 4-5.
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (HalfRow > i)
                                    {
                                        table.Cells[i + 2, 0].TextString = list[list.Count - i - 1].Floor;
                                        table.Cells[i + 2, 0].TextHeight = 1 * Proportion;
                                        table.Cells[i + 2, 0].Alignment = CellAlignment.MiddleCenter;
                                        table.Cells[i + 2, 1].TextString = list[list.Count - i - 1].Elevation;
                                        table.Cells[i + 2, 1].TextHeight = 1 * Proportion;
                                        table.Cells[i + 2, 1].Alignment = CellAlignment.MiddleCenter;
                                    }
                                    else if (i >= HalfRow && i < 2 * HalfRow)
                                    {
                                        // Subtracting HalfRow restarts the second pair at row 2;
                                        // the third pair subtracts 2 * HalfRow for the same
                                        // reason.
                                        table.Cells[i - HalfRow + 2, 2].TextString = list[list.Count - i - 1].Floor;
                                        table.Cells[i - HalfRow + 2, 2].TextHeight = 1 * Proportion;
                                        table.Cells[i - HalfRow + 2, 2].Alignment = CellAlignment.MiddleCenter;
                                        table.Cells[i - HalfRow + 2, 3].TextString = list[list.Count - i - 1].Elevation;
                                        table.Cells[i - HalfRow + 2, 3].TextHeight = 1 * Proportion;
                                        table.Cells[i - HalfRow + 2, 3].Alignment = CellAlignment.MiddleCenter;
                                    }
                                    else if (i >= 2 * HalfRow)
                                    {
                                        table.Cells[i - 2 * HalfRow + 2, 4].TextString = list[list.Count - i - 1].Floor;
                                        table.Cells[i - 2 * HalfRow + 2, 4].TextHeight = 1 * Proportion;
                                        table.Cells[i - 2 * HalfRow + 2, 4].Alignment = CellAlignment.MiddleCenter;
                                        table.Cells[i - 2 * HalfRow + 2, 5].TextString = list[list.Count - i - 1].Elevation;
                                        table.Cells[i - 2 * HalfRow + 2, 5].TextHeight = 1 * Proportion;
                                        table.Cells[i - 2 * HalfRow + 2, 5].Alignment = CellAlignment.MiddleCenter;
                                    }
                                }
                                //合并最后一行
                                table.MergeCells(CellRange.Create(table, HalfRow + 3 - 1, 0, HalfRow + 3 - 1, 5));
                                // The note row index HalfRow + 2 is just past the last possible
                                // data row, so the note never overwrites floor data.
                                table.Cells[HalfRow + 3 - 1, 0].TextString = "注：屋面为结构标高";
                                table.Cells[HalfRow + 3 - 1, 0].TextHeight = 1 * Proportion;
                                table.Cells[HalfRow + 3 - 1, 0].Alignment = CellAlignment.BottomLeft;
                                table.GenerateLayout();
                            }
                            else if (cbo_Pattern.SelectedItem.ToString() == "单列模式")
                            {
                                // One header row plus one row per list entry in list order, so the
                                // roof is on top and the deepest basement at the bottom; unlike
                                // the three-column layout this one also shows the floor height.
                                table.Position = pr.Value;
                                table.SetSize(list.Count + 1, 3);
                                //设置行高
                                table.SetRowHeight(1.5 * Proportion);
                                //设置列宽
                                table.SetColumnWidth(15 * Proportion);
                                table.Cells[0, 0].TextString = "楼层号";
                                table.Cells[0, 0].TextHeight = 1 * Proportion;
                                table.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
                                table.Cells[0, 1].TextString = "标高(m)";
                                table.Cells[0, 1].TextHeight = 1 * Proportion;
                                table.Cells[0, 1].Alignment = CellAlignment.MiddleCenter;
                                table.Cells[0, 2].TextString = "层高(mm)";
                                table.Cells[0, 2].TextHeight = 1 * Proportion;
                                table.Cells[0, 2].Alignment = CellAlignment.MiddleCenter;
                                for (int i = 0; i < list.Count; i++)
                                {
                                    table.Cells[i + 1, 0].TextString = list[i].Floor;
                                    table.Cells[i + 1, 0].TextHeight = 1 * Proportion;
                                    table.Cells[i + 1, 0].Alignment = CellAlignment.MiddleCenter;
                                    table.Cells[i + 1, 1].TextString = list[i].Elevation;
                                    table.Cells[i + 1, 1].TextHeight = 1 * Proportion;
                                    table.Cells[i + 1, 1].Alignment = CellAlignment.MiddleCenter;
                                    table.Cells[i + 1, 2].TextString = list[i].FloorHeight;
                                    table.Cells[i + 1, 2].TextHeight = 1 * Proportion;
                                    table.Cells[i + 1, 2].Alignment = CellAlignment.MiddleCenter;
                                }
                                table.GenerateLayout();
                            }

                            // UpgradeOpen switches the space record to write mode so the table can
                            // be appended; AddNewlyCreatedDBObject then lets the transaction own
                            // the new entity until Commit.
                            cspace.UpgradeOpen();
                            cspace.AppendEntity(table);
                            trans.AddNewlyCreatedDBObject(table, true);
                            doc.Editor.Regen();
                            trans.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the clicked row's floor label and height into the side boxes, where the height
        /// can be edited; the roof row has an empty height, so it leaves the height box blank.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Cells 0, 1 and 2 are read as floor, elevation and height, the column order of the
            // bound rows.
            var Floor = dataGridView1.Rows[e.RowIndex].Cells[0].Value.ToString();
            var Elevation = dataGridView1.Rows[e.RowIndex].Cells[1].Value.ToString();
            var FloorHeight = dataGridView1.Rows[e.RowIndex].Cells[2].Value.ToString();

            txtCurrentFloor.Text = Floor;
            txtCurrentHeight.Text = FloorHeight;
        }

        //实现选择datagridview单元格时的键盘调换事件
        private void dataGridView1_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyUp runs after the grid has moved its current row, so CurrentRow is already the
            // newly selected one.
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Tab)
            {
                var Floor = dataGridView1.CurrentRow.Cells[0].Value.ToString();
                var Elevation = dataGridView1.CurrentRow.Cells[1].Value.ToString();
                var FloorHeight = dataGridView1.CurrentRow.Cells[2].Value.ToString();

                txtCurrentFloor.Text = Floor;
                txtCurrentHeight.Text = FloorHeight;
            }
        }

        /// <summary>
        /// All six parameter boxes feed the same rebuild, so any edit discards earlier per-floor
        /// height changes, as the label under the parameters warns.
        /// </summary>
        private void txtStartFloor_TextChanged(object sender, EventArgs e)
        {
            TextBoxOnChangeEvent();
        }

        private void txtStartElevation_TextChanged(object sender, EventArgs e)
        {
            TextBoxOnChangeEvent();
        }

        private void txtTotalFloors_TextChanged(object sender, EventArgs e)
        {
            TextBoxOnChangeEvent();
        }

        private void txtStandardHeight_TextChanged(object sender, EventArgs e)
        {
            TextBoxOnChangeEvent();
        }

        private void txtProportion_TextChanged(object sender, EventArgs e)
        {
            TextBoxOnChangeEvent();
        }

        private void txt_UnderNumbers_TextChanged(object sender, EventArgs e)
        {
            TextBoxOnChangeEvent();
        }

        /// <summary>
        /// Rebuilds the whole list when all five required boxes have text and the four it reads hold
        /// numbers, giving every floor the standard height; elevations are the input divided by 1000
        /// and rounded to three places, which matches the m and mm headers of the single-column
        /// table.
        /// </summary>
        public void TextBoxOnChangeEvent()
        {
            if (txtStartFloor.Text != "" && txtStartFloor.Text != null && txtStartElevation.Text != "" && txtStartElevation.Text != null && txtTotalFloors.Text != "" && txtTotalFloors.Text != null && txtStandardHeight.Text != "" && txtStandardHeight.Text != null && txtProportion.Text != "" && txtProportion.Text != null)
            {
                // The checkbox states are read only here and in txtCurrentHeight_Leave; toggling the
                // roof box by itself does not rebuild the list, toggling the basement box does.
                var Roof = chk_RoofHeight.Checked;
                var UnderFloor = chk_UnderNumbers.Checked;
                var list = new List<FloorHeightClass>(); //建立列表
                // Until each of these boxes holds a number (a lone minus sign typed first does not),
                // the grid keeps its previous list.
                if (!int.TryParse(txtStartFloor.Text, out var StartFloor)) return; //起始楼层
                if (!double.TryParse(txtStartElevation.Text, out var StartElevation)) return; //起始楼层的起止高度
                if (!int.TryParse(txtTotalFloors.Text, out var TotalFloors)) return; //总楼层数
                if (!double.TryParse(txtStandardHeight.Text, out var StandardHeight)) return; //标准层高
                if (!UnderFloor)
                {
                    if (Roof)
                    {
                        var floor = new FloorHeightClass();
                        floor.Floor = "屋面";
                        // The roof sits one standard height above the top floor: with start
                        // elevation 0, start floor 1, 10 floors and 3000, (0 + (10 + 1 - 1) *
                        // 3000) / 1000 = 30.000.
                        floor.Elevation = (Math.Round((StartElevation + (TotalFloors + 1 - (double)StartFloor) * StandardHeight) / 1000, 3, MidpointRounding.AwayFromZero)).ToString("0.000");
                        floor.FloorHeight = "";
                        list.Add(floor);
                    }
                    // Floor i sits (i - StartFloor) standard heights above the start elevation,
                    // e.g. 10F at 27.000 and 1F at 0.000.
                    for (int i = TotalFloors; i >= 1; i--) //遍历楼层序列
                    {
                        var item = new FloorHeightClass();
                        item.Floor = i + "F";
                        item.Elevation = Math.Round((StartElevation + (i - (double)StartFloor) * StandardHeight) / 1000, 3, MidpointRounding.AwayFromZero).ToString("0.000");

                        item.FloorHeight = StandardHeight.ToString();
                        list.Add(item);
                    }
                }
                else
                {
                    // Until the basement count is filled in with a number, the grid keeps its previous
                    // list.
                    if (string.IsNullOrEmpty(txt_UnderNumbers.Text))
                    {
                        return;
                    }
                    if (!int.TryParse(txt_UnderNumbers.Text, out var UnderNumber)) return;
                    // From here TotalFloors counts only the above-ground floors: 10 in total with
                    // 2 below makes 8F the top floor, and with the defaults the roof is at 24.000.
                    TotalFloors = TotalFloors - UnderNumber;
                    if (Roof)
                    {
                        var floor = new FloorHeightClass();
                        floor.Floor = "屋面";
                        floor.Elevation = (Math.Round((StartElevation + (TotalFloors + 1 - (double)StartFloor) * StandardHeight) / 1000, 3, MidpointRounding.AwayFromZero)).ToString("0.000");
                        floor.FloorHeight = "";
                        list.Add(floor);
                    }
                    for (int i = TotalFloors; i >= 1; i--) //遍历楼层序列
                    {
                        var item = new FloorHeightClass();
                        item.Floor = i + "F";
                        // Uses i - 1 instead of i - StartFloor; the two agree while the read-only
                        // start floor stays 1.
                        item.Elevation = Math.Round((StartElevation + (i - 1) * StandardHeight) / 1000, 3, MidpointRounding.AwayFromZero).ToString("0.000");
                        item.FloorHeight = StandardHeight.ToString();
                        list.Add(item);
                    }
                    // Basements are appended below 1F, -1F first, each one standard height lower:
                    // -1F at -3.000 and -2F at -6.000 with the defaults; the labels skip 0F.
                    for (int i = 1; i <= UnderNumber; i++)
                    {
                        var item = new FloorHeightClass();
                        item.Floor = (-i) + "F";
                        item.Elevation = Math.Round((StartElevation - i * StandardHeight) / 1000, 3, MidpointRounding.AwayFromZero).ToString("0.000");
                        item.FloorHeight = StandardHeight.ToString();
                        list.Add(item);
                    }
                }
                //绑定表格数据
                dataGridView1.DataSource = list;
                // The widths are applied after binding, once the grid has built its columns from
                // the bound rows.
                dataGridView1.Columns[0].Width = 50;
                dataGridView1.Columns[1].Width = 80;
                dataGridView1.Columns[2].Width = 80;
            }
        }

        /// <summary>
        /// Applies the edited height of the selected floor when focus leaves the height box. A new
        /// list is built in which that floor keeps its elevation. The difference between the new
        /// and old height shifts the floors above it, or for a basement the basements below it. All
        /// other rows are copied unchanged.
        /// </summary>
        private void txtCurrentHeight_Leave(object sender, EventArgs e)
        {
            #region 获取checkbox选中状态,以及楼层信息

            var Roof = chk_RoofHeight.Checked;
            var UnderFloor = chk_UnderNumbers.Checked;
            // The floor number comes from the selected row's label with F removed, e.g. "-2F"
            // gives -2; the roof row has no number and no height to edit, so it changes nothing.
            if (!int.TryParse(dataGridView1.CurrentRow.Cells[0].Value.ToString().Replace("F", ""), out var CurrentFloor)) return; //当前选中单元格的楼层数
            var StartFloor = Convert.ToInt32(txtStartFloor.Text); //起始楼层
            if (!int.TryParse(txtTotalFloors.Text, out var TotalFloors)) return; //总楼层数
            // floorList and oldList both refer to a copy of the grid's bound list, so removing the
            // roof below leaves the grid's rows whole when the method stops early.
            var floorList = new List<FloorHeightClass>((List<FloorHeightClass>)dataGridView1.DataSource);
            var oldList = floorList;
            // Removing the roof row puts the top floor at index 0, so above-ground floor i is at
            // index TotalFloors - i (with 10 floors, 3F is at index 7); the roof is recomputed
            // later.
            if (oldList[0].Floor.Contains("屋面"))
            {
                floorList.Remove(floorList[0]);
            }

            var list = new List<FloorHeightClass>(); //建立新列表
            #endregion 获取checkbox选中状态,以及楼层信息

            if (UnderFloor) //如果含有地下楼层
            {
                var FloorHeight = txtCurrentHeight.Text; //当前单元格的层高
                if (!double.TryParse(FloorHeight, out _)) //当前层高单元格内容为空或不是数字
                {
                    return; //退出
                }
                else
                {
                    if (!int.TryParse(txt_UnderNumbers.Text, out var UnderNumber)) return; //地下楼层数
                    // TotalFloors is reduced to the above-ground count as when the list was built,
                    // so the rows are laid out as above-ground floors at indexes 0 to TotalFloors
                    // - 1, then -1F, -2F and so on.
                    TotalFloors = TotalFloors - UnderNumber;
                    double Difference = 0;
                    double UnderDifference = 0;
                    if (CurrentFloor >= 1)
                    {
                        #region 选中地上楼层，调整当前层及以上楼层

                        // Walks from the selected floor to the top; only the selected floor adds
                        // to Difference, so every higher floor moves by the same amount.
                        for (int i = CurrentFloor; i <= TotalFloors; i++)
                        {
                            var item = new FloorHeightClass();
                            var value = floorList[TotalFloors - i].FloorHeight;
                            if (i == CurrentFloor)
                            {
                                item.Floor = i + "F";
                                item.Elevation = floorList[TotalFloors - i].Elevation;
                                item.FloorHeight = FloorHeight;
                                // Difference is the new height minus the old: changing 3F from
                                // 3000 to 3600 gives 600, and 4F moves from 9.000 to 9.600.
                                Difference = Difference + (Convert.ToDouble(FloorHeight) - Convert.ToDouble(value));
                            }
                            else
                            {
                                item.Floor = i + "F";
                                item.Elevation = (Math.Round((Convert.ToDouble(floorList[TotalFloors - i].Elevation) + Difference / 1000), 3, MidpointRounding.AwayFromZero)).ToString("0.000");
                                item.FloorHeight = value;
                            }
                            // Inserting at 0 while walking upward leaves the highest floor first,
                            // the order the grid and both table layouts expect.
                            list.Insert(0, item);
                        }
                        if (Roof)
                        {
                            var floor = new FloorHeightClass();
                            floor.Floor = "屋面";
                            // The roof is rebuilt as the new top floor's elevation plus its
                            // height; after that change 8F is at 21.600, so the roof moves to
                            // 24.600.
                            floor.Elevation = (Convert.ToDouble(list[0].Elevation) + Convert.ToDouble(list[0].FloorHeight) / 1000).ToString("0.000");
                            floor.FloorHeight = "";
                            list.Insert(0, floor);
                        }
                        // The counter passes through 0, so TotalFloors - i steps from 1F straight
                        // into the basement rows: with 8 floors above, 2 below and 3F selected, i
                        // = 2, 1, 0, -1 reads indexes 6, 7, 8, 9, that is 2F, 1F, -1F, -2F. The
                        // labels are copied from the rows, not built from i.
                        for (int i = CurrentFloor - 1; i >= StartFloor - UnderNumber; i--) //保留当前层以下的楼层
                        {
                            var item = new FloorHeightClass();
                            item.Floor = floorList[TotalFloors - i].Floor;
                            item.Elevation = floorList[TotalFloors - i].Elevation;
                            item.FloorHeight = floorList[TotalFloors - i].FloorHeight;
                            list.Add(item);
                        }
                        #endregion 选中地上楼层，调整当前层及以上楼层
                    }
                    else
                    {
                        #region 选中地下楼层，调整当前层及以下楼层

                        // For a basement, index TotalFloors - i - 1 maps the counter to rows: with
                        // 8 floors above, i = -1 reads index 8 (-1F), i = 0 reads index 7 (1F) and
                        // i = 7 reads index 0 (8F), so the walk ends at the top floor.
                        for (int i = CurrentFloor; i < TotalFloors; i++)
                        {
                            var value = floorList[TotalFloors - i - 1].FloorHeight;
                            var item = new FloorHeightClass();
                            if (i == CurrentFloor)
                            {
                                // A taller basement lowers its own level: changing -1F from 3000
                                // to 3500 gives 500, and -3.000 becomes -3.500, while every row
                                // above keeps its elevation.
                                UnderDifference = UnderDifference + (Convert.ToDouble(FloorHeight) - Convert.ToDouble(value));
                                item.Floor = i + "F";
                                item.Elevation = (Convert.ToDouble(floorList[TotalFloors - i - 1].Elevation) - UnderDifference / 1000).ToString("0.000");
                                item.FloorHeight = FloorHeight;
                            }
                            else
                            {
                                item.Floor = floorList[TotalFloors - i - 1].Floor;
                                item.Elevation = floorList[TotalFloors - i - 1].Elevation;
                                item.FloorHeight = floorList[TotalFloors - i - 1].FloorHeight;
                            }
                            list.Insert(0, item);
                        }
                        if (Roof)
                        {
                            var floor = new FloorHeightClass();
                            floor.Floor = "屋面";
                            floor.Elevation = (Convert.ToDouble(list[0].Elevation) + Convert.ToDouble(list[0].FloorHeight) / 1000).ToString("0.000");
                            floor.FloorHeight = "";
                            list.Insert(0, floor);
                        }
                        // Deeper basements move down by the same amount, -2F from -6.000 to -6.500
                        // in that example; here the label is built from i, which below 0 is the
                        // floor number itself.
                        for (int i = CurrentFloor - 1; i >= -UnderNumber; i--) //遍历当前层以下的地下楼层
                        {
                            var value = floorList[TotalFloors - i - 1].FloorHeight;
                            var item = new FloorHeightClass();
                            item.Floor = i + "F";
                            item.Elevation = Math.Round(Convert.ToDouble(floorList[TotalFloors - i - 1].Elevation) - UnderDifference / 1000, 3, MidpointRounding.AwayFromZero).ToString("0.000");
                            item.FloorHeight = value;
                            list.Add(item);
                        }
                        #endregion 选中地下楼层，调整当前层及以下楼层
                    }
                }
            }
            else
            {
                // Without basements the same upward shift runs with above-ground indexing only; an
                // empty or non-numeric height box stops the method before any rebinding.
                double Difference = 0;
                for (int i = CurrentFloor; i <= TotalFloors; i++) //遍历楼层序列
                {
                    var item = new FloorHeightClass();
                    var FloorHeight = txtCurrentHeight.Text; //当前单元格的层高
                    if (!double.TryParse(FloorHeight, out _))
                    {
                        return;
                    }
                    var value = floorList[TotalFloors - i].FloorHeight;
                    if (i == CurrentFloor)
                    {
                        item.Floor = i + "F";
                        item.Elevation = floorList[TotalFloors - i].Elevation;
                        item.FloorHeight = FloorHeight;
                        Difference = Difference + (Convert.ToDouble(FloorHeight) - Convert.ToDouble(value));
                    }
                    else
                    {
                        item.Floor = i + "F";
                        item.Elevation = (Math.Round((Convert.ToDouble(floorList[TotalFloors - i].Elevation) + Difference / 1000), 3, MidpointRounding.AwayFromZero)).ToString("0.000");
                        item.FloorHeight = value;
                    }

                    list.Insert(0, item);
                }
                if (Roof)
                {
                    var floor = new FloorHeightClass();
                    floor.Floor = "屋面";
                    floor.Elevation = (Convert.ToDouble(list[0].Elevation) + Convert.ToDouble(list[0].FloorHeight) / 1000).ToString("0.000");
                    floor.FloorHeight = "";
                    list.Insert(0, floor);
                }
                // Floors below the selected one, down to the start floor, are copied as they are.
                for (int i = CurrentFloor - 1; i >= StartFloor; i--) //遍历当前层以下的楼层
                {
                    var item = new FloorHeightClass();
                    item.Floor = floorList[TotalFloors - i].Floor;
                    item.Elevation = floorList[TotalFloors - i].Elevation;
                    item.FloorHeight = floorList[TotalFloors - i].FloorHeight;
                    list.Add(item);
                }
            }

            //绑定表格数据
            dataGridView1.DataSource = list;
            dataGridView1.Columns[0].Width = 50;
            dataGridView1.Columns[1].Width = 80;
            dataGridView1.Columns[2].Width = 80;
        }

        /// <summary>
        /// Shows or hides the basement count inputs and rebuilds the list, since the height edit
        /// reads the box's state to tell the basement rows from the floors above ground.
        /// </summary>
        private void chk_UnderNumbers_CheckedChanged(object sender, EventArgs e)
        {
            if (chk_UnderNumbers.Checked)
            {
                lbl_UnderNumbers.Visible = true;
                txt_UnderNumbers.Visible = true;
            }
            else
            {
                lbl_UnderNumbers.Visible = false;
                txt_UnderNumbers.Visible = false;
            }
            TextBoxOnChangeEvent();
        }

        /// <summary>
        /// Closes the application's active form, which is this dialog while its button is being
        /// clicked.
        /// </summary>
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            Form.ActiveForm.Close();
        }

        /// <summary>
        /// Start elevation 0, 10 floors, height 3000 and scale 1 give a first grid from 10F at
        /// 27.000 down to 1F at 0.000; the proportion is set last, so the grid is filled only once
        /// all five boxes have text.
        /// </summary>
        private void InitializeData()
        {
            txtStartElevation.Text = "0";
            txtTotalFloors.Text = "10";
            txtStandardHeight.Text = "3000";
            txtProportion.Text = "1";
        }

        /// <summary>
        /// Disposes the designer components on explicit disposal, then lets the base form release
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is read-only and hides its headers, so heights change only through
        /// txtCurrentHeight. The start floor box is read-only with the text 1. Its TextChanged
        /// handler is attached after that text is set, so building the form starts no rebuild.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.btn_Confirm = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.txtStartFloor = new System.Windows.Forms.TextBox();
            this.txtStartElevation = new System.Windows.Forms.TextBox();
            this.txtTotalFloors = new System.Windows.Forms.TextBox();
            this.txtStandardHeight = new System.Windows.Forms.TextBox();
            this.txtProportion = new System.Windows.Forms.TextBox();
            this.txtCurrentFloor = new System.Windows.Forms.TextBox();
            this.txtCurrentHeight = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.chk_RoofHeight = new System.Windows.Forms.CheckBox();
            this.chk_UnderNumbers = new System.Windows.Forms.CheckBox();
            this.txt_UnderNumbers = new System.Windows.Forms.TextBox();
            this.lbl_UnderNumbers = new System.Windows.Forms.Label();
            this.cbo_Pattern = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("宋体", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(201, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(162, 33);
            this.label1.TabIndex = 0;
            this.label1.Text = "建筑层高表";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(11, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(52, 21);
            this.label2.TabIndex = 1;
            this.label2.Text = "楼层";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.Location = new System.Drawing.Point(61, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 21);
            this.label3.TabIndex = 2;
            this.label3.Text = "标高";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new System.Drawing.Point(141, 60);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 21);
            this.label4.TabIndex = 3;
            this.label4.Text = "层高";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.ColumnHeadersVisible = false;
            this.dataGridView1.Location = new System.Drawing.Point(12, 84);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(213, 300);
            this.dataGridView1.TabIndex = 4;
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyUp);
            // 
            // btn_Confirm
            // 
            this.btn_Confirm.Location = new System.Drawing.Point(123, 446);
            this.btn_Confirm.Name = "btn_Confirm";
            this.btn_Confirm.Size = new System.Drawing.Size(85, 41);
            this.btn_Confirm.TabIndex = 5;
            this.btn_Confirm.Text = "确定";
            this.btn_Confirm.UseVisualStyleBackColor = true;
            this.btn_Confirm.Click += new System.EventHandler(this.btn_Confirm_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Location = new System.Drawing.Point(342, 446);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(85, 41);
            this.btn_Cancel.TabIndex = 6;
            this.btn_Cancel.Text = "取消";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label5.Location = new System.Drawing.Point(281, 61);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(52, 21);
            this.label5.TabIndex = 7;
            this.label5.Text = "参数";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label6.Location = new System.Drawing.Point(277, 95);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(89, 21);
            this.label6.TabIndex = 8;
            this.label6.Text = "起始楼层";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label7.Location = new System.Drawing.Point(277, 131);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(104, 21);
            this.label7.TabIndex = 9;
            this.label7.Text = "1F标高";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label8.Location = new System.Drawing.Point(277, 165);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(68, 21);
            this.label8.TabIndex = 10;
            this.label8.Text = "总层数";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label9.Location = new System.Drawing.Point(277, 199);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(124, 21);
            this.label9.TabIndex = 11;
            this.label9.Text = "标准层层高";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label10.Location = new System.Drawing.Point(277, 232);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(124, 21);
            this.label10.TabIndex = 12;
            this.label10.Text = "插入比例1:x";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label11.Location = new System.Drawing.Point(277, 290);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(124, 21);
            this.label11.TabIndex = 13;
            this.label11.Text = "当前楼层号";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label12.Location = new System.Drawing.Point(277, 324);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(124, 21);
            this.label12.TabIndex = 14;
            this.label12.Text = "当前层层高";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtStartFloor
            // 
            this.txtStartFloor.Location = new System.Drawing.Point(432, 96);
            this.txtStartFloor.Name = "txtStartFloor";
            this.txtStartFloor.ReadOnly = true;
            this.txtStartFloor.Size = new System.Drawing.Size(100, 21);
            this.txtStartFloor.TabIndex = 15;
            this.txtStartFloor.Text = "1";
            this.txtStartFloor.TextChanged += new System.EventHandler(this.txtStartFloor_TextChanged);
            // 
            // txtStartElevation
            // 
            this.txtStartElevation.Location = new System.Drawing.Point(432, 132);
            this.txtStartElevation.Name = "txtStartElevation";
            this.txtStartElevation.Size = new System.Drawing.Size(100, 21);
            this.txtStartElevation.TabIndex = 16;
            this.txtStartElevation.TextChanged += new System.EventHandler(this.txtStartElevation_TextChanged);
            // 
            // txtTotalFloors
            // 
            this.txtTotalFloors.Location = new System.Drawing.Point(432, 165);
            this.txtTotalFloors.Name = "txtTotalFloors";
            this.txtTotalFloors.Size = new System.Drawing.Size(100, 21);
            this.txtTotalFloors.TabIndex = 17;
            this.txtTotalFloors.TextChanged += new System.EventHandler(this.txtTotalFloors_TextChanged);
            // 
            // txtStandardHeight
            // 
            this.txtStandardHeight.Location = new System.Drawing.Point(432, 199);
            this.txtStandardHeight.Name = "txtStandardHeight";
            this.txtStandardHeight.Size = new System.Drawing.Size(100, 21);
            this.txtStandardHeight.TabIndex = 18;
            this.txtStandardHeight.TextChanged += new System.EventHandler(this.txtStandardHeight_TextChanged);
            // 
            // txtProportion
            // 
            this.txtProportion.Location = new System.Drawing.Point(432, 232);
            this.txtProportion.Name = "txtProportion";
            this.txtProportion.Size = new System.Drawing.Size(100, 21);
            this.txtProportion.TabIndex = 19;
            this.txtProportion.TextChanged += new System.EventHandler(this.txtProportion_TextChanged);
            // 
            // txtCurrentFloor
            // 
            this.txtCurrentFloor.Location = new System.Drawing.Point(432, 290);
            this.txtCurrentFloor.Name = "txtCurrentFloor";
            this.txtCurrentFloor.ReadOnly = true;
            this.txtCurrentFloor.Size = new System.Drawing.Size(100, 21);
            this.txtCurrentFloor.TabIndex = 20;
            // 
            // txtCurrentHeight
            // 
            this.txtCurrentHeight.Location = new System.Drawing.Point(432, 324);
            this.txtCurrentHeight.Name = "txtCurrentHeight";
            this.txtCurrentHeight.Size = new System.Drawing.Size(100, 21);
            this.txtCurrentHeight.TabIndex = 21;
            this.txtCurrentHeight.Leave += new System.EventHandler(this.txtCurrentHeight_Leave);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(277, 265);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(281, 12);
            this.label13.TabIndex = 22;
            this.label13.Text = "若以上参数有调整，全部楼层都将默认成标准层层高";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chk_RoofHeight
            // 
            this.chk_RoofHeight.AutoSize = true;
            this.chk_RoofHeight.Location = new System.Drawing.Point(279, 360);
            this.chk_RoofHeight.Name = "chk_RoofHeight";
            this.chk_RoofHeight.Size = new System.Drawing.Size(84, 16);
            this.chk_RoofHeight.TabIndex = 23;
            this.chk_RoofHeight.Text = "是否有屋面";
            this.chk_RoofHeight.UseVisualStyleBackColor = true;
            // 
            // chk_UnderNumbers
            // 
            this.chk_UnderNumbers.AutoSize = true;
            this.chk_UnderNumbers.Location = new System.Drawing.Point(432, 360);
            this.chk_UnderNumbers.Name = "chk_UnderNumbers";
            this.chk_UnderNumbers.Size = new System.Drawing.Size(84, 16);
            this.chk_UnderNumbers.TabIndex = 24;
            this.chk_UnderNumbers.Text = "是否有地下";
            this.chk_UnderNumbers.UseVisualStyleBackColor = true;
            this.chk_UnderNumbers.CheckedChanged += new System.EventHandler(this.chk_UnderNumbers_CheckedChanged);
            // 
            // txt_UnderNumbers
            // 
            this.txt_UnderNumbers.Location = new System.Drawing.Point(432, 407);
            this.txt_UnderNumbers.Name = "txt_UnderNumbers";
            this.txt_UnderNumbers.Size = new System.Drawing.Size(100, 21);
            this.txt_UnderNumbers.TabIndex = 26;
            this.txt_UnderNumbers.Visible = false;
            this.txt_UnderNumbers.TextChanged += new System.EventHandler(this.txt_UnderNumbers_TextChanged);
            // 
            // lbl_UnderNumbers
            // 
            this.lbl_UnderNumbers.AutoSize = true;
            this.lbl_UnderNumbers.Location = new System.Drawing.Point(430, 383);
            this.lbl_UnderNumbers.Name = "lbl_UnderNumbers";
            this.lbl_UnderNumbers.Size = new System.Drawing.Size(53, 12);
            this.lbl_UnderNumbers.TabIndex = 28;
            this.lbl_UnderNumbers.Text = "地下层数";
            this.lbl_UnderNumbers.Visible = false;
            // 
            // cbo_Pattern
            // 
            this.cbo_Pattern.FormattingEnabled = true;
            this.cbo_Pattern.Items.AddRange(new object[] {
            "单列模式",
            "三列模式"});
            this.cbo_Pattern.Location = new System.Drawing.Point(432, 61);
            this.cbo_Pattern.Name = "cbo_Pattern";
            this.cbo_Pattern.Size = new System.Drawing.Size(100, 20);
            this.cbo_Pattern.TabIndex = 29;
            this.cbo_Pattern.Text = "单列模式";
            // 
            // FloorHeightForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(559, 495);
            this.Controls.Add(this.cbo_Pattern);
            this.Controls.Add(this.lbl_UnderNumbers);
            this.Controls.Add(this.txt_UnderNumbers);
            this.Controls.Add(this.chk_UnderNumbers);
            this.Controls.Add(this.chk_RoofHeight);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.txtCurrentHeight);
            this.Controls.Add(this.txtCurrentFloor);
            this.Controls.Add(this.txtProportion);
            this.Controls.Add(this.txtStandardHeight);
            this.Controls.Add(this.txtTotalFloors);
            this.Controls.Add(this.txtStartElevation);
            this.Controls.Add(this.txtStartFloor);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_Confirm);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FloorHeightForm";
            this.Text = "FloorHeightForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion 方法程序集

        #region 外部方法程序集

        /// <summary>
        /// Win32 SetFocus, which gives keyboard focus to the window with the given handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern int SetFocus(IntPtr hWnd);

        #endregion 外部方法程序集
    }
}
