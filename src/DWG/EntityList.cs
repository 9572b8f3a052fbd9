using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace ObraRix.DWG
{
    /// <summary>
    /// 实体列表
    /// </summary>
    public class EntityList : List<Entity>
    {
        public EntityList(Entity[] entities) : base(entities) { }
    }
}
