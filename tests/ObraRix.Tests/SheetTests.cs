/*
 * Drives the floor-height form that FloorHeightSetting and StructuralFloorHeightSetting open,
 * acting as a user would. It finds controls by name, sets their values, raises the grid's cell
 * click and the height box's leave handlers by reflection, and reads the grid's bound list of
 * FloorHeightClass rows. Confirm clicks the form's confirm button with the point prompt answered
 * from a queue, while a timer closes any message box. The inserted table is then read cell by
 * cell. The tests cover how heights, basements, the roof and the start elevation rebuild the rows,
 * and how the resulting table is laid out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ObraRix.CommonFunction;
using ObraRix.Forms;
using Xunit;
using WinApp = System.Windows.Forms.Application;

namespace ObraRix.Tests
{
    public class SheetTests
    {
        /// <summary>Runs the command in a new drawing and returns the floor-height form it opened.</summary>
        private static FloorHeightForm Open(string command)
        {
            Cad.Open();
            Cad.Run(command);
            // Last takes the most recently opened form if more than one is open.
            return WinApp.OpenForms.OfType<FloorHeightForm>().Last();
        }

        /// <summary>
        /// Searches nested controls too; Single throws if the name is missing or repeated.
        /// </summary>
        private static T Ctl<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>
        /// Invokes a protected On... method so the event fires as if the control raised it; the
        /// type names the class that declares the method.
        /// </summary>
        private static void Raise(Type type, Control c, string method, EventArgs e) =>
            type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { e });

        /// <summary>As a user does: checks the basement box and types the count.</summary>
        private static void Basements(FloorHeightForm form, string count)
        {
            Ctl<CheckBox>(form, "chk_UnderNumbers").Checked = true;
            Ctl<TextBox>(form, "txt_UnderNumbers").Text = count;
        }

        /// <summary>As a user does: clicks the floor's row, types the height and leaves the box.</summary>
        private static void ChangeHeight(FloorHeightForm form, string floor, string height)
        {
            var grid = Ctl<DataGridView>(form, "dataGridView1");
            var row = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == floor);
            grid.CurrentCell = row.Cells[0];
            // Setting CurrentCell does not raise CellClick, so it is raised here; the handler
            // copies the row's height into txtCurrentHeight, which the next assertion checks.
            Raise(typeof(DataGridView), grid, "OnCellClick", new DataGridViewCellEventArgs(0, row.Index));
            var box = Ctl<TextBox>(form, "txtCurrentHeight");
            Assert.Equal("3000", box.Text);
            box.Text = height;
            // Leaving the box is what applies the typed height to the rows.
            Raise(typeof(Control), box, "OnLeave", EventArgs.Empty);
        }

        /// <summary>
        /// Reads the bound list rather than the grid cells; the roof row has an empty height.
        /// </summary>
        private static string[] Rows(FloorHeightForm form) =>
            ((List<FloorHeightClass>)Ctl<DataGridView>(form, "dataGridView1").DataSource).Select(r => r.Floor + " " + r.Elevation + " " + r.FloorHeight).ToArray();

        /// <summary>Clicks 确定, answers its message box with OK and the point prompt with the given line; returns what was printed.</summary>
        private static string Confirm(FloorHeightForm form, string point)
        {
            var answers = new Queue<string>(new[] { point });
            // The queued point answers the point prompt, after which Input returns null.
            CommandLine.Input = () => answers.Count > 0 ? answers.Dequeue() : null;
            var output = new StringWriter();
            CommandLine.Out = output;
            // PerformClick runs synchronously, so only the 100 ms timer closing every
            // MessageBoxForm lets a modal message box return while the click is still running.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => { foreach (var box in WinApp.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList()) box.Close(); };
                timer.Start();
                form.btn_Confirm.PerformClick();
            }
            return output.ToString();
        }

        private static Table InsertedTable() => Cad.Entities().OfType<Table>().Single();

        private static string[] Cells(Table t) =>
            Enumerable.Range(0, t.NumRows).Select(r => string.Join("|", Enumerable.Range(0, t.NumColumns).Select(c => t.Cells[r, c].TextString))).ToArray();

        [Fact]
        public void FloorHeightSettingInsertsTheEditedFloorsAsAOneColumnTableAtThePoint()
        {
            var form = Open("FloorHeightSetting");
            Ctl<CheckBox>(form, "chk_RoofHeight").Checked = true;
            Basements(form, "1");
            ChangeHeight(form, "3F", "3600");
            Assert.Contains("请选择一个点", Confirm(form, "1000,2000"));

            var t = InsertedTable();
            Assert.Equal(new Point3d(1000, 2000, 0), t.Position);
            // 3F's height of 3600 lifts 4F and every floor above by 0.6 (4F 9.600 instead of
            // 9.000), and the roof sits 3.000 above 9F at 27.600.
            Assert.Equal(new[] { "楼层号|标高(m)|层高(mm)", "屋面|27.600|", "9F|24.600|3000", "8F|21.600|3000", "7F|18.600|3000", "6F|15.600|3000",
                "5F|12.600|3000", "4F|9.600|3000", "3F|6.000|3600", "2F|3.000|3000", "1F|0.000|3000", "-1F|-3.000|3000" }, Cells(t));
            // Row 11 is the -1F row. Proportion 100 in the next test gives 150, 1500 and 100 for
            // the same three sizes, 100 times these.
            Assert.Equal(1.5, t.RowHeight(11));
            Assert.Equal(15, t.ColumnWidth(2));
            Assert.Equal(1.0, t.Cells[8, 2].TextHeight.Value);
            Assert.Equal(CellAlignment.MiddleCenter, t.Cells[8, 2].Alignment);
        }

        [Fact]
        public void StructuralFloorHeightSettingInsertsTheThreeColumnTableWithTheStructuralNote()
        {
            var form = Open("StructuralFloorHeightSetting");
            Ctl<ComboBox>(form, "cbo_Pattern").SelectedItem = "三列模式";
            Ctl<TextBox>(form, "txtProportion").Text = "100";
            Ctl<CheckBox>(form, "chk_RoofHeight").Checked = true;
            Basements(form, "1");
            ChangeHeight(form, "3F", "3600");
            Confirm(form, "0,0");

            // 11 levels, lowest first, 11 / 3 + 1 = 4 to a column pair; title and note span all six columns.
            var t = InsertedTable();
            Assert.Equal(new[] { "层高表|||||", "层数|标高|层数|标高|层数|标高", "-1F|-3.000|4F|9.600|8F|21.600", "1F|0.000|5F|12.600|9F|24.600",
                "2F|3.000|6F|15.600|屋面|27.600", "3F|6.000|7F|18.600||", "注：屋面为结构标高|||||" }, Cells(t));
            // Title row 0 and note row 6 are merged across the columns, while row 5's empty cell
            // after 7F is not.
            Assert.True(t.Cells[0, 5].IsMerged);
            Assert.True(t.Cells[6, 5].IsMerged);
            Assert.False(t.Cells[5, 5].IsMerged);
            Assert.Equal(CellAlignment.BottomLeft, t.Cells[6, 0].Alignment);
            Assert.Equal(150, t.RowHeight(3));
            Assert.Equal(1500, t.ColumnWidth(5));
            Assert.Equal(100.0, t.Cells[4, 4].TextHeight.Value);
        }

        [Fact]
        public void AChangedFloorHeightMovesTheFloorsAboveAndTheRoof()
        {
            var form = Open("FloorHeightSetting");
            Ctl<CheckBox>(form, "chk_RoofHeight").Checked = true;
            Ctl<TextBox>(form, "txtTotalFloors").Text = "5";
            // Five floors from 0.000 up in steps of 3, with the roof 3 above 5F at 15.000.
            Assert.Equal(new[] { "屋面 15.000 ", "5F 12.000 3000", "4F 9.000 3000", "3F 6.000 3000", "2F 3.000 3000", "1F 0.000 3000" }, Rows(form));

            ChangeHeight(form, "2F", "3500");
            // 2F's height of 3500 lifts 3F and up, and the roof, by 0.5.
            var edited = new[] { "屋面 15.500 ", "5F 12.500 3000", "4F 9.500 3000", "3F 6.500 3000", "2F 3.000 3500", "1F 0.000 3000" };
            Assert.Equal(edited, Rows(form));

            // The roof row, current after the rebuild, has no height to change; a cleared or
            // non-numeric height changes nothing and keeps the roof in the list.
            var grid = Ctl<DataGridView>(form, "dataGridView1");
            grid.CurrentCell = grid.Rows[0].Cells[0];
            Raise(typeof(Control), Ctl<TextBox>(form, "txtCurrentHeight"), "OnLeave", EventArgs.Empty);
            ChangeHeight(form, "3F", "");
            ChangeHeight(form, "3F", "3a");
            Assert.Equal(edited, Rows(form));
        }

        [Fact]
        public void BasementsCountInTheTotalAndAChangedBasementHeightLowersItAndTheOnesBelow()
        {
            var form = Open("FloorHeightSetting");
            Ctl<CheckBox>(form, "chk_RoofHeight").Checked = true;
            // Checked, but no count yet: a height edit waits for it.
            Basements(form, "");
            ChangeHeight(form, "3F", "3600");
            // Index 7 is 3F, counting the roof row first; it still reads 3000 because the edit
            // waited for a basement count.
            Assert.Equal("3F 6.000 3000", Rows(form)[7]);
            Basements(form, "2");
            // Basements come out of the same total, so 2 basements leave 8 floors above ground,
            // topped by 8F and the roof at 24.000.
            Assert.Equal(new[] { "屋面 24.000 ", "8F 21.000 3000" }, Rows(form).Take(2));
            Assert.Equal(new[] { "1F 0.000 3000", "-1F -3.000 3000", "-2F -6.000 3000" }, Rows(form).Skip(8));

            ChangeHeight(form, "-2F", "3a");
            ChangeHeight(form, "-1F", "3500");
            Assert.Equal(new[] { "屋面 24.000 ", "8F 21.000 3000" }, Rows(form).Take(2));
            // 3a is ignored. A -1F height of 3500 lowers -1F to -3.500 and -2F to -6.500, while
            // the floors above ground stay put.
            Assert.Equal(new[] { "1F 0.000 3000", "-1F -3.500 3500", "-2F -6.500 3000" }, Rows(form).Skip(8));

            // Unchecking the box takes the basements out, so a height edit then finds its floor.
            Ctl<CheckBox>(form, "chk_UnderNumbers").Checked = false;
            ChangeHeight(form, "3F", "3600");
            // With the basements dropped, all 10 floors are above ground: 3F at 3600 puts 4F at
            // 9.600 and the roof at 30.600.
            Assert.Equal(new[] { "屋面 30.600 ", "10F 27.600 3000" }, Rows(form).Take(2));
            Assert.Equal(new[] { "4F 9.600 3000", "3F 6.000 3600", "2F 3.000 3000", "1F 0.000 3000" }, Rows(form).Skip(7));
        }

        [Fact]
        public void AParameterBoxRebuildsTheRowsOnlyOnceItHoldsANumber()
        {
            var form = Open("FloorHeightSetting");
            var before = Rows(form);
            // A lone minus sign is no number, so the rows stay.
            Ctl<TextBox>(form, "txtStartElevation").Text = "-";
            Assert.Equal(before, Rows(form));
            Ctl<TextBox>(form, "txtStartElevation").Text = "-300";
            // A start elevation of -300 shifts every floor by -0.3: 1F to -0.300 and 2F to 2.700.
            Assert.Equal(new[] { "2F 2.700 3000", "1F -0.300 3000" }, Rows(form).Skip(8));
            before = Rows(form);
            Basements(form, "-");
            Assert.Equal(before, Rows(form));

            // A cleared total keeps the rows, and a height edit waits for it.
            Ctl<CheckBox>(form, "chk_UnderNumbers").Checked = false;
            // An empty total keeps the current rows.
            Ctl<TextBox>(form, "txtTotalFloors").Text = "";
            ChangeHeight(form, "3F", "3600");
            Assert.Equal(before, Rows(form));
        }

        [Fact]
        public void ConfirmInsertsNothingForANonNumericProportionOrACancelledPoint()
        {
            var form = Open("FloorHeightSetting");
            // x, empty and 1.5 each keep the form open without a point prompt, so 1.5 is rejected
            // as well.
            foreach (var proportion in new[] { "x", "", "1.5" })
            {
                Ctl<TextBox>(form, "txtProportion").Text = proportion;
                Assert.DoesNotContain("请选择一个点", Confirm(form, "0,0"));
                Assert.False(form.IsDisposed);
            }

            Ctl<TextBox>(form, "txtProportion").Text = "1";
            // A cancelled point closes the form but inserts nothing.
            Confirm(form, "*Cancel*");
            Assert.True(form.IsDisposed);
            Assert.Empty(Cad.Entities());
        }
    }
}
