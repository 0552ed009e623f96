/*
 * Sets a new password through Login.SetPassword after three checks, in this order: the old
 * password must pass Login.CheckPassword (asked only when the password file exists), the new one
 * must not be empty, and both new boxes must match. A failed check shows a message and leaves the
 * dialog open; success ends it with OK.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    // Set a new password. The old one is asked for only when a password is set already.
    public class ChangePassword : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Label label2;
        private Label label3;
        private TextBox old_box;
        private TextBox new_box;
        private TextBox again_box;
        private Button okButton;
        private Button cancelButton;

        public ChangePassword()
        {
            InitializeComponent();
            // With no password file there is nothing to check against, so the old box is disabled
            // and okButton skips that check.
            old_box.Enabled = File.Exists(Login.GetPasswordFileName());
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (old_box.Enabled && Login.CheckPassword(old_box.Text) == false)
            {
                MessageBox.Show("The old password is wrong!", "Change Password");
                return;
            }
            if (new_box.Text.Length == 0)
            {
                MessageBox.Show("The new password can not be empty!", "Change Password");
                return;
            }
            if (new_box.Text != again_box.Text)
            {
                MessageBox.Show("The two new passwords are not the same!", "Change Password");
                return;
            }
            Login.SetPassword(new_box.Text);
            AbDebug.Print("password changed.");
            // okButton carries no DialogResult of its own, so the dialog ends only here, after the
            // new password is written.
            this.DialogResult = DialogResult.OK;
        }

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
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.old_box = new TextBox();
            this.new_box = new TextBox();
            this.again_box = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Old password:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(81, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "New password:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Type it again:";
            // 
            // old_box
            // 
            this.old_box.Location = new System.Drawing.Point(110, 12);
            this.old_box.Name = "old_box";
            this.old_box.PasswordChar = '*';
            this.old_box.Size = new System.Drawing.Size(162, 20);
            this.old_box.TabIndex = 1;
            // 
            // new_box
            // 
            this.new_box.Location = new System.Drawing.Point(110, 38);
            this.new_box.Name = "new_box";
            this.new_box.PasswordChar = '*';
            this.new_box.Size = new System.Drawing.Size(162, 20);
            this.new_box.TabIndex = 3;
            // 
            // again_box
            // 
            this.again_box.Location = new System.Drawing.Point(110, 64);
            this.again_box.Name = "again_box";
            this.again_box.PasswordChar = '*';
            this.again_box.Size = new System.Drawing.Size(162, 20);
            this.again_box.TabIndex = 5;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(116, 97);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(197, 97);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            // 
            // ChangePassword
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 132);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.old_box);
            this.Controls.Add(this.new_box);
            this.Controls.Add(this.again_box);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ChangePassword";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Change Password";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
