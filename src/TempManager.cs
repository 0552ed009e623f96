using System;
using System.IO;

namespace WindowsFormsApplication1
{
    // The temp dir of the launching dir holds the decrypted copies that are being played.
    public class TempManager
    {
        // empty the temp dir, and leave it there for the next copy.
        public static void RemoveTempFiles()
        {
            String temp_dir = Form1.GetLaunchingDir() + "temp";
            Directory.CreateDirectory(temp_dir);
            foreach (String f in Directory.GetFiles(temp_dir))
            {
                AbDebug.Print("removing temp file: " + f);
                File.Delete(f);
            }
        }
    }
}
