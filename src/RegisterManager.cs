using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    // Registration of this copy. Accepted registration info is kept in reg.dat in the launching dir.
    public class RegisterManager
    {
        private static String m_RegName = "reg.dat";

        // remind the user while this copy is not registered.
        public static void CheckRegStatus()
        {
            if (IsRegistered() == false)
            {
                AbDebug.Print("not registered.");
                MessageBox.Show("This copy of Media File Security is not registered.\nPlease enter your registration info in Help > Enter registration info.", "Not registered");
            }
        }

        public static bool IsRegistered()
        {
            if (File.Exists(Form1.GetLaunchingDir() + m_RegName) == false)
            {
                return false;
            }
            String[] info = File.ReadAllLines(Form1.GetLaunchingDir() + m_RegName);
            return info.Length == 2 && CheckCode(info[0], info[1]);
        }

        // keep name and code when the code is right for the name.
        public static bool Register(String name, String code)
        {
            if (CheckCode(name, code) == false)
            {
                AbDebug.Print("wrong registration code for " + name);
                return false;
            }
            File.WriteAllLines(Form1.GetLaunchingDir() + m_RegName, new String[] { name, code });
            return true;
        }

        // the code is the start of the hash of the name.
        private static bool CheckCode(String name, String code)
        {
            if (name.Trim().Length == 0 || code.Trim().Length == 0)
            {
                return false;
            }
            byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Media File Security:" + name.Trim().ToUpper()));
            return code.Trim().ToUpper() == BitConverter.ToString(hash, 0, 8);
        }
    }
}
