/*
 * Holds door and window numbering tables: each property maps a section name to its entries' codes.
 * DWSize gives width-height pairs value equality so they can key the size table.
 */
using System.Collections.Generic;

namespace ObraRix.CommonFunction
{
    public class DWNumberStd
    {
        public Dictionary<string, Dictionary<string, string>> DwTypes { get; set; }

        public Dictionary<string, Dictionary<string, string>> MaterialTypes { get; set; }

        public Dictionary<string, Dictionary<string, string>> CharacteristicTypes { get; set; }

        public Dictionary<string, Dictionary<string, string>> FireProofLevels { get; set; }

        public Dictionary<string, Dictionary<string, string>> OpenWays { get; set; }

        public Dictionary<string, Dictionary<string, string>> OpenStatuses { get; set; }

        public Dictionary<string, Dictionary<DWSize, string>> Sizemantissaes { get; set; }

    }

    public class DWSize
    {
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Two sizes are equal when width and height both match, so a size parsed from XML finds an
        /// entry added from a different instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            DWSize other = obj as DWSize;
            return other != null && other.Width == this.Width && other.Height == this.Height;
        }

        public override int GetHashCode()
        {
            return (this.Width * 397) ^ this.Height;
        }
    }
}
