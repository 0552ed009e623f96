using System;
using System.IO;

namespace WindowsFormsApplication1
{
    // Debug traces. While debugging is on, each line is appended to the log in the launching dir.
    public class AbDebug
    {
        public static bool EnableDebug = false;
        private static String m_LogName = "debug.log";

        public static void Print(String msg)
        {
            if (EnableDebug == true)
            {
                File.AppendAllText(Form1.GetLaunchingDir() + m_LogName, DateTime.Now.ToString("s") + " " + msg + Environment.NewLine);
            }
        }
    }
}
