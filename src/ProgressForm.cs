/*
 * Exports one stored file. StartExport takes the record and Form1's export file name and starts
 * the background worker. DoWork walks the record's block chain, decrypting each block and writing
 * it out until the original length is written. Progress reaches the bar through ReportProgress,
 * and the Cancel button asks the worker to stop. RunWorkerCompleted sets DialogResult from
 * m_Succeeded. The shared fields and the worker are protected so that addprogress can override
 * DoWork and reuse the same completion path.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    // Progress of an export: decrypts a file's chain of blocks into Form1's export file in the background.
    // The dialog closes itself when the work ends: OK when all of it was done, else Cancel.
    public class ProgressForm : Form
    {
        protected Form1 m_Form;
        protected AbFileRecord m_Record;
        protected bool m_Succeeded = false;
        private String m_FileName;

        private System.ComponentModel.IContainer components = null;
        private ProgressBar progressBar1;
        private Button cancelButton;
        protected BackgroundWorker backgroundWorker1;

        public ProgressForm(Form1 form)
        {
            m_Form = form;
            InitializeComponent();
        }

        public void StartExport(AbFileRecord record)
        {
            m_Record = record;
            m_FileName = m_Form.GetExportFileName();
            AbDebug.Print("exporting " + record.GetFileName() + " to " + m_FileName);
            backgroundWorker1.RunWorkerAsync();
        }

        protected virtual void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            AbBlockMap map = m_Form.GetBlockMap();
            AbEncryptEngine engine = m_Form.GetEncryptEngine();
            // FileMode.Create empties an existing file of that name before writing.
            FileStream fs = new FileStream(m_FileName, FileMode.Create);
            long left = m_Record.GetOrigLength();
            int block = m_Record.GetFirstBlock();

            try
            {
                // The loop is bounded by the original length and not by the chain's end, because
                // the last block also holds fill bytes past that length.
                while (left > 0)
                {
                    if (backgroundWorker1.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    byte[] plain = engine.Decrypt(map.ReadBlock(block));
                    // the last block holds less than a whole block.
                    int len = left < plain.Length ? (int)left : plain.Length;
                    fs.Write(plain, 0, len);
                    // For example, a 150000-byte file takes 65536, then 65536, then 18928 bytes
                    // from three blocks.
                    left -= len;
                    block = map.GetNextBlock(block);
                    // Progress rises as left falls. For the 150000-byte file, left = 84464 gives
                    // 100 - 56 = 44, then left = 18928 gives 88, then left = 0 gives 100.
                    backgroundWorker1.ReportProgress((int)(100 - left * 100 / m_Record.GetOrigLength()));
                }
                // This is reached only when the loop runs out. A cancel returns before it and an
                // exception skips it, so either leaves m_Succeeded false.
                m_Succeeded = true;
            }
            finally
            {
                fs.Close();
                // left > 0 means the export was cancelled or failed, so the partial file is
                // deleted. A zero-length record never enters the loop and keeps an empty file.
                if (left > 0)
                {
                    File.Delete(m_FileName);
                }
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Percentages run from 0 to 100, which matches the bar's default range.
            progressBar1.Value = e.ProgressPercentage;
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in DoWork arrives here as e.Error. It is only logged, and
            // m_Succeeded stays false, so the dialog ends with Cancel.
            if (e.Error != null)
            {
                AbDebug.Print(this.Text + " error: " + e.Error.Message);
            }
            AbDebug.Print(this.Text + " done, succeeded: " + m_Succeeded);
            this.DialogResult = m_Succeeded ? DialogResult.OK : DialogResult.Cancel;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            AbDebug.Print(this.Text + " cancelled.");
            // CancelAsync only sets CancellationPending. The worker sees it at the top of its next
            // pass, so the block in hand is finished first.
            backgroundWorker1.CancelAsync();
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
            this.progressBar1 = new ProgressBar();
            this.cancelButton = new Button();
            this.backgroundWorker1 = new BackgroundWorker();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(360, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(297, 45);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 80);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ProgressForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Exporting file";
            this.ResumeLayout(false);
        }
    }
}
