/*
 * A WPF control with two tabs for window tables. The first tab binds a list box to the dictionary
 * of window table cells that the constructor receives. When the second tab is selected, the
 * handler reads a window numbering standard from the XML file at App.dwNumberXmlPath. DynamicGrid
 * then turns that standard into a one-row DataTable for the data grid. Each cell of that row holds
 * a nested table: attribute names with their numbers, or width and height mantissas with their
 * numbers. The file is read again every time that tab is selected.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Data;
using ObraRix.CommonFunction;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Windows = System.Windows;

namespace ObraRix.Forms.GenerativeDesignUserControl
{
    /// <summary>
    /// WindowTableControl.xaml 的交互逻辑
    /// </summary>
    public partial class WindowTableControl : UserControl
    {
        /// <summary>
        /// The constructor and the first-tab handler share this dictionary, so replacing it changes
        /// what a later tab switch shows.
        /// </summary>
        public Dictionary<string, List<WindowTableCell>> WindowDic { get; set; }
        public WindowTableControl(Dictionary<string, List<WindowTableCell>> dic)
        {
            InitializeComponent();
            this.WindowDic = dic;
            // The list box binds to the dictionary itself, so each item is a KeyValuePair of the
            // key and its cell list.
            this.WindowTableListBox.ItemsSource = this.WindowDic;
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so it also bubbles up from selectors nested
            // inside the tabs. This check ignores those and reacts only when the source is a
            // TabControl.
            if (e.Source is TabControl)
            {
                if (TabControl.SelectedIndex == 0)
                {
                    // A null or empty dictionary leaves the list box on its current ItemsSource.
                    if (this.WindowDic?.Count > 0)
                    {
                        this.WindowTableListBox.ItemsSource = this.WindowDic;
                    }
                }
                else if (TabControl.SelectedIndex == 1)
                {
                    // If the file is missing, the grid keeps whatever it showed before.
                    if (File.Exists(App.dwNumberXmlPath))
                    {
                        WindowNumberStd numberStd = DwXmlConfig.ReadWindowNumberXml(App.dwNumberXmlPath);
                        DataTable dt = this.DynamicGrid(numberStd);
                        if (dt != null)
                        {
                            this.WindowNumberDg.ItemsSource = dt.DefaultView;
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Returns null unless the standard, its DwAttrs and its Sizemantissaes are all non-null.
        /// Otherwise it returns a table with one column per key of both maps and exactly one row.
        /// </summary>
        private DataTable DynamicGrid(WindowNumberStd std)
        {
            if (std != null && std.DwAttrs != null && std.Sizemantissaes != null)
            {
                DataTable dt = new DataTable();
                DataRow firstRow = dt.NewRow();
                //创建datatable
                List<DataTable> list1 = new List<DataTable>();
                //第一个循环，主要是创建列名
                foreach (var columnName in std.DwAttrs.Keys)
                {
                    // The column type is DataTable, so each cell holds a whole sub-table. For
                    // example, DwAttrs {"材质": {"铝合金": "A", "塑钢": "B"}} gives a column "材质" whose
                    // cell is a two-row table of 名称 and 编号.
                    DataColumn dcTitle = new DataColumn(columnName, typeof(DataTable));
                    dt.Columns.Add(dcTitle);

                    DataTable dtVal = new DataTable();
                    //list的具体值在这帮绑定
                    var valuePairs = std.DwAttrs[columnName];
                    DataColumn dtValCol1 = new DataColumn("名称", typeof(string));
                    DataColumn dtValCol2 = new DataColumn("编号", typeof(string));
                    dtVal.Columns.Add(dtValCol1);
                    dtVal.Columns.Add(dtValCol2);
                    foreach (var name in valuePairs.Keys)
                    {
                        DataRow newRow = dtVal.NewRow();
                        newRow["名称"] = name;
                        newRow["编号"] = valuePairs[name];
                        dtVal.Rows.Add(newRow);
                    }
                    // Every column's sub-table goes into the same single row.
                    firstRow[columnName] = dtVal;
                }
                foreach (var columnName in std.Sizemantissaes.Keys)
                {
                    // If a key here was already used in DwAttrs, Columns.Add throws a
                    // DuplicateNameException.
                    DataColumn dcTitle = new DataColumn(columnName, typeof(DataTable));
                    dt.Columns.Add(dcTitle);

                    DataTable dtVal = new DataTable();
                    var valuePairs = std.Sizemantissaes[columnName];
                    DataColumn dtValCol1 = new DataColumn("宽度尾数", typeof(string));
                    DataColumn dtValCol2 = new DataColumn("高度尾数", typeof(string));
                    DataColumn dtValCol3 = new DataColumn("编号", typeof(string));
                    dtVal.Columns.Add(dtValCol1);
                    dtVal.Columns.Add(dtValCol2);
                    dtVal.Columns.Add(dtValCol3);
                    // Each key carries a Width and a Height. Each key becomes one row: its width
                    // mantissa, its height mantissa, and the number it maps to.
                    foreach (var size in valuePairs.Keys)
                    {
                        DataRow newRow = dtVal.NewRow();
                        newRow["宽度尾数"] = size.Width;
                        newRow["高度尾数"] = size.Height;
                        newRow["编号"] = valuePairs[size];
                        dtVal.Rows.Add(newRow);
                    }
                    firstRow[columnName] = dtVal;
                }
                // The row is added only after all columns have been created and filled.
                dt.Rows.Add(firstRow);

                return dt;
            }
            else return null;
        }

        public void UpdateTablePreview(Dictionary<string, List<WindowTableCell>> dic)
        {
        }

        #region 窗户表界面数据绑定类

        /// <summary>
        /// Raises PropertyChanged named "Dic" whenever Dic is assigned, even with the same
        /// instance. Changes inside the DicClass raise nothing.
        /// </summary>
        public class DicModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            //若该类被继承，则使用 OnPropertyChanged 方法来通知属性的更改
            public void OnPropertyChanged(PropertyChangedEventArgs e)
            {
                //当PropertyChanged不为null时，调用PropertyChanged方法，并传递两个参数
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            }

            /// <summary>
            /// Starts non-null, but its KeyValues stays null until it is set.
            /// </summary>
            private DicClass _dic = new DicClass();
            public DicClass Dic
            {
                get { return _dic; }
                set
                {
                    _dic = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Dic"));
                }
            }
        }
        public class DicClass
        {
            public Dictionary<string, Dictionary<string, string>> KeyValues { get; set; }
        }
        #endregion

    }

}
