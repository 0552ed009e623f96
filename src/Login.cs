/*
 * Checks a typed password against password.dat, which holds a 16-byte random salt followed by a
 * 32-byte PBKDF2 hash of the UTF-8 password with that salt. SetPassword writes a fresh salt and
 * hash. CheckPassword reads the salt back from the file's first 16 bytes, hashes the typed
 * password with it and compares the whole 48-byte record. The dialog closes with OK only on a
 * match.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    // Login dialog. password.dat holds a random salt and the salted hash of the password.
    public class Login : Form
    {
        private static String m_PasswordName = "password.dat";
        // length of the salt in password.dat. in byte.
        private const int m_SaltLen = 16;

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox password_box;
        private Button okButton;
        private Button cancelButton;

        public Login()
        {
            InitializeComponent();
        }

        public static String GetPasswordFileName()
        {
            return Form1.GetLaunchingDir() + m_PasswordName;
        }

        // the hash of password with salt, as password.dat keeps it.
        private static byte[] HashPassword(String password, byte[] salt)
        {
            // Rfc2898DeriveBytes is PBKDF2, here with 10000 iterations. The same password and salt
            // give the same 32 bytes, which is what lets CheckPassword recompute the hash.
            Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), salt, 10000);
            // The result starts with the salt itself (16 + 32 = 48 bytes), so it can be compared
            // with the saved file as one whole.
            byte[] result = new byte[m_SaltLen + 32];
            Buffer.BlockCopy(salt, 0, result, 0, m_SaltLen);
            Buffer.BlockCopy(kdf.GetBytes(32), 0, result, m_SaltLen, 32);
            return result;
        }

        // write the hash of a new password to password.dat
        public static void SetPassword(String password)
        {
            byte[] salt = new byte[m_SaltLen];
            // A new salt each time means that setting the same password twice writes different
            // file contents.
            RandomNumberGenerator.Create().GetBytes(salt);
            File.WriteAllBytes(GetPasswordFileName(), HashPassword(password, salt));
        }

        // is password the one that password.dat keeps?
        public static bool CheckPassword(String password)
        {
            if (File.Exists(GetPasswordFileName()) == false)
            {
                // With no password file no password matches, so Login can't succeed until
                // ChangePassword has set one.
                return false;
            }
            byte[] saved = File.ReadAllBytes(GetPasswordFileName());
            byte[] salt = new byte[m_SaltLen];
            Buffer.BlockCopy(saved, 0, salt, 0, m_SaltLen);
            // Equal byte arrays give equal Base64 strings, so this compares salt and hash
            // together.
            return Convert.ToBase64String(saved) == Convert.ToBase64String(HashPassword(password, salt));
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // An empty box is turned away before any file or hash work.
            if (password_box.Text.Length > 0 && CheckPassword(password_box.Text))
            {
                AbDebug.Print("login ok.");
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("Wrong password!", "Login");
                // DialogResult is left unset, so the dialog stays open for another try.
                password_box.Text = "";
            }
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
            this.password_box = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Password:";
            // 
            // password_box
            // 
            this.password_box.Location = new System.Drawing.Point(80, 12);
            this.password_box.Name = "password_box";
            this.password_box.PasswordChar = '*';
            this.password_box.Size = new System.Drawing.Size(192, 20);
            this.password_box.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(116, 45);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(197, 45);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            // 
            // Login
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 80);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.password_box);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "Login";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
