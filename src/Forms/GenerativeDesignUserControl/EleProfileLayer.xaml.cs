/*
 * Collects elevation-profile dimensions for an AutoCAD drawing in a WPF control, checks them, and
 * copies them into the ElePrfEntity held in elePrfEnt. Typing is filtered as it happens:
 * PreviewTextInput rejects any text that is not a short integer, and PreviewKeyDown rejects Space.
 * When a box loses focus, CheckText marks it red if it is empty or not a positive integer, and
 * remembers the box in txtBoxForCheck. The confirm button stays put while any remembered box is
 * red; otherwise GetStdWallInfo parses every field into the entity and the hosting window closes.
 * The cancel button only closes the window.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using ObraRix.ZBEntity;
using ObraRix.Forms.GenerativeDesignUserControl;
using System.Windows.Threading;

namespace ObraRix.Forms.GenerativeDesignUserControl
{
    /// <summary>
    /// EleProfileLayer.xaml 的交互逻辑
    /// </summary>
    public partial class EleProfileLayer : UserControl
    {
        /// <summary>
        /// 实体 即老版Model
        /// </summary>
        internal ElePrfEntity elePrfEnt;

        /// <summary>
        /// 用于保存检测处理的文本框 如若存在即改变，可以再次修正
        /// </summary>
        private List<TextBox> txtBoxForCheck;
        public EleProfileLayer()
        {
            InitializeComponent();
            // The entity and the check list are built after InitializeComponent; CheckText returns
            // at its IsLoaded test before it touches the list, so focus events before load are
            // harmless.
            elePrfEnt = new ElePrfEntity();
            txtBoxForCheck = new List<TextBox>();
        }
        /// <summary>
        /// Every LostFocus handler passes its TextBox as sender to CheckText, so one rule validates
        /// all fields.
        /// </summary>
        private void doorLenTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);

        }
        private void verWallWidTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void verWallsDisTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void horWallLenTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void horWallWidTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        /// <summary>
        /// 检查文本框数据
        /// </summary>
        /// <param name="sender"></param>
        private void CheckText(object sender)
        {
            // Before the control is loaded, the Text values set during initialisation must not be
            // validated or recorded.
            if (!IsLoaded) return;//解决初始化时的Text的值导致的运行错误
            TextBox txtBox = sender as TextBox;
            // Boxes are matched by Name, so each box is added once, the first time it loses focus;
            // a box the user never leaves stays out of the list and is not checked by
            // confBtn_Click.
            if (!txtBoxForCheck.Exists(a => a.Name.Equals(txtBox.Name)))
            {
                txtBoxForCheck.Add(txtBox);
            }
            if (txtBox.Text.Trim() != "")//txtBox如若为空则跳过
            {
                // The pattern accepts an optional leading plus, a first digit 1-9, then any
                // digits: "12" and "+5" pass, while "0", "012" and "1.5" fail.
                if (!Regex.IsMatch(txtBox.Text.Trim(), "^\\+?[1-9][0-9]*$") && txtBox.Text.Trim() != "")//不是正整数则报错
                {
                    ToolTipService.SetIsEnabled(txtBox, true);
                    // confBtn_Click looks for this exact Brushes.Red instance, so the red
                    // background is the error flag, not just a visual cue.
                    txtBox.Background = Brushes.Red;
                }
                else
                {

                    // A valid value clears both the flag and the tooltip, so a box that was
                    // corrected no longer blocks confirm.
                    txtBox.Background = Brushes.White;
                    ToolTipService.SetIsEnabled(txtBox, false);
                }
            }
            else//为空则报错
            {
                // An empty box is an error too, since GetStdWallInfo would fail to parse it.
                ToolTipService.SetIsEnabled(txtBox, true);
                txtBox.Background = Brushes.Red;
            }
        }

        private void topFloWidTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void doorTopLenTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void topFloLevTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void stdFloLevTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void stdFloNumTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void firFloLevTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void firFloWid_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void funPitDepTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        private void consBtn_Click(object sender, RoutedEventArgs e)
        {
            Window myWnd = Window.GetWindow(this);
            // Closes the host window without reading any field, so elePrfEnt keeps whatever it
            // held before.
            myWnd.Close();
        }

        private void confBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button confBtn = sender as Button;
                // Only boxes recorded by CheckText are tested; if none was ever left, the check
                // passes and parsing relies on the initial text.
                if (txtBoxForCheck.Count != 0 && txtBoxForCheck.Exists(a => a.Background == Brushes.Red))
                {
                    // The button's tooltip is enabled to explain why the click did nothing; the
                    // window stays open.
                    ToolTipService.SetIsEnabled(confBtn, true);
                }
                else
                {
                    ToolTipService.SetIsEnabled(confBtn, false);
                    // The entity is filled before the window closes; if a parse throws, the close
                    // is skipped and the catch below reports the error.
                    GetStdWallInfo(elePrfEnt);

                    Window myWnd = Window.GetWindow(this);
                    myWnd.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, such as a value Double.Parse rejects, a number too large for
                // int.Parse, or a combo box with no selection, appears in an AutoCAD alert with
                // its message and stack trace.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("错误信息：" + ex.Message + ",详细信息：" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 获取本窗体页面的所有信息实体
        /// </summary>
        /// <param name="elePrfEnt"></param>
        private void GetStdWallInfo(ElePrfEntity elePrfEnt)
        {
            // Every text is trimmed before parsing, and the input filters keep it to digits, so
            // Double.Parse gets plain integers.
            elePrfEnt.FirFloWid = Double.Parse(firFloWid.Text.Trim());


            elePrfEnt.TopFloWid = Double.Parse(topFloWidTxt.Text.Trim());


            elePrfEnt.HorWallWid = Double.Parse(horWallWidTxt.Text.Trim());

            elePrfEnt.HorWallLen = Double.Parse(horWallLenTxt.Text.Trim());

            elePrfEnt.VerWallWid = Double.Parse(verWallWidTxt.Text.Trim());
            elePrfEnt.VerWallsDis = Double.Parse(verWallsDisTxt.Text.Trim());
            // The pit middle distance takes the same verWallsDisTxt value as VerWallsDis, and each
            // floor's DoorWid below takes verWallWidTxt.
            elePrfEnt.FunPitEntity.FunPitDep = Double.Parse(funPitDepTxt.Text.Trim());
            elePrfEnt.FunPitEntity.FunPitMidDis = Double.Parse(verWallsDisTxt.Text.Trim());
            elePrfEnt.FirFloEntity.DoorWid = Double.Parse(verWallWidTxt.Text.Trim());
            elePrfEnt.FirFloEntity.DoorLen = Double.Parse(doorLenTxt.Text.Trim());
            // The door direction comes from the selected item's text: it is 1 when that text
            // contains 左, otherwise 0.
            elePrfEnt.FirFloEntity.DoorDir = doorFirDirCob.SelectedItem.ToString().Contains("左") ? short.Parse("1") : short.Parse("0");
            elePrfEnt.FirFloEntity.FloLev = Double.Parse(firFloLevTxt.Text.Trim());
            elePrfEnt.StdFloEntity.DoorWid = Double.Parse(verWallWidTxt.Text.Trim());
            elePrfEnt.StdFloEntity.DoorLen = Double.Parse(doorLenTxt.Text.Trim());
            elePrfEnt.StdFloEntity.DoorDir = doorStdDirCob.SelectedItem.ToString().Contains("左") ? short.Parse("1") : short.Parse("0");
            elePrfEnt.StdFloEntity.FloLev = Double.Parse(stdFloLevTxt.Text.Trim());
            // The standard-floor count is the only integer field; "+5" parses to 5.
            elePrfEnt.StdFloEntity.StdFloNum = int.Parse(stdFloNumTxt.Text.Trim());
            elePrfEnt.TopFloEntity.DoorWid = Double.Parse(verWallWidTxt.Text.Trim());
            // The top floor takes its door length from doorTopLenTxt; the other floors share
            // doorLenTxt.
            elePrfEnt.TopFloEntity.DoorLen = Double.Parse(doorTopLenTxt.Text.Trim());
            // Here the mapping is reversed: text containing 左 gives 0, otherwise 1.
            elePrfEnt.TopFloEntity.DoorDir = doorTopDirCob.SelectedItem.ToString().Contains("左") ? short.Parse("0") : short.Parse("1");
            elePrfEnt.TopFloEntity.FloLev = Double.Parse(topFloLevTxt.Text.Trim());
        }



        private void horWallWidTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void horWallWidTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        /// <summary>
        /// Each composed text chunk must parse as a short, so "7" is accepted, while "a", ".", "-"
        /// and "+" are marked handled and never reach the box.
        /// </summary>
        private void CheckTxtBoxTxt(TextCompositionEventArgs e)
        {
            short num;
            if (!short.TryParse(e.Text, out num))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Space is stopped at the key level, so no blank can enter the box.
        /// </summary>
        private void CheckTxtBoxTxt(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Every PreviewKeyDown handler passes KeyEventArgs, which selects the overload that
        /// rejects only Space.
        /// </summary>
        private void horWallLenTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void verWallsDisTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void verWallWidTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void doorLenTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void funPitDepTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void firFloLevTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void firFloWid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void stdFloLevTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void stdFloNumTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void topFloLevTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void doorTopLenTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void topFloWidTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        /// <summary>
        /// Every PreviewTextInput handler passes TextCompositionEventArgs, which selects the
        /// short-parse overload.
        /// </summary>
        private void topFloWidTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void doorTopLenTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void topFloLevTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void stdFloLevTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void stdFloNumTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void firFloLevTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void firFloWid_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void funPitDepTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void horWallLenTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void verWallsDisTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CheckTxtBoxTxt(e);
        }

        private void verWallWidTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            CheckTxtBoxTxt(e);
        }

        private void doorLenTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            CheckTxtBoxTxt(e);
        }
    }
    /// <summary>
    /// Holds one floor's number, height, front and back stair counts, and left and right platform
    /// lengths as settable properties, with no logic of its own.
    /// </summary>
    public  class FloorInformation
    {
        public int floorNum { get; set; }
        public double floorHeight { get; set; }
        public int frontStairNum { get; set; }
        public int backStairNum { get; set; }
        public double leftPlatformLength { get; set; }
        public double rightPlatformLength { get; set; }
    }
}
