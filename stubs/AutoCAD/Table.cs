// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): tables with cells, merged
// ranges, row heights and column widths, only the members the plug-in calls; a table in a drawing
// shows through its own anonymous block (*T…) holding each non-empty cell's text as an MText.
// AutoCAD itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum CellAlignment { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }

    public partial class TableStyle : DBObject
    {
        public string Name { get; set; } = "";
    }

    public partial class CellRange
    {
        public int TopRow { get; }
        public int LeftColumn { get; }
        public int BottomRow { get; }
        public int RightColumn { get; }
        private CellRange(int top, int left, int bottom, int right) { TopRow = top; LeftColumn = left; BottomRow = bottom; RightColumn = right; }
        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn) => new CellRange(topRow, leftColumn, bottomRow, rightColumn);
    }

    /// <summary>A cell of a table, reached through Table.Cells[row, column].</summary>
    public partial class Cell
    {
        private readonly Table table;
        private readonly int row, column;
        internal Cell(Table table, int row, int column) { this.table = table; this.row = row; this.column = column; }
        private Table.CellData Data => table.Data(row, column);
        public string TextString { get => Data.Text; set { table.Touch(); Data.Text = value ?? ""; } }
        /// <summary>
        /// This stub stores the value as invariant-culture text, so reading it back gives a string,
        /// whereas AutoCAD's cell keeps the value in its own type.
        /// </summary>
        public object Value { get => Data.Text; set { table.Touch(); Data.Text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); } }
        public double? TextHeight { get => Data.TextHeight; set { table.Touch(); Data.TextHeight = value ?? 0; } }
        public CellAlignment? Alignment { get => Data.Alignment; set { table.Touch(); Data.Alignment = value ?? CellAlignment.TopLeft; } }
        public ObjectId TextStyleId { get => new ObjectId(table.Database, Data.TextStyle); set { table.Touch(); Data.TextStyle = value.handle; } }
        public bool? IsMerged => table.MergedRangeOf(row, column) != null;
        public int RowIndex => row;
        public int ColumnIndex => column;
    }

    public partial class CellCollection
    {
        private readonly Table table;
        internal CellCollection(Table table) { this.table = table; }
        public Cell this[int row, int column] => new Cell(table, row, column);
    }

    public partial class Row { public double Height { get; set; } }
    public partial class Column { public double Width { get; set; } }

    public partial class Table : BlockReference, ApplicationServices.IListable
    {
        internal partial class CellData { public string Text = ""; public double TextHeight = 2.5; public CellAlignment Alignment = CellAlignment.TopLeft; [HandleRef] public long TextStyle; }
        internal partial class Range { public int Top, Left, Bottom, Right; }
        internal List<double> rowHeights = new List<double>();
        internal List<double> columnWidths = new List<double>();
        internal List<CellData> cells = new List<CellData>();
        internal List<Range> merged = new List<Range>();
        [HandleRef] internal long tableStyle;
        public Table() { }
        public int NumRows => rowHeights.Count;
        public int NumColumns => columnWidths.Count;
        public CellCollection Cells => new CellCollection(this);
        public ObjectId TableStyle { get => new ObjectId(Database ?? HostApplicationServices.WorkingDatabase, tableStyle); set => tableStyle = value.handle; }
        public double Width => columnWidths.Sum();
        public double Height => rowHeights.Sum();
        public bool IsTitleSuppressed { get; set; }
        public bool IsHeaderSuppressed { get; set; }
        internal void Touch() => Database?.TransactionManager.TopTransaction?.Snapshot(this);
        internal CellData Data(int row, int column)
        {
            if (row < 0 || row >= NumRows || column < 0 || column >= NumColumns) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "cell " + row + "," + column + " out of range");
            return cells[row * NumColumns + column];
        }
        public void SetSize(int rows, int columns)
        {
            Touch();
            double h = rowHeights.Count > 0 ? rowHeights[0] : 10, w = columnWidths.Count > 0 ? columnWidths[0] : 25;
            rowHeights = Enumerable.Repeat(h, rows).ToList();
            columnWidths = Enumerable.Repeat(w, columns).ToList();
            cells = Enumerable.Range(0, rows * columns).Select(_ => new CellData()).ToList();
            merged.Clear();
        }
        public void SetRowHeight(double height) { Touch(); rowHeights = rowHeights.Select(_ => height).ToList(); }
        public void SetRowHeight(int row, double height) { Touch(); rowHeights[row] = height; }
        public void SetColumnWidth(double width) { Touch(); columnWidths = columnWidths.Select(_ => width).ToList(); }
        public void SetColumnWidth(int column, double width) { Touch(); columnWidths[column] = width; }
        public double RowHeight(int row) => rowHeights[row];
        public double ColumnWidth(int column) => columnWidths[column];
        public void MergeCells(CellRange range) { Touch(); merged.Add(new Range { Top = range.TopRow, Left = range.LeftColumn, Bottom = range.BottomRow, Right = range.RightColumn }); }
        public void UnmergeCells(CellRange range) { Touch(); merged.RemoveAll(m => m.Top == range.TopRow && m.Left == range.LeftColumn); }
        internal Range MergedRangeOf(int row, int column) => merged.FirstOrDefault(m => row >= m.Top && row <= m.Bottom && column >= m.Left && column <= m.Right);
        public void GenerateLayout() => LayOut(false);
        public void RecomputeTableBlock(bool forceUpdate) => LayOut(false);
        /// <summary>Fills the table's block (a new one when asked or when it has none here) with the cells' texts; outside a drawing it waits for AppendEntity.</summary>
        internal void LayOut(bool newBlock)
        {
            if (db == null) return;
            var btr = newBlock ? null : Definition;
            if (btr == null) BlockTableRecord = db.BlockTable.Add(btr = new BlockTableRecord { Name = "*T" + Handle });
            foreach (var e in btr.Entities.ToList()) { db.TransactionManager.TopTransaction?.Snapshot(e); e.Erase(); }
            for (int r = 0; r < NumRows; r++)
                for (int c = 0; c < NumColumns; c++)
                    if (Data(r, c).Text != "")
                        btr.AppendEntity(new MText { Contents = Data(r, c).Text, TextHeight = Data(r, c).TextHeight, Location = new Point3d(columnWidths.Take(c).Sum(), -rowHeights.Take(r).Sum(), 0) });
        }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position, new Point3d(Position.X + Width, Position.Y - Height, Position.Z) };
        /// <summary>
        /// Only the insertion point is moved here, whereas AutoCAD's TransformBy also rotates and
        /// scales the table by the matrix.
        /// </summary>
        public override void TransformBy(Matrix3d m) { Position = m.Apply(Position); }
        /// <summary>Size, then each row's cells as text; a merged range shows once, at its top-left cell.</summary>
        public string Describe()
        {
            var sb = new StringBuilder(" at=" + Position + " rows=" + NumRows + " columns=" + NumColumns + " merged=" + merged.Count);
            for (int r = 0; r < NumRows; r++)
            {
                sb.Append("\n  row ").Append(r).Append(':');
                for (int c = 0; c < NumColumns; c++)
                {
                    var m = MergedRangeOf(r, c);
                    if (m != null && (m.Top != r || m.Left != c)) continue;
                    sb.Append(" [").Append(Data(r, c).Text).Append(']');
                }
            }
            return sb.ToString();
        }
    }
}
