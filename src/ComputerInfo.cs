/// <summary>
/// Enum names spelled exactly like the WMI hardware and system classes they stand for, so a
/// member's ToString gives the class name to query.
/// </summary>
enum ComputerInfoTypeEnum
{
    /// <summary>
    ///  操作系统的 WMI 类型
    /// </summary>
    Win32_OperatingSystem,
    /// <summary>
    ///  操作系统的 Mac 地址
    /// </summary>
    Win32_NetworkAdapterConfiguration,
    /// <summary>
    ///  CPU 类型
    /// </summary>
    Win32_Processor,
    /// <summary>
    ///  内存的 WMI 类型
    /// </summary>
    Win32_PhysicalMemory,
    /// <summary>
    ///  显卡的 WMI 类型
    /// </summary>
    Win32_VideoController,
    /// <summary>
    ///  磁盘的 WMI 类型
    /// </summary>
    Win32_LogicalDisk,
}

/// <summary>
/// Property names used with the classes above; their spelling follows WMI property names, which WMI
/// matches without regard to case.
/// </summary>
enum ComputerInfoPropertyEnum
{
    /// <summary>
    /// 查询Mac地址属性
    /// </summary>
    MacAddress,
    /// <summary>
    /// 查询IP地址的属性
    /// </summary>
    IpAddress,
    /// <summary>
    /// 查询逻辑磁盘的Name属性
    /// </summary>
    Name,
    /// <summary>
    /// 判断硬盘的剩余容量是否足够,16G对应的
    /// </summary>
    Capacity,
    /// <summary>
    /// 查询物理主板内存条的容量属性
    /// </summary>
    Size,
}
