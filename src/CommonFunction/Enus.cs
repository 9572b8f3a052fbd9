/*
 * Enumerations shared by the plugin's selection, door and window, and room features. Most members
 * use Chinese identifiers, so ToString returns that text directly. Only DWOpenMode sets explicit
 * values, fixed at 0 to 5. The other enums count from 0 in declaration order, so inserting a
 * member shifts the values of those after it, and any stored integers would then map to different
 * names.
 */
namespace ObraRix.CommonFunction {
    /// <summary>
    /// Selection modes whose names match Editor methods, so each value stands for one way of
    /// picking entities or points.
    /// </summary>
    public enum SelTypeEnum {
        /// <summary>
        /// Value 0, and therefore the value of any unset field of this type.
        /// </summary>
        GetSelection,
        /// <summary>
        /// Needs no picking by the user: it takes every entity in the drawing, optionally through a
        /// filter.
        /// </summary>
        SelectAll,
        /// <summary>
        /// Polygon and fence modes need a point list from the caller. Crossing polygon takes what
        /// the polygon touches or encloses, while window polygon takes only what lies fully inside
        /// it.
        /// </summary>
        SelectCrossingPolygon,
        /// <summary>
        /// Takes entities that the fence line crosses.
        /// </summary>
        SelectFence,
        SelectWindowPolygon,
        /// <summary>
        /// Needs two corner points and takes what the rectangle touches or encloses.
        /// </summary>
        SelectCrossingWindow,
        /// <summary>
        /// This mode and GetPoint return a point rather than a selection set, and GetCorner needs a
        /// base point for its rectangle.
        /// </summary>
        GetCorner,
        GetPoint,
    }

    /// <summary>
    ///     门类型
    /// </summary>
    public enum DWTypeEnum {
        /// <summary>
        ///     普通门
        /// </summary>
        普通门,

        /// <summary>
        ///     防盗门
        /// </summary>
        防盗门,

        /// <summary>
        ///     防火门
        /// </summary>
        防火门,

        /// <summary>
        ///     防火防盗门
        /// </summary>
        防火防盗门,

        /// <summary>
        ///     卷帘
        /// </summary>
        卷帘,

        /// <summary>
        ///     普通窗
        /// </summary>
        普通窗,

        /// <summary>
        ///     门连窗
        /// </summary>
        门连窗,

        /// <summary>
        ///     凸窗
        /// </summary>
        凸窗,

        /// <summary>
        ///     天窗
        /// </summary>
        天窗,

        /// <summary>
        ///     百页窗
        /// </summary>
        百页窗,

        /// <summary>
        ///     幕墙
        /// </summary>
        幕墙,

        /// <summary>
        ///     造型窗
        /// </summary>
        造型窗,

        /// <summary>
        ///     无障碍门
        /// </summary>
        无障碍门,

        /// <summary>
        ///     子母门
        /// </summary>
        子母门,

        /// <summary>
        ///     带玻门
        /// </summary>
        带玻门,

        /// <summary>
        ///     旋转门
        /// </summary>
        旋转门,

        /// <summary>
        /// 防火卷帘
        /// </summary>
        防火卷帘,

        /// <summary>
        /// 特技防火卷帘
        /// </summary>
        特技防火卷帘
    }

    /// <summary>
    ///     门窗的性能
    /// </summary>
    public enum DWCharacterial {
        /// <summary>
        ///     防火门
        /// </summary>
        防火,

        /// <summary>
        ///     防盗门
        /// </summary>
        防盗,

        /// <summary>
        ///     防火防盗门
        /// </summary>
        防火防盗,

        /// <summary>
        ///     转角窗
        /// </summary>
        转角,

        /// <summary>
        /// 隔热
        /// </summary>
        隔热,
        
        /// <summary>
        /// 隔声
        /// </summary>
        隔声
    }

    /// <summary>
    ///     门窗的开关状态
    /// </summary>
    public enum DWOpenStatus {
        /// <summary>
        /// 常开
        /// </summary>
        常开,

        /// <summary>
        /// 常闭
        /// </summary>
        常闭,

        /// <summary>
        /// 固定
        /// </summary>
        固定,

        /// <summary>
        /// 允许开启窗
        /// </summary>
        允许开启窗,
    }

    /// <summary>
    ///     门窗的开关方式
    /// </summary>
    public enum DWOpenMode {
        /// <summary>
        ///     推拉
        /// </summary>
        推拉 = 0,

        /// <summary>
        ///     旋转
        /// </summary>
        旋转 = 1,

        /// <summary>
        ///     外平开窗
        /// </summary>
        外平开窗 = 2,

        /// <summary>
        ///     外平开门
        /// </summary>
        外平开门 = 3,

        /// <summary>
        ///     提升窗
        /// </summary>
        提升窗 = 4,

        /// <summary>
        ///     外平开
        /// </summary>
        外平开 = 5
    }

    /// <summary>
    ///     门窗的材质
    /// </summary>
    public enum DWMaterial {
        /// <summary>
        ///     木
        /// </summary>
        木,

        /// <summary>
        ///     金属
        /// </summary>
        金属,

        /// <summary>
        ///     钢
        /// </summary>
        钢,

        /// <summary>
        ///     塑料
        /// </summary>
        塑料
    }

    /// <summary>
    /// 房间类型
    /// </summary>
    public enum ArchTypeEnum {
        /// <summary>
        /// 厅房类
        /// </summary>
        厅房类,

        /// <summary>
        /// 卫生间类
        /// </summary>
        卫生间类,

        /// <summary>
        /// 阳台类
        /// </summary>
        阳台类,

        /// <summary>
        /// 厨房类
        /// </summary>
        厨房类,

        /// <summary>
        /// 独立前室类
        /// </summary>
        独立前室类,


        /// <summary>
        /// 合用前室类
        /// </summary>
        合用前室类,

        /// <summary>
        /// 楼台类
        /// </summary>
        楼台类
      
    }
}
