using System;
using System.IO;
using System.Security.Cryptography;

namespace WindowsFormsApplication1
{
    // Encrypts the blocks of the block store with AES, with the key kept in key.dat.
    public class AbEncryptEngine
    {
        // length of the random IV stored in front of each encrypted block. in byte.
        public const int IvLen = 16;
        private static String m_KeyName = "key.dat";
        private byte[] m_Key = null;

        public AbEncryptEngine()
        {
            if (File.Exists(Form1.GetLaunchingDir() + m_KeyName))
            {
                m_Key = File.ReadAllBytes(Form1.GetLaunchingDir() + m_KeyName);
            }
        }

        public bool HasKey()
        {
            return m_Key != null;
        }

        // make a new random key and write it to key.dat
        public void GenerateKeys()
        {
            m_Key = new byte[32];
            RandomNumberGenerator.Create().GetBytes(m_Key);
            File.WriteAllBytes(Form1.GetLaunchingDir() + m_KeyName, m_Key);
            AbDebug.Print("new key written to " + m_KeyName);
        }

        // data is a whole number of AES blocks; the result is a random IV followed by the cipher text.
        public byte[] Encrypt(byte[] data)
        {
            Aes aes = CreateAes();
            aes.GenerateIV();
            byte[] result = new byte[IvLen + data.Length];
            Buffer.BlockCopy(aes.IV, 0, result, 0, IvLen);
            aes.CreateEncryptor().TransformBlock(data, 0, data.Length, result, IvLen);
            aes.Dispose();
            return result;
        }

        public byte[] Decrypt(byte[] data)
        {
            Aes aes = CreateAes();
            byte[] iv = new byte[IvLen];
            Buffer.BlockCopy(data, 0, iv, 0, IvLen);
            aes.IV = iv;
            byte[] result = new byte[data.Length - IvLen];
            aes.CreateDecryptor().TransformBlock(data, IvLen, result.Length, result, 0);
            aes.Dispose();
            return result;
        }

        private Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = m_Key;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.None;
            return aes;
        }
    }
}
