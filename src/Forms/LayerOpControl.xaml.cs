/*
 * Lists layer names in a WPF control hosted by its own window, where the user can search,
 * multi-select and either close the window or apply a layer state change at once. Searching
 * rebuilds the bound list from originalSource, which must be set before the first keystroke. The
 * OK and box-select buttons only set a flag and close, so the caller reads btnClicked or
 * boxSelected after the window closes. The apply button writes layerOpEnum to every selected layer
 * record in one transaction. LayerRowConverter gives rows their 1-based numbers and colours the
 * current layer red.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ObraRix.Forms
{
    /// <summary>
    /// LayerOpControl.xaml 的交互逻辑：图层列表界面
    /// 序号从1开始、搜索、复选、框选、当前图层变红；
    /// 确定：btnClicked；框选：boxSelected；应用：对所选图层立即执行layerOpEnum操作
    /// </summary>
    public partial class LayerOpControl : UserControl
    {
        /// <summary>
        /// Bound as DataContext; searching swaps its LayerList for a filtered copy, so
        /// originalSource keeps the full set.
        /// </summary>
        public LayerListModel listModel = new LayerListModel();
        /// <summary>
        /// 搜索前的完整列表
        /// </summary>
        public ObservableCollection<LayerModel> originalSource;
        /// <summary>
        /// Decides which state the apply button writes; it does not affect the OK or box-select
        /// paths.
        /// </summary>
        public LayerOpEnum layerOpEnum;
        public Window window;
        /// <summary>
        /// This flag and boxSelected both stay false if the window is closed from its title bar.
        /// </summary>
        public bool btnClicked = false;
        public bool boxSelected = false;

        public LayerOpControl()
        {
            InitializeComponent();
            DataContext = listModel;
            // The window wraps this control, so the button handlers close this window rather than
            // a parent.
            window = new Window
            {
                Title = "图层",
                Content = this,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
        }

        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Case-insensitive substring match, for example "wa" keeps "WALL" and "Drawing"; empty
            // text keeps every name, since IndexOf of an empty string returns 0.
            listModel.LayerList = new ObservableCollection<LayerModel>(originalSource.Where(t =>
                t.Name.IndexOf(SearchText.Text, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            btnClicked = true;
            window.Close();
        }

        private void BtnSelFrmDwg_Click(object sender, RoutedEventArgs e)
        {
            boxSelected = true;
            window.Close();
        }

        private void BtnApplication_Click(object sender, RoutedEventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // Writing to the database from a UI event needs the document lock, and the transaction
            // is opened inside it.
            using (doc.LockDocument())
            {
                using (Transaction ts = doc.Database.TransactionManager.StartTransaction())
                {
                    var layerTable = ts.GetObject(doc.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
                    foreach (LayerModel item in LayerListView.SelectedItems)
                    {
                        // forceOpenOnLockedLayer is true so records on locked layers can still be
                        // opened for write; the indexer throws if the name no longer exists.
                        var lyrRcd = ts.GetObject(layerTable[item.Name], OpenMode.ForWrite, false, true) as LayerTableRecord;
                        switch (layerOpEnum)
                        {
                            // Open also thaws the layer, since an on but frozen layer stays
                            // hidden.
                            case LayerOpEnum.Open:
                                lyrRcd.IsFrozen = false;
                                lyrRcd.IsOff = false;
                                break;
                            case LayerOpEnum.Close:
                                lyrRcd.IsOff = true;
                                break;
                            case LayerOpEnum.Locked:
                                lyrRcd.IsLocked = true;
                                break;
                            case LayerOpEnum.UnLocked:
                                lyrRcd.IsLocked = false;
                                break;
                            case LayerOpEnum.Freeze:
                                lyrRcd.IsFrozen = true;
                                break;
                            case LayerOpEnum.UnFreeze:
                                lyrRcd.IsFrozen = false;
                                break;
                        }
                    }
                    // Without Commit, disposing the transaction discards every change made in the
                    // loop.
                    ts.Commit();
                }
            }
            // Regen redraws the drawing so on/off and freeze changes show at once.
            doc.Editor.Regen();
        }
    }

    /// <summary>
    /// 图层列表（绑定到LayerListView）
    /// </summary>
    public class LayerListModel : INotifyPropertyChanged
    {
        private ObservableCollection<LayerModel> layerList = new ObservableCollection<LayerModel>();
        public ObservableCollection<LayerModel> LayerList
        {
            get { return layerList; }
            set
            {
                layerList = value;
                // The binding targets this property, so swapping the collection instance has to be
                // announced here; the new collection raises no change of its own.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LayerList"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// 行：ListViewItem转为序号（从1开始）；图层名为当前图层时转为红色
    /// </summary>
    public class LayerRowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ListViewItem item)
            {
                // The zero-based container index plus one, so the third visible row shows 3, and
                // numbers restart from 1 after filtering.
                return ItemsControl.ItemsControlFromItemContainer(item).ItemContainerGenerator.IndexFromContainer(item) + 1;
            }
            // Any other value is taken as a layer name and matched exactly, case included, against
            // the CLAYER system variable.
            if ((string)value == (string)Application.GetSystemVariable("CLAYER"))
            {
                return Brushes.Red;
            }
            // UnsetValue leaves the target property at its default, so other rows keep their
            // normal colour.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Used only for one-way bindings.
            throw new NotImplementedException();
        }
    }
}
