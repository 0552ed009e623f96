/*
 * Shows a fixed help dialog saying a file plays only where a codec for its format is installed.
 * Its OK button carries DialogResult.OK and is the AcceptButton, so Enter or a click closes it.
 */
using System;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    // Help > Some files can't play?: why a file may not play.
    public class Cantplay : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Button okButton;

        public Cantplay()
        {
            InitializeComponent();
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
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(300, 75);
            this.label1.TabIndex = 0;
            this.label1.Text = "A file plays only where the player has a codec for its format.\n\nIf a file can't play, install a codec for its format, or export the file and open it with another player.";
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(237, 95);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            // 
            // Cantplay
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 130);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "Cantplay";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Some files can't play?";
            this.ResumeLayout(false);
        }
    }
}
