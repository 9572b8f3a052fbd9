/*
 * Code-behind for the lift-shaft input panel; its constructor only loads the markup with the boxes
 * and images.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObraRix.Forms.GenerativeDesignUserControl
{
    /// <summary>
    /// TestForElePro.xaml 的交互逻辑
    /// </summary>
    public partial class TestForElePro : UserControl
    {
        public TestForElePro()
        {
            // The named boxes and images stay null until this call runs.
            InitializeComponent();
        }
    }
}
