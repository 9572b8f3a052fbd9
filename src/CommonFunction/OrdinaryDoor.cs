/*
 * Holds entrance-door settings: the minimum and maximum opening-leaf widths and a block path for
 * single and double swing doors, the opening width and block path for the mother-and-child door,
 * and an opening limit together with the door height used above that limit. It is a plain property
 * bag, and nothing checks that each minimum stays below its maximum.
 */
using System.Web;

namespace ObraRix.CommonFunction
{
    public class OrdinaryDoor
    {
        /// <summary>
        /// 进户门单平开门开启扇最小宽度
        /// </summary>
        public int SingleFunOpenMin { get; set; }

        /// <summary>
        /// 进户门单平开门开启扇最大宽度
        /// </summary>
        public int SingleFunOpenMax { get; set; }

        /// <summary>
        /// 进户门单平开门图块路径
        /// </summary>
        public string SingleFunPath { get; set; }

        /// <summary>
        /// 进户门双平开门开启扇最小宽度
        /// </summary>
        public int DoubleFunOpenMin { get; set; }

        /// <summary>
        /// 进户门双平开门开启扇最大宽度
        /// </summary>
        public int DoubleFunOpenMax { get; set; }

        /// <summary>
        /// 进户门双平开门图块路径
        /// </summary>
        public string DoubleFunPath { get; set; }

        /// <summary>
        /// 母子门洞口宽度
        /// </summary>
        public int ChildMotherDoorWidth { get; set; }

        /// <summary>
        /// 母子门图块路径
        /// </summary>
        public string ChildMotherPath { get; set; }

        /// <summary>
        /// 门洞口宽高限值
        /// </summary>
        public int HeightLimit { get; set; }

        /// <summary>
        /// 门洞口宽高限值以上时门的量高配置
        /// </summary>
        public int OpenFunHeight { get; set; }
    }
}
