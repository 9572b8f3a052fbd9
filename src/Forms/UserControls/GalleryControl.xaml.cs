/*
 * Builds a window for browsing folders of drawing files. The constructor fills a tree from a
 * directory, closes any window left by an earlier instance in the static legendWindow, and shows a
 * new window that hosts this control. Selecting a tree node passes the folder path stored in the
 * node's Tag to FillListView, which lists that folder's .dwg files with preview images.
 * Double-clicking a list entry rebuilds the file's path from the selected node's Tag and the
 * entry's name, and hands it to PeltetixStdComFun.InsertBlk.
 */
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ObraRix.CommonFunction;
using static ObraRix.Forms.UserControls.InsertScaleControl;

namespace ObraRix.Forms.UserControls
{
    /// <summary>
    /// GalleryControl.xaml 的交互逻辑
    /// </summary>
    public partial class GalleryControl : UserControl
    {
        /// <summary>
        /// Shared by all instances, so that constructing a new control closes the window opened by
        /// the previous one.
        /// </summary>
        public static Window legendWindow;
        public GalleryControl(string path)
        {
            InitializeComponent();

            // The tree is filled before the window is shown, so a missing path gives an alert and
            // then an empty window.
            BindTreeView(path);

            // On first use this field is null, so nothing is closed.
            legendWindow?.Close();

            legendWindow = new Window();
            legendWindow.Content = this;
            legendWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            legendWindow.Show();
        }

        /// <summary>
        /// 绑定目录结构
        /// </summary>
        /// <returns></returns>
        void BindTreeView(string path)
        {

            // A missing folder returns before Clear, so the tree keeps whatever items it already
            // had.
            if (!Directory.Exists(path))
            {
                Application.ShowAlertDialog($"{path}路径不存在！");
                return;
            }

            try
            {
                GalleryTree.Items.Clear();
                DirectoryInfo dir = new DirectoryInfo(path);
                //是根目录下的所有含文件夹建立节点树，分别加入treeview中
                if (dir.GetDirectories().Length == 0)
                {
                    // With no subfolders the root itself becomes the single top node, headed by
                    // its last path segment; for example, "C:\Blocks\Doors" gets the header
                    // "Doors".
                    TreeViewItem subItem = new TreeViewItem();
                    subItem.Tag = dir.FullName;
                    subItem.Header = Path.GetFileNameWithoutExtension(path);
                    GalleryTree.Items.Add(subItem);
                    //以递归的方式建立Tree
                    FillTreeView(dir, subItem);
                }
                else
                {
                    // Otherwise each subfolder becomes a top-level node and the root gets no node,
                    // so no node's Tag points at the root folder.
                    foreach (DirectoryInfo d in dir.GetDirectories())
                    {
                        TreeViewItem subItem = new TreeViewItem();
                        // The Tag holds the full folder path, which selection and block insertion
                        // read back later.
                        subItem.Tag = d.FullName;
                        subItem.Header = d.ToString();
                        GalleryTree.Items.Add(subItem);
                        //以递归的方式建立Tree
                        FillTreeView(d, subItem);
                    }
                }


            }
            catch (Exception ex)
            {
                // Nodes added before an I/O failure, such as a denied folder, stay in the tree
                // after the message box.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 递归绑定子目录
        /// </summary>
        /// <returns></returns>
        /// <param name="dir">DirectoryInfo类对象</param>
        /// <param name="tItem">TreeViewItem类对象</param>
        private void FillTreeView(DirectoryInfo dir, TreeViewItem tItem)
        {
            try
            {
                // Each recursive call catches its own failure, so the caller's loop goes on with
                // the next sibling folder.
                foreach (DirectoryInfo d in dir.GetDirectories())
                {
                    TreeViewItem subItem = new TreeViewItem();
                    subItem.Tag = d.FullName;
                    subItem.Header = d.ToString();
                    tItem.Items.Add(subItem);

                    FillTreeView(d, subItem);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Walks up parent by parent until the runtime type equals T exactly, so subclasses of T
        /// don't match; returns null if no ancestor matches.
        /// </summary>
        static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }

        private void GalleryTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tree = (TreeView)sender;
            // The cast holds because only TreeViewItem objects are added to the tree; SelectedItem
            // is null when the selection is cleared.
            TreeViewItem node = (TreeViewItem)tree.SelectedItem;
            if (node == null) return;
            string path = node.Tag.ToString();

            if (path != "")
            {
                FillListView(path);
            }

        }

        /// <summary>  
        /// 填充ListView  
        /// </summary>  
        private void FillListView(string path)
        {
            // Clearing the source first leaves the list empty if the folder has since disappeared.
            GalleryListView.ItemsSource = null;

            if (Directory.Exists(path))
            {
                ObservableCollection<ImgDetail> Images = new ObservableCollection<ImgDetail>();
                PeltetixStdComFun comFunHlp = new PeltetixStdComFun();

                //获取图块名称及预览图
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                // Only .dwg files directly in this folder are read; subfolders are not searched.
                foreach (FileInfo f in dirInfo.GetFiles("*.dwg"))
                {
                    string blkName = Path.GetFileNameWithoutExtension(f.Name);
                    // Files with no preview returned are left out of the list.
                    ImageSource imgSource = comFunHlp.AddPreview(f.FullName);

                    if (imgSource != null)
                    {
                        ImgDetail imgDetail = new ImgDetail
                        {
                            ImageSource = imgSource, //plus up an instance of the class ImageSource pass in the ImageSource attribute  
                            ImageName = blkName // pass in ImageName attribute  
                        };
                        //add each image details to the collection  
                        Images.Add(imgDetail);
                    }
                }

                //pass in the image details to listview  
                GalleryListView.ItemsSource = Images;
            }
        }

        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)sender;
            if (tvi != null)
            {
                string path = tvi.Tag.ToString();
            }
        }
        private void Insert_Block(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                // Parent is the Window whose Content was set to this control in the constructor.
                Window window = Parent as Window;
                window.WindowState = WindowState.Minimized;

                TreeViewItem item = (TreeViewItem)GalleryTree.SelectedItem;
                ImgDetail img = GalleryListView.SelectedItem as ImgDetail;
                // The ImgDetail keeps only a name, so the path is rebuilt; for example, Tag
                // "C:\Blocks\Doors" and name "D1" give "C:\Blocks\Doors\D1.dwg".
                string filePath = item.Tag.ToString() + "\\" + img.ImageName + ".dwg";
                PeltetixStdComFun comFunHlp = new PeltetixStdComFun();
                comFunHlp.InsertBlk(filePath);
            }
        }


        /// <summary>
        /// The path arrives as an object and is converted with ToString before insertion.
        /// </summary>
        public void InsertBlk(object path)
        {
            PeltetixStdComFun comFunHlp = new PeltetixStdComFun();
            comFunHlp.InsertBlk(path.ToString());
        }
    }

    /// <summary>  
    /// 带附件的类型  
    /// </summary>  
    class ImgDetail
    {
        /// <summary>  
        /// 图片  
        /// </summary>  
        public ImageSource ImageSource { get; set; }
        /// <summary>  
        /// 图片名称  
        /// </summary>  
        public string ImageName { get; set; }
    }
}
