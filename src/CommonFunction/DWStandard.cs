namespace ObraRix.CommonFunction
{
    public class DWStandard
    {
        /// <summary>
        /// 标准名称
        /// </summary>
        public string StandardName { get; set; }

        /// <summary>
        /// 标准描述
        /// </summary>
        public string StandardRemark { get; set; }

        public string Mark { get; set; }

        public int HeightMantissa { get; set; }
        public int WidthMantissa { get; set; }

        public ArchTypeEnum Type { get; set; }

        /// <summary>
        /// 门窗标高
        /// </summary>
        public string Elevation { get; set; }
        /// <summary>
        /// 普通门
        /// </summary>
        public OrdinaryDoor OrdinaryDoor { get; set; }

        /// <summary>
        /// 推拉门
        /// </summary>
        public SlidingDoor SlidingDoor { get; set; }

        /// <summary>
        /// 安全门
        /// </summary>
        public SecurityDoor SecurityDoor { get; set; }

        /// <summary>
        /// 防火门
        /// </summary>
        public FireproofDoor FireproofDoor { get; set; }
        /// <summary>
        /// 普通窗
        /// </summary>
        public OrdinaryWindow OrdinaryWindow { get; set; }
        /// <summary>
        /// 飘窗
        /// </summary>
        public BayWindow BayWindow { get; set; }
        /// <summary>
        /// 转角窗
        /// </summary>
        public CornerWindow CornerWindow { get; set; }
        /// <summary>
        /// 门窗样表备注
        /// </summary>
        public string SampleRemark { get; set; }
        /// <summary>
        /// 图号
        /// </summary>
        public string SampleNumber { get; set; }
        /// <summary>
        /// 部位
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// 标准层标注
        /// </summary>     
        public string SampleTableRemark { get; set; }
        /// <summary>
        /// 层高
        /// </summary>  
        public int FloorHeight { get; set; }
        /// <summary>
        /// 顶层与普通层差值
        /// </summary>
        public int TopToUpFloor { get; set; }
        /// <summary>
        /// 洞口高度
        /// </summary>      
        public int HoleHeight { get; set; }
        /// <summary>
        /// 窗台高度
        /// </summary>  
        public int SillHeight { get; set; }
    }
}
