/*
 * A panel of X, Y and Z scale boxes and a rotation box, in which every edit hands keyboard focus
 * back to the active AutoCAD document window through Win32 SetFocus. An edit to a scale box is
 * checked against a signed decimal pattern and a near-zero limit; a failure sets quit, and
 * otherwise, with sameScale checked, the value is copied to the other two boxes. Rotation is
 * checked against the pattern only.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace ObraRix.Forms.UserControls
{
    /// <summary>
    /// InsertScaleControl.xaml 的交互逻辑
    /// </summary>
    public partial class InsertScaleControl : UserControl
    {
        /// <summary>
        /// Magnitudes at or below 1e-6 count as zero; for example, "0.0000001" sets quit.
        /// </summary>
        public const float PRECISION = 1e-6f;
        /// <summary>
        /// An optional minus sign, digits, and an optional fraction with digits: "-2.5" and "3"
        /// match, while ".5", "2." and "1e3" do not.
        /// </summary>
        private string matchPattern = @"^-?[0-9]+(\.[0-9]+)?$";
        /// <summary>
        /// Read once when the control is constructed, so the handlers keep targeting that document.
        /// </summary>
        Document acDoc = Application.DocumentManager.MdiActiveDocument;

        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern int SetFocus(IntPtr hWnd);

        public bool quit = false;

        public InsertScaleControl()
        {
            InitializeComponent();
        }

        private void xValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetFocus(acDoc.Window.Handle);

            // The || short-circuits, so double.Parse only runs on text that matched the pattern.
            if (!Regex.IsMatch(xValue.Text, matchPattern) || Math.Abs(double.Parse(xValue.Text)) <= PRECISION)
            {
                quit = true;
            }

            else if (sameScale?.IsChecked == true)
            {
                // The inequality checks end the chain of events: writing yValue fires its handler,
                // which copies to zValue, and each later handler finds the boxes already equal and
                // writes nothing.
                if (yValue.Text != xValue.Text)
                    yValue.Text = xValue.Text;
                if (zValue.Text != xValue.Text)
                    zValue.Text = xValue.Text;
            }
        }
        private void yValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetFocus(acDoc.Window.Handle);

            if (!Regex.IsMatch(yValue.Text, matchPattern) || Math.Abs(double.Parse(yValue.Text)) <= PRECISION)
            {
                quit = true;
            }

            else if (sameScale?.IsChecked == true)
            {
                if (xValue.Text != yValue.Text)
                    xValue.Text = yValue.Text;
                if (zValue.Text != yValue.Text)
                    zValue.Text = yValue.Text;
            }
        }
        private void zValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetFocus(acDoc.Window.Handle);

            if (!Regex.IsMatch(zValue.Text, matchPattern) || Math.Abs(double.Parse(zValue.Text)) <= PRECISION)
            {
                quit = true;
            }

            else if (sameScale?.IsChecked == true)
            {
                if (xValue.Text != zValue.Text)
                    xValue.Text = zValue.Text;
                if (yValue.Text != zValue.Text)
                    yValue.Text = zValue.Text;
            }
        }

        private void rotate_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetFocus(acDoc.Window.Handle);

            // Zero is accepted here, because rotation has no near-zero check.
            if (!Regex.IsMatch(rotate.Text, matchPattern))
            {
                quit = true;
            }
        }
    }
}
