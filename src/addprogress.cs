/*
 * Adds a file to the block store. StartAdd opens the source and starts the inherited worker. The
 * overriding DoWork reads the source one block at a time, allocates a block chained after the
 * previous one, and encrypts and writes the zero-filled block. The record gets its first block on
 * the first pass and its encrypted length after each block. Progress, cancelling and the closing
 * DialogResult come from ProgressForm.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    // Progress of an add: encrypts a file into new blocks of the block store in the background.
    public class addprogress : ProgressForm
    {
        /// <summary>
        /// m_Source is opened in StartAdd and closed in DoWork's finally, whether the loop ends, is
        /// cancelled or throws.
        /// </summary>
        private FileStream m_Source;

        public addprogress(Form1 form) : base(form)
        {
        }

        // open the file and start encrypting it. false when it can't be read.
        public bool StartAdd(AbFileRecord record)
        {
            try
            {
                m_Source = File.OpenRead(record.GetOrigPath());
            }
            catch (Exception ex)
            {
                AbDebug.Print("can't open " + record.GetOrigPath() + ": " + ex.Message);
                return false;
            }
            // m_Record is set and the worker started only after the open succeeds.
            m_Record = record;
            AbDebug.Print("adding file " + record.GetOrigPath() + ", " + record.GetOrigLength() + " bytes.");
            backgroundWorker1.RunWorkerAsync();
            return true;
        }

        // true only when every block of the file was written.
        public bool IsSucceeded()
        {
            return m_Succeeded;
        }

        protected override void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            AbBlockMap map = m_Form.GetBlockMap();
            AbEncryptEngine engine = m_Form.GetEncryptEngine();
            byte[] plain = new byte[AbBlockMap.BlockSize];
            long done = 0;
            int encrypted_length = 0;
            // block starts at -1, so the first AllocBlock chains the new block after nothing.
            int block = -1;
            int len = 0;
            int n;

            try
            {
                while (done < m_Record.GetOrigLength())
                {
                    if (backgroundWorker1.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // the last block is filled up with zero.
                    Array.Clear(plain, 0, plain.Length);
                    len = 0;
                    // Read may return fewer bytes than asked, so reading repeats until the block
                    // is full or Read returns 0 at the end of the source.
                    while (len < plain.Length && (n = m_Source.Read(plain, len, plain.Length - len)) > 0)
                    {
                        len += n;
                    }
                    if (len == 0)
                    {
                        // The source ended before its recorded length, so the return leaves
                        // m_Succeeded false.
                        return;
                    }
                    block = map.AllocBlock(block);
                    // Only the first allocated block is stored as the record's start; later blocks
                    // are reached through the chain.
                    if (m_Record.GetFirstBlock() == -1)
                    {
                        m_Record.SetFirstBlock(block);
                    }
                    map.WriteBlock(block, engine.Encrypt(plain));
                    // Each block adds 16 + 65536 = 65552 stored bytes, so a 150000-byte file takes
                    // three blocks and ends at 196656.
                    encrypted_length += AbBlockMap.StoredBlockSize;
                    m_Record.SetEncryptedLength(encrypted_length);
                    done += len;
                    // For 150000 bytes, progress goes 43, 87, 100 as done reaches 65536, 131072
                    // and 150000.
                    backgroundWorker1.ReportProgress((int)(done * 100 / m_Record.GetOrigLength()));
                }
                m_Succeeded = true;
            }
            finally
            {
                m_Source.Close();
            }
        }
    }
}
