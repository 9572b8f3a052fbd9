namespace ObraRix.Forms
{
    /// <summary>
    /// 图层列表中的一行
    /// </summary>
    public class LayerModel
    {
        public string Name { get; set; }
    }
}
