/*
 * Code-behind for a panel whose markup holds only an empty grid, so the constructor just loads
 * that grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObraRix.Forms.GenerativeDesignUserControl
{
    /// <summary>
    /// ResidentalGenerativeDesign.xaml 的交互逻辑
    /// </summary>
    public partial class ResidentalGenerativeDesign : UserControl
    {
        public ResidentalGenerativeDesign()
        {
            InitializeComponent();
        }
    }
}
