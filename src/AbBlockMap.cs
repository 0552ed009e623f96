using System;
using System.Collections.Generic;
using System.IO;

namespace WindowsFormsApplication1
{
    // The block store: fixed-size encrypted blocks in one data file, and beside it a map that
    // holds each block's next block. A file is a chain of blocks from its first block.
    public class AbBlockMap
    {
        // plain bytes in one block.
        public const int BlockSize = 64 * 1024;
        // bytes of one block in the data file: the IV and the cipher text.
        public const int StoredBlockSize = AbEncryptEngine.IvLen + BlockSize;
        // map value of a free block. -1 ends a chain.
        private const int FreeBlock = -2;

        private String m_DataName = Form1.GetLaunchingDir() + "block_data.dat";
        private String m_MapName = Form1.GetLaunchingDir() + "block_map.dat";
        private List<int> m_NextBlock = new List<int>();

        public AbBlockMap()
        {
            if (File.Exists(m_MapName))
            {
                byte[] map = File.ReadAllBytes(m_MapName);
                for (int i = 0; i + 4 <= map.Length; i += 4)
                {
                    m_NextBlock.Add(BitConverter.ToInt32(map, i));
                }
            }
        }

        // take a free block, or else a new one at the end of the data file, and chain it after prev.
        // prev is -1 for the first block of a file.
        public int AllocBlock(int prev)
        {
            int block = m_NextBlock.IndexOf(FreeBlock);
            if (block == -1)
            {
                block = m_NextBlock.Count;
                m_NextBlock.Add(-1);
            }
            SetNextBlock(block, -1);
            if (prev != -1)
            {
                SetNextBlock(prev, block);
            }
            return block;
        }

        public int GetNextBlock(int block)
        {
            return m_NextBlock[block];
        }

        public void WriteBlock(int block, byte[] data)
        {
            FileStream fs = new FileStream(m_DataName, FileMode.OpenOrCreate);
            fs.Seek((long)block * StoredBlockSize, SeekOrigin.Begin);
            fs.Write(data, 0, StoredBlockSize);
            fs.Close();
        }

        public byte[] ReadBlock(int block)
        {
            byte[] data = new byte[StoredBlockSize];
            FileStream fs = new FileStream(m_DataName, FileMode.Open, FileAccess.Read);
            fs.Seek((long)block * StoredBlockSize, SeekOrigin.Begin);
            int len = 0;
            int n;
            while (len < data.Length && (n = fs.Read(data, len, data.Length - len)) > 0)
            {
                len += n;
            }
            fs.Close();
            return data;
        }

        // free the chain that starts at first. -1 frees nothing.
        public void DeleteFileFromBlock(int first)
        {
            int block = first;
            while (block >= 0)
            {
                int next = m_NextBlock[block];
                SetNextBlock(block, FreeBlock);
                block = next;
            }
        }

        // empty the data file and the map.
        public void TrimData()
        {
            File.WriteAllBytes(m_DataName, new byte[0]);
            File.WriteAllBytes(m_MapName, new byte[0]);
            m_NextBlock.Clear();
        }

        // change one entry of the map, in memory and in the map file.
        private void SetNextBlock(int block, int next)
        {
            m_NextBlock[block] = next;
            FileStream fs = new FileStream(m_MapName, FileMode.OpenOrCreate);
            fs.Seek((long)block * 4, SeekOrigin.Begin);
            fs.Write(BitConverter.GetBytes(next), 0, 4);
            fs.Close();
        }
    }
}
