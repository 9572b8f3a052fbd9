using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ObraRix.CommonFunction
{
    //镜像拖动：以第一点到光标点为镜像线，克隆对象随光标实时镜像
    public class MirrorJig : DrawJig
    {
        private Point3d firstPoint;
        private Point3d secondPoint;
        private Entity[] sources;
        private BlockReference[] clones;
        //当前作用在克隆对象上的镜像矩阵
        private Matrix3d mirror = Matrix3d.Identity;

        public MirrorJig(Point3d firstPoint, Entity[] sources, BlockReference[] clones)
        {
            this.firstPoint = firstPoint;
            secondPoint = firstPoint;
            this.sources = sources;
            this.clones = clones;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions("\n请指定镜像线第二点");
            jigOpts.UseBasePoint = true;
            jigOpts.BasePoint = firstPoint;

            PromptPointResult res = prompts.AcquirePoint(jigOpts);
            if (res.Status != PromptStatus.OK || res.Value.IsEqualTo(secondPoint) || res.Value.IsEqualTo(firstPoint))
                return SamplerStatus.NoChange;

            //先撤销上一次镜像，再按新的镜像线镜像
            secondPoint = res.Value;
            Matrix3d newMirror = Matrix3d.Mirroring(new Line3d(firstPoint, secondPoint));
            foreach (BlockReference clone in clones)
            {
                clone.TransformBy(mirror.Inverse());
                clone.TransformBy(newMirror);
            }
            mirror = newMirror;
            return SamplerStatus.OK;
        }

        protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
        {
            foreach (BlockReference clone in clones)
            {
                draw.Geometry.Draw(clone);
            }
            return true;
        }

        /// <summary>
        /// 解除源对象的高亮
        /// </summary>
        public void Unhighlight()
        {
            foreach (Entity source in sources)
            {
                source.Unhighlight();
            }
        }
    }
}
