/*
 * Holds a floor label, an elevation and a floor height as plain strings, with simple get and set
 * accessors and no parsing or validation.
 */
namespace ObraRix.CommonFunction
{
    public class FloorHeightClass
    {
        private string _floor;
        private string _elevation;
        private string _floorHeight;

        public string Floor
        {
            get { return _floor; }
            set { _floor = value; }
        }
        public string Elevation
        {
            get { return _elevation; }
            set { _elevation = value; }
        }
        public string FloorHeight
        {
            get { return _floorHeight; }
            set { _floorHeight = value; }
        }
    }
}
