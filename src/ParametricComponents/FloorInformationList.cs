using System.Collections.ObjectModel;
using System.ComponentModel;
using ObraRix.Forms.GenerativeDesignUserControl;

namespace ObraRix.ParametricComponents
{
    //楼梯剖面楼层列表，StairSection.xaml 绑定 FloorList
    public class FloorInformationList : INotifyPropertyChanged
    {
        private ObservableCollection<FloorInformation> floorList = new ObservableCollection<FloorInformation>();

        public ObservableCollection<FloorInformation> FloorList
        {
            get { return floorList; }
            set
            {
                floorList = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FloorList)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
