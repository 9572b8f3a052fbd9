// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): a group's layer change, as
// the layer commands call it. AutoCAD itself is not rebuilt.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Group
    {
        public void SetLayer(ObjectId layerId)
        {
            var db = layerId.Database;
            foreach (var h in members)
            {
                if (db.Lookup(h) is Entity e)
                {
                    db.TransactionManager.TopTransaction?.Snapshot(e);
                    e.LayerId = layerId;
                }
            }
        }
    }
}
