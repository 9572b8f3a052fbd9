namespace ObraRix.Forms
{
    /// <summary>
    /// 结构层高表：FloorHeightForm 生成的即是结构层高表（注：屋面为结构标高）
    /// </summary>
    public class StructuralFloorHeightTable : FloorHeightForm
    {
    }
}
