/*
 * Windows Forms control carrying a name, text, visibility, a combo-box flag and a click handler.
 * When it is built without a handler, its handler sends the control's Name to AutoCAD's active
 * document as a command.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Windows.Forms;

namespace ObraRix.CommonFunction
{
    public class CustomControl : Control
    {
        /// <summary>
        /// Stored only; neither constructor attaches it to Click.
        /// </summary>
        public EventHandler EventMethod { get; set; }

        public bool IsCbx { get; set; }

        public void Control_Click(object sender, EventArgs e)
        {
            Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (mdiActiveDocument == null)
            {
                return;
            }
            // The _ prefix asks for the global command name and the dot for the built-in command,
            // and the trailing space ends input like Enter. With no active document, nothing is
            // sent.
            mdiActiveDocument.SendStringToExecute("_." + this.Name + " ", false, false, true);
        }

        public CustomControl(string name, string text, EventHandler newEvent, bool visible = true, bool isCbx = false)
        {
            this.Name = name;
            this.Text = text;
            this.EventMethod = newEvent;
            this.Visible = visible;
            this.IsCbx = isCbx;
        }

        public CustomControl(string name, string text, bool visible = true, bool isCbx = false)
        {
            this.Name = name;
            this.Text = text;
            this.EventMethod += new EventHandler(this.Control_Click);
            this.Visible = visible;
            this.IsCbx = isCbx;
        }
    }
}
