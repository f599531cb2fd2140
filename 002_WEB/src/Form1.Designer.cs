using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace 隧道施工人员安全管理系统_WEB_
{
    partial class Form1
    {
        private IContainer components;
        private TextBox LogTextBox;
        private Button LoginBtn;
        private Button ActivetionBtn;
        private Button UserManagementBtn;
        private Button button4;
        private Label label1;
        private Button MinimizedBtn;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.LogTextBox = new TextBox();
            this.LoginBtn = new Button();
            this.ActivetionBtn = new Button();
            this.UserManagementBtn = new Button();
            this.button4 = new Button();
            this.label1 = new Label();
            this.MinimizedBtn = new Button();
            this.SuspendLayout();

            this.LogTextBox.Name = "LogTextBox";
            this.LogTextBox.Multiline = true;
            this.LogTextBox.ScrollBars = ScrollBars.Vertical;
            this.LogTextBox.Dock = DockStyle.Fill;

            this.LoginBtn.Name = "LoginBtn";
            this.LoginBtn.Text = "登录页面";
            this.LoginBtn.Dock = DockStyle.Top;
            this.LoginBtn.Click += new EventHandler(this.LoginBtn_Click);

            this.ActivetionBtn.Name = "ActivetionBtn";
            this.ActivetionBtn.Text = "激活";
            this.ActivetionBtn.Dock = DockStyle.Top;
            this.ActivetionBtn.Click += new EventHandler(this.ActivetionBtn_Click);

            this.UserManagementBtn.Name = "UserManagementBtn";
            this.UserManagementBtn.Text = "用户管理";
            this.UserManagementBtn.Dock = DockStyle.Top;
            this.UserManagementBtn.Click += new EventHandler(this.UserManagementBtn_Click);

            this.button4.Name = "button4";
            this.button4.Text = "重启服务";
            this.button4.Dock = DockStyle.Top;
            this.button4.Click += new EventHandler(this.button4_Click);

            this.label1.Name = "label1";

            this.MinimizedBtn.Name = "MinimizedBtn";
            this.MinimizedBtn.Text = "最小化";
            this.MinimizedBtn.Dock = DockStyle.Top;
            this.MinimizedBtn.Click += new EventHandler(this.MinimizedBtn_Click);

            this.Controls.Add(this.LogTextBox);
            this.Controls.Add(this.LoginBtn);
            this.Controls.Add(this.ActivetionBtn);
            this.Controls.Add(this.UserManagementBtn);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.MinimizedBtn);
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Name = "Form1";
            this.Text = "隧道施工人员安全管理系统(WEB)";
            this.Load += new EventHandler(this.Form1_Load);
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
