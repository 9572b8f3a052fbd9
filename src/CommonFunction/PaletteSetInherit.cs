/*
 * A docked AutoCAD palette set that keeps one tab per user control, matching controls by Name.
 * ControlList holds the controls in the order their palettes were added, and its indices are used
 * directly as palette indices when removing. Adding or removing palettes any other way breaks this
 * pairing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows; //注意添加Autodesk.AutoCAD.Windows的引用
using Image = System.Drawing.Image;

namespace ObraRix.CommonFunction
{
    public class PaletteSetInherit : PaletteSet
    {
        //记录当前Paletteset上的属性控制面板列表
        public List<UserControl> ControlList = new List<UserControl>();

        public PaletteSetInherit()
            : base("Contoso CAD工具")
        {
            // Size and MinimumSize are equal, so the panel starts at its smallest allowed size,
            // 150 by 800.
            Size = new Size(150, 800);
            MinimumSize = new Size(150, 800);
            Style = PaletteSetStyles.ShowCloseButton | //显示关闭按钮  
                    PaletteSetStyles.ShowAutoHideButton | //显示自动隐藏按钮  
                    PaletteSetStyles.ShowPropertiesMenu; //显示属性菜单  
            RolledUp = false; //是否折叠起来
            Visible = true; //设置为可见
            Dock = DockSides.Top;
            Opacity = 100; //不透明度  
        }

        //添加一个选项卡
        public void AddPalette(UserControl control)
        {
            // A control whose Name matches an existing tab is ignored, so each Name appears only
            // once; the Name also becomes the tab title.
            bool exists = false; //记录属性面板是否存在
            foreach (UserControl uc in ControlList)
            {
                if (uc.Name == control.Name)
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
            {
                Add(control.Name, control as Control);
                ControlList.Add(control);
            }
        }
        //删除一个选项卡
        public void RemovePalette(UserControl control)
        {
            if (ControlList.Count == 0) return;
            for (int i = 0; i < ControlList.Count; ++i)
            {
                if (ControlList[i].Name == control.Name)
                {
                    // Removing at the same index from the palette set and the list keeps them in
                    // step. The passed control is then disposed, and the set hides itself once no
                    // tab remains.
                    Remove(i);
                    ControlList.RemoveAt(i);
                    control.Dispose();
                    if (ControlList.Count == 0) Visible = false;
                    break;
                }
            }
        }
        //删除多个选项卡 clearPalette
        public void ClearPalette()
        {
            if (ControlList.Count == 0) return;
            // Removing from the end keeps the remaining indices valid. Unlike RemovePalette, this
            // disposes no controls and leaves the set visible.
            for (int i = ControlList.Count - 1; i >= 0; --i)  //一定要注意 循环删除集合中的对象 应该从集合末尾开始删除
            {
                Remove(i);
                //窗口不会主动地Remove，必须****每个Control中自己关掉自己******
                ControlList.RemoveAt(i);
            }
        }
    }
}
