/*
 * 登录窗口：输入OA用户名。确定后 UserName 为输入内容（去掉首尾空格），
 * 取消或直接关闭时 UserName 为空字符串。
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObraRix.Forms
{
    /// <summary>
    /// Builds a fixed-size login dialog in code. Enter triggers OK and Esc triggers Cancel. After
    /// ShowDialog returns, UserName holds the trimmed input on OK, or an empty string otherwise.
    /// </summary>
    public class LoginControl
    {
        /// <summary>
        /// 登录窗口（调用方使用 window.ShowDialog() 显示）
        /// </summary>
        public Form window;

        /// <summary>
        /// OA用户名，未确定时为空
        /// </summary>
        public string UserName = "";

        /// <summary>
        /// Kept as a field so the OK handler can read its text.
        /// </summary>
        private TextBox userNameTxt;

        public LoginControl()
        {
            window = new Form();
            window.Text = "登录";
            window.FormBorderStyle = FormBorderStyle.FixedDialog;
            window.StartPosition = FormStartPosition.CenterScreen;
            window.MaximizeBox = false;
            window.MinimizeBox = false;
            window.ShowInTaskbar = false;
            // Sized so the label, the text box and both buttons fit at their fixed positions.
            window.ClientSize = new Size(280, 100);

            Label label = new Label();
            label.Text = "OA用户名";
            label.AutoSize = true;
            label.Location = new Point(15, 20);

            userNameTxt = new TextBox();
            userNameTxt.Location = new Point(90, 16);
            userNameTxt.Width = 170;

            Button okBtn = new Button();
            okBtn.Text = "确定";
            okBtn.Location = new Point(90, 60);
            okBtn.Click += OkBtn_Click;

            Button cancelBtn = new Button();
            cancelBtn.Text = "取消";
            cancelBtn.Location = new Point(185, 60);
            cancelBtn.Click += CancelBtn_Click;

            window.Controls.Add(label);
            window.Controls.Add(userNameTxt);
            window.Controls.Add(okBtn);
            window.Controls.Add(cancelBtn);
            //回车确定，Esc取消
            window.AcceptButton = okBtn;
            // Esc runs CancelBtn_Click, which also clears UserName.
            window.CancelButton = cancelBtn;
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            // Trimmed, so input of only spaces gives an empty name, the same as cancelling.
            UserName = userNameTxt.Text.Trim();
            // ShowDialog returns OK, which lets the caller tell a real confirm from a close.
            window.DialogResult = DialogResult.OK;
            window.Close();
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Cleared again so a value from an earlier OK does not survive a later cancel.
            UserName = "";
            window.DialogResult = DialogResult.Cancel;
            window.Close();
        }
    }
}
