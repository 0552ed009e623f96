/*
 * Main window that keeps a list of stored files, each a name, an original length and a first block
 * number, and shows it as a flat TreeView filtered by the search box. Startup prepares keys and a
 * password, runs a login dialog, loads the list from saved_file.dat and builds the view. Add,
 * export, play and delete handlers hand records to the addprogress/ProgressForm dialogs or to the
 * shared AbBlockMap, then rewrite the list file. g_matched_list always mirrors treeView1.Nodes
 * index for index, and g_current_index points into it, so every selection-based action relies on
 * refresh_treeview keeping the two in step.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace WindowsFormsApplication1
{
    public class Form1 : Form
    {
        /// <summary>
        /// Built from the working directory when the type is first used, so later changes of the
        /// current directory do not move the list file.
        /// </summary>
        private static String g_filelist_name = System.IO.Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "saved_file.dat";
        /// <summary>
        /// Staging file for serialize_file_list; if it still exists at startup, read_file_list
        /// treats it as the newest copy of the list.
        /// </summary>
        private static String g_filelist_bak = g_filelist_name + ".bak";
        // the current selected item in tree_view.
        private System.Collections.ArrayList g_recordlist;
        /// <summary>
        /// Last node reported by AfterSelect, or null when nothing is selected.
        /// </summary>
        private TreeNode g_current_node;
        /// <summary>
        /// Index into g_matched_list (not g_recordlist) of the selected node; -1 means no selection
        /// and makes export and play return early.
        /// </summary>
        private int g_current_index = -1;
        /// <summary>
        /// Records currently shown, in the same order as treeView1.Nodes, rebuilt on every
        /// refresh_treeview.
        /// </summary>
        private System.Collections.ArrayList g_matched_list;


        /// <summary>
        /// Target path of the next export; handlers set it before creating a ProgressForm with this
        /// form, and GetExportFileName returns it.
        /// </summary>
        private String g_save_filename;
        public AbBlockMap g_block_map;
        private AbEncryptEngine g_EncryptEngine;

        // length of file name. in byte.
        private int m_FileNameLen = 2 * 256;
        // length of file length information. in byte.
        private int m_FileLenLen = 4;
        // length of the block number. in byte.
        private int m_FileFirstBlockLen = 4;
        //  the launching dir.
        private static String m_LaunchingDir = System.IO.Directory.GetCurrentDirectory();

        private System.ComponentModel.IContainer components = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem quitToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem addNewFileToolStripMenuItem;
        private ToolStripMenuItem exportFileToolStripMenuItem;
        private ToolStripMenuItem enableDebugToolStripMenuItem;
        private ToolStripMenuItem changePasswordToolStripMenuItem;
        private Label label1;
        private TextBox search_box;
        private TreeView treeView1;
        private ToolStripMenuItem enterRegistrationInfoToolStripMenuItem;
        private ToolStripMenuItem exportAllFilesToADirectoryToolStripMenuItem;
        private ToolStripMenuItem deleteAllToolStripMenuItem;
        private ToolStripMenuItem someFilesCantPlayToolStripMenuItem;

        public Form1()
        {
            InitializeComponent();
        }

        // return the launching dir. same as the "folder" variable in cstring
        public static String GetLaunchingDir()
        {
            // Appends a separator so callers can concatenate a file name directly, e.g. the temp
            // folder and the player path in treeView1_DoubleClick.
            return m_LaunchingDir + Path.DirectorySeparatorChar;
        }

        public String GetExportFileName()
        {
            return g_save_filename;
        }

        public AbEncryptEngine GetEncryptEngine()
        {
            return g_EncryptEngine;
        }

        public AbBlockMap GetBlockMap()
        {
            return g_block_map;
        }


        /// <summary>
        /// Startup order matters: temp cleanup, first-run key generation when key.dat is missing,
        /// password creation when password.dat is missing, then login; cancelling either dialog
        /// exits before any list is created. Only after login are the record lists, block map and
        /// engine built and the saved list loaded.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            g_EncryptEngine = new AbEncryptEngine();

            // clear the tmp dir
            TempManager.RemoveTempFiles();

            // is the first time we run the program.
            if (false == File.Exists("key.dat"))
            {
                g_EncryptEngine.GenerateKeys();
                MessageBox.Show("Key generated!!");
            }

            // if the password file does not exist, promote to change password.
            if (false == File.Exists("password.dat"))
            {
                ChangePassword cp = new ChangePassword();
                DialogResult ret = cp.ShowDialog();
                if (ret == DialogResult.Cancel)
                {
                    Application.Exit();
                    return;
                }
                cp.Dispose();
            }


            // let's login first.
            Login login = new Login();
            DialogResult login_ret = login.ShowDialog();
            if (login_ret != DialogResult.OK)
            {
                Application.Exit();
                return;
            }
            login.Dispose();


            g_recordlist = new System.Collections.ArrayList();
            g_matched_list = new System.Collections.ArrayList();
            g_block_map = new AbBlockMap();
            g_EncryptEngine = new AbEncryptEngine();

            // Adding and exporting depend on a key, so both menu items follow HasKey on the engine
            // created just above.
            if (g_EncryptEngine.HasKey() == true)
            {
                exportFileToolStripMenuItem.Enabled = true;
                addNewFileToolStripMenuItem.Enabled = true;
            }
            else
            {
                exportFileToolStripMenuItem.Enabled = false;
                addNewFileToolStripMenuItem.Enabled = false;
            }

            if (AbDebug.EnableDebug == true)
            {
                enableDebugToolStripMenuItem.Text = "Disable debug";
            }
            else
            {
                enableDebugToolStripMenuItem.Text = "Enable debug";
            }
            // Reading must come before refresh_treeview, which builds the view from g_recordlist.
            this.read_file_list();
            refresh_treeview();
        }


        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
          
        }

        // Quit
        private void quitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        // About dialog box
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutForm about_form = new AboutForm();
            about_form.ShowDialog();
        }

        private void splitContainer1_Panel2_Paint(object sender, PaintEventArgs e)
        {
            
        }

        // delete
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode current_node = treeView1.SelectedNode;

                if (current_node != null)
                {
                    // Works only because g_matched_list matches treeView1.Nodes by index; the
                    // record is dropped from the full list and its blocks are released in the
                    // block map starting at its first block.
                    AbFileRecord r = (AbFileRecord)g_matched_list[treeView1.Nodes.IndexOf(current_node)];
                    g_recordlist.Remove(r);
                    g_block_map.DeleteFileFromBlock(r.GetFirstBlock());
                }
                else
                {
                    g_current_node = null;
                    g_current_index = -1;
                }
            }
            catch (NullReferenceException)
            {
                AbDebug.Print("No node selected.");
            }
            // The view is rebuilt before saving so g_matched_list no longer holds the removed
            // record; the save then rewrites saved_file.dat without it.
            refresh_treeview();
            serialize_file_list();
            // With no records left the data file is cut to zero length through the block map.
            if (g_recordlist.Count == 0)
            {
                AbDebug.Print("all the content is deleted, so we trim the data file to 0 length.");
                g_block_map.TrimData();
            }


        }

        // Refresh treeview which is right in the left of the whole window.
        private void refresh_treeview()
        {
            // Rebuilds both the node list and g_matched_list from g_recordlist, keeping only
            // records whose node text contains the search text.
            String regex = this.search_box.Text;
            bool match_name = false;
            System.Text.RegularExpressions.Regex search_regex = null;
            regex = regex.Trim();
            if (regex.Length == 0)
            {
                match_name = false;
            }
            else
            {
                match_name = true;
                // Wildcard and escape characters are removed and the rest escaped, so the search
                // is a plain case-insensitive substring test; for example "a*b" becomes "ab" and
                // matches "CAB.avi".
                regex = regex.Replace("*", "");
                regex = regex.Replace("\\", "");
                regex = regex.Replace("?", "");
                regex = regex.Replace("+", "");
                search_regex = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(regex), RegexOptions.IgnoreCase);
            }

            // BeginUpdate/EndUpdate bracket the rebuild so the control does not redraw for each
            // added node.
            treeView1.BeginUpdate();
            treeView1.Nodes.Clear();
            g_matched_list.Clear();
            // Any old index is invalid after Clear; selecting the first node below lets
            // AfterSelect set it again, and with no matches it stays -1.
            g_current_index = -1;
            foreach (AbFileRecord r in g_recordlist)
            {
                if (match_name == false)
                {
                    treeView1.Nodes.Add(r.GetTreeNode());
                    g_matched_list.Add(r);
                }
                else
                {
                    if (search_regex.IsMatch(r.GetTreeNode().Text))
                    {
                        treeView1.Nodes.Add(r.GetTreeNode());
                        g_matched_list.Add(r);
                    }
                }
            }

            if (treeView1.Nodes.Count > 0)
            {
                // Refreshing always moves the selection to the first shown record, whatever was
                // selected before.
                treeView1.SelectedNode = treeView1.Nodes[0];
            }
            treeView1.EndUpdate();
        }

        // add new file. Add new record, re-organize the map.
        private void addNewFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RegisterManager.CheckRegStatus();

            DialogResult ret;
            OpenFileDialog f = new OpenFileDialog();
            f.FileName = "";
            f.Title = "Choose a file to add:";
            f.Filter = "All type files|*.*";

            ret = f.ShowDialog();
            if (ret == DialogResult.OK)
            {
                // real work
                if (File.Exists(f.FileName))
                {
                    addprogress ep = new addprogress(this);
                    ep.Text = "Adding file: " + f.FileName;
                    AbFileRecord t;
                    t = new AbFileRecord(f.FileName);

                    // A false return means the add never started, so nothing was written and there
                    // is nothing to undo.
                    if (ep.StartAdd(t) == false)
                    {
                        AbDebug.Print("Add failed.");
                        ep.Dispose();
                        return;
                    }
                    ret = ep.ShowDialog();

                    // Only a completed add puts the record in the list and saves it; a failed one
                    // frees whatever blocks were taken from the record's first block.
                    if (ep.IsSucceeded())
                    {
                        addFileRecord(t);
                        serialize_file_list();
                    }
                    else
                    {
                        AbDebug.Print("the add is not succeeded.");
                        g_block_map.DeleteFileFromBlock(t.GetFirstBlock());
                    }
                    ep.Dispose();
                }
                else
                {
                    MessageBox.Show("File not exist!", "Open file error");
                }

            }

        }

        /// <summary>
        /// Always returns true; the new record goes to the end of g_recordlist and the view is
        /// rebuilt, which resets the selection to the first node.
        /// </summary>
        private bool addFileRecord(AbFileRecord record)
        {
            g_recordlist.Add(record);
            refresh_treeview();
            return true;
        }

        private void search_box_TextChanged(object sender, EventArgs e)
        {
            refresh_treeview();
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                TreeNode current_node = treeView1.SelectedNode;
                if (current_node != null)
                {
                    // Position among the top-level nodes, which is the same as the position in
                    // g_matched_list.
                    int index = treeView1.Nodes.IndexOf(current_node);
                    g_current_node = current_node;
                    g_current_index = index;
                    AbDebug.Print("current index is " + index);
                }
                else
                {
                    g_current_node = null;
                    g_current_index = -1;
                }
            }
            catch (NullReferenceException)
            {

            }
            display_file_summary();
        }

        /// <summary>
        /// Only logs the current index and match count to the debug output.
        /// </summary>
        private void display_file_summary()
        {
            AbDebug.Print("display_file_summary g_current_index = " + g_current_index + " and the count is " + g_matched_list.Count);
        }

        // serialize whole list into "saved_file.dat"
        public void serialize_file_list()
        {
            // g_recordlist stays null when Form1_Load returns before creating it, so the save on
            // close writes nothing and leaves saved_file.dat untouched.
            if (g_recordlist == null)
            {
                AbDebug.Print("in g_recordlist == null");
                return;
            }

            // Each record is a fixed 520 bytes: 512 for the UTF-8 name padded with zeros, 4 for
            // the original length and 4 for the first block; three records give 1560 bytes.
            FileStream fs = File.Open(g_filelist_bak, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            byte[] temp_filename;
            byte[] temp_filelen = new byte[m_FileLenLen];
            byte[] temp_fileblock = new byte[m_FileFirstBlockLen];

            foreach (AbFileRecord record in g_recordlist)
            {
                AbDebug.Print("writing file record: " + record.GetFileName());
                // A fresh buffer per record keeps the zero padding so a shorter name does not
                // inherit bytes of the previous one.
                temp_filename = new byte[m_FileNameLen];
                UTF8Encoding utf = new UTF8Encoding();
                byte[] utf8_str;
                utf8_str = utf.GetBytes(record.GetFileName());
                // Names longer than 512 UTF-8 bytes are cut at 512.
                Buffer.BlockCopy(utf8_str, 0, temp_filename, 0, utf8_str.Length > m_FileNameLen ? m_FileNameLen : utf8_str.Length);
                
                // write filename
                bw.Write(temp_filename);
                
                // filelength
                utf8_str = BitConverter.GetBytes(record.GetOrigLength());
                // Only the first m_FileLenLen bytes of the BitConverter output are stored, in the
                // machine's byte order.
                Buffer.BlockCopy(utf8_str, 0, temp_filelen, 0, m_FileLenLen);
                bw.Write(temp_filelen);
                // block number
                utf8_str = BitConverter.GetBytes(record.GetFirstBlock());
                Buffer.BlockCopy(utf8_str, 0, temp_fileblock, 0, m_FileFirstBlockLen);
                bw.Write(temp_fileblock);
            }
            bw.Close();
            fs.Close();

            
            // The list is written to the .bak file first and only then copied over saved_file.dat;
            // read_file_list recovers from a leftover .bak.
            File.Copy(g_filelist_bak, g_filelist_name, true);
            File.Delete(g_filelist_bak);
        }

        // read whole list from "saved_file.dat"
        private void read_file_list()
        {
            // A .bak left behind by an interrupted save replaces the main list before it is read.
            if (File.Exists(g_filelist_bak))
            {
                File.Copy(g_filelist_bak, g_filelist_name, true);
                File.Delete(g_filelist_bak);
            }

            // OpenOrCreate gives an empty file on first run, so the loop below adds no records.
            FileStream fs = File.Open(g_filelist_name, FileMode.OpenOrCreate);
            BinaryReader br = new BinaryReader(fs);

            AbFileRecord r;
            byte[] temp_filename = new byte[m_FileNameLen];
            byte[] temp_filelen = new byte[m_FileLenLen];
            byte[] temp_fileblock = new byte[m_FileFirstBlockLen];

            UTF8Encoding utf = new UTF8Encoding();

            try
            {

                // Ends only through the catch: at end of stream ReadBytes returns short arrays,
                // BitConverter.ToInt32 then throws, and the partial record is never added.
                while (true)
                {
                    r = new AbFileRecord();
                    temp_filename = br.ReadBytes(m_FileNameLen);
                    temp_filelen = br.ReadBytes(m_FileLenLen);
                    temp_fileblock = br.ReadBytes(m_FileFirstBlockLen);
                    // Zero padding from serialize_file_list is stripped to recover the stored
                    // name.
                    r.SetFilename(utf.GetString(temp_filename).Replace("\0", "")); 
                    r.SetFirstBlock(BitConverter.ToInt32(temp_fileblock, 0));
                    r.SetOrigLength(BitConverter.ToInt32(temp_filelen, 0));
                    AbDebug.Print("adding file " + r.GetFileName());
                    g_recordlist.Add(r);
                }
            }
            catch (Exception)
            {
                AbDebug.Print("end of file.");
            }

            br.Close();
            fs.Close();
        }


        /// <summary>
        /// Throws from the ArrayList when g_current_index is -1 or past the end of g_matched_list.
        /// </summary>
        public AbFileRecord GetCurrentRecord()
        {
            return (AbFileRecord)g_matched_list[g_current_index];
        }

        private void exportFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RegisterManager.CheckRegStatus();

            if (g_current_index == -1)
            {
                return;
            }
            DialogResult ret;
            String filename;
            SaveFileDialog sfd = new SaveFileDialog();
            // The dialog starts with the stored name of the selected record.
            sfd.FileName = ((AbFileRecord)g_matched_list[g_current_index]).GetFileName();
            sfd.Title = "Exporting a file";
            sfd.Filter = "All type files|*.*";


            ret = sfd.ShowDialog();
            if (ret == DialogResult.OK)
            {
                
                filename = sfd.FileName;
                // Kept in the field because the export dialog has no file name parameter.
                g_save_filename = filename;
            }
            else
            {
                return;
            }

            ProgressForm ep = new ProgressForm(this);
            ep.Text = "Exporting file: " + filename;
            // The export runs for the record at the selected index in g_matched_list.
            ep.StartExport((AbFileRecord)g_matched_list[g_current_index]);
            ret = ep.ShowDialog();
            ep.Dispose();
        }

        private void generateKeyPairToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        // Play the file.
        // Export a temporary copy, open it with the bundled player and hide this window until the player exits.
        private void treeView1_DoubleClick(object sender, EventArgs e)
        {
            if (g_current_index == -1)
            {
                return;
            }

            // The temporary copy goes under the temp folder of the launching directory, named
            // after the record's stored name with any zeros and surrounding spaces removed.
            g_save_filename = GetLaunchingDir() + "temp" + Path.DirectorySeparatorChar + ((AbFileRecord)g_matched_list[g_current_index]).GetFileName().Replace("\0", "").Trim();

            DialogResult ret;
            ProgressForm ep = new ProgressForm(this);
            ep.Text = "Exporting file: " + g_save_filename;
            ep.StartExport((AbFileRecord)g_matched_list[g_current_index]);
            ret = ep.ShowDialog();
            ep.Dispose();
            // A cancelled export leaves a partial file, which is deleted before returning.
            if (ret == DialogResult.Cancel)
            {
                File.Delete(g_save_filename);
                return;
            }

            try
            {
                System.Diagnostics.Process p = new Process();
                // Quotes keep paths with spaces as one argument.
                p.StartInfo.Arguments = "\"" + g_save_filename + "\"";
                p.StartInfo.FileName = GetLaunchingDir() + "mplayerc.exe";
                p.Start();
                // The window stays hidden until the player process exits, so the temporary copy is
                // not removed while in use.
                this.Hide();
                p.WaitForExit();
                this.Show();
            }
            catch (Exception)
            {
                // Any failure to start the player shows this message, and the finally block still
                // removes the temporary copy.
                MessageBox.Show("Can't find the file.");
                AbDebug.Print("can't find the file: " + System.IO.Directory.GetCurrentDirectory() + "\\mplayerc.exe");
            }
            finally
            {
                File.Delete(g_save_filename);
            }

        }

        private void enableDebugToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles the shared debug flag and keeps the menu text in step with it, as Form1_Load
            // does at startup.
            AbDebug.EnableDebug = !AbDebug.EnableDebug;
            if (AbDebug.EnableDebug == true)
            {
                enableDebugToolStripMenuItem.Text = "Disable debug";
            }
            else
            {
                enableDebugToolStripMenuItem.Text = "Enable debug";
            }
            AbDebug.Print("enable debug status now: " + AbDebug.EnableDebug);
        }

        private void changePasswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangePassword cp = new ChangePassword();
            cp.ShowDialog();
            cp.Dispose();
        }

        /// <summary>
        /// Saves the list on every close, including after a failed login, where the null check in
        /// serialize_file_list stops it.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            serialize_file_list();
        }

        private void acToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.ShowDialog();
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        // DRAG/DROP operation for TREEVIEW.
        private void treeView1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted; other data gets no drop effect.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                e.Effect = DragDropEffects.All;
            }
        }

        private void treeView1_DragDrop(object sender, DragEventArgs e)
        {
            RegisterManager.CheckRegStatus();
            // Each dropped path is added in turn with the same progress flow as the Add new file
            // menu.
            String[] data = (String[])e.Data.GetData(DataFormats.FileDrop);
            foreach (String filename in data)
            {
                if (File.Exists(filename))
                {

                    addprogress ep = new addprogress(this);
                    ep.Text = "Adding file: " + System.IO.Path.GetFileName(filename);
                    AbFileRecord t;
                    t = new AbFileRecord(filename);

                    if (ep.StartAdd(t) == false)
                    {
                        AbDebug.Print("Add failed.");
                        ep.Dispose();
                        // A failed start stops the whole drop, so the remaining paths are not
                        // tried.
                        break;
                    }
                    ep.ShowDialog();

                    if (ep.IsSucceeded())
                    {
                        addFileRecord(t);
                        serialize_file_list();
                    }
                    else
                    {
                        AbDebug.Print("the add is not succeeded.");
                        g_block_map.DeleteFileFromBlock(t.GetFirstBlock());
                    }
                    ep.Dispose();
                }
                else
                {
                    // File.Exists is false for directories, so a dropped folder lands here.
                    MessageBox.Show("File not exist or the file is a directory", "Open file error");
                }
            }
        }

        private void enterRegistrationInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Registration r = new Registration();
            r.ShowDialog();
            r.Dispose();
        }

        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Exports every stored record, not just the filtered ones, into the chosen folder one at a
        /// time.
        /// </summary>
        private void exportAllFilesToADirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult ret;
            FolderBrowserDialog fbd = new FolderBrowserDialog();

            ret = fbd.ShowDialog();
            if (ret == DialogResult.OK)
            {
                AbDebug.Print("open directory: " + fbd.SelectedPath);
                if (System.IO.Directory.Exists(fbd.SelectedPath))
                {
                    int i;
                    for (i = 0; i < g_recordlist.Count; i++)
                    {
                        // The name is reset from the record for each file, so g_save_filename
                        // holds the current export target.
                        g_save_filename = fbd.SelectedPath + Path.DirectorySeparatorChar + ((AbFileRecord)g_recordlist[i]).GetFileName().Replace("\0", "").Trim();
                        // prevent from override.
                        if (System.IO.File.Exists(g_save_filename))
                        {
                            // An existing file gets "_1" appended, e.g. "clip.avi" becomes
                            // "clip.avi_1".
                            g_save_filename = g_save_filename + "_1";
                        }

                        ProgressForm ep = new ProgressForm(this);
                        ep.Text = "Exporting file: " + g_save_filename;
                        ep.StartExport((AbFileRecord)g_recordlist[i]);
                        ret = ep.ShowDialog();
                        ep.Dispose();

                        // Cancelling one export deletes its partial file and ends the whole loop.
                        if (ret == DialogResult.Cancel)
                        {
                            File.Delete(g_save_filename);
                            return;
                        }
                    }

                }
                else
                {
                    MessageBox.Show("Path not existed");
                }
            }
        }

        private void deleteAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Two Yes answers are needed, and No is the default button in both dialogs.
            DialogResult ret = MessageBox.Show("Are you sure you want to delete all the encrypted files?",
                "Confirm delete",MessageBoxButtons.YesNo, MessageBoxIcon.Warning,MessageBoxDefaultButton.Button2);
            if (ret == DialogResult.Yes)
            {

                ret = MessageBox.Show("Are you sure you want to delete all the encrypted files?",
                    "Double confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                if (ret == DialogResult.Yes)
                {
                    // Each record's blocks are released before the list is cleared.
                    for (int i = 0; i < g_recordlist.Count; i++)
                    {
                        AbFileRecord r = (AbFileRecord)g_recordlist[i];
                        g_block_map.DeleteFileFromBlock(r.GetFirstBlock());

                    }

                    // After Clear the count is zero, so the data file is always trimmed.
                    g_recordlist.Clear();
                    if (g_recordlist.Count == 0)
                    {
                        AbDebug.Print("all the content is deleted, so we trim the data file to 0 length.");
                        g_block_map.TrimData();
                    }

                    refresh_treeview();
                    serialize_file_list();
                }
            }
        }

        private void someFilesCantPlayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Cantplay cp = new Cantplay();
            cp.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the menus, search box and tree view, and wires their events to the handlers
        /// above, including Load and FormClosed.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.quitToolStripMenuItem = new ToolStripMenuItem();
            this.editToolStripMenuItem = new ToolStripMenuItem();
            this.deleteToolStripMenuItem = new ToolStripMenuItem();
            this.addNewFileToolStripMenuItem = new ToolStripMenuItem();
            this.exportFileToolStripMenuItem = new ToolStripMenuItem();
            this.changePasswordToolStripMenuItem = new ToolStripMenuItem();
            this.exportAllFilesToADirectoryToolStripMenuItem = new ToolStripMenuItem();
            this.deleteAllToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.enableDebugToolStripMenuItem = new ToolStripMenuItem();
            this.enterRegistrationInfoToolStripMenuItem = new ToolStripMenuItem();
            this.label1 = new Label();
            this.search_box = new TextBox();
            this.treeView1 = new TreeView();
            this.someFilesCantPlayToolStripMenuItem = new ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
                this.fileToolStripMenuItem,
                this.editToolStripMenuItem,
                this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(436, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.quitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // quitToolStripMenuItem
            // 
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new System.Drawing.Size(97, 22);
            this.quitToolStripMenuItem.Text = "Quit";
            this.quitToolStripMenuItem.Click += new EventHandler(this.quitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.deleteToolStripMenuItem,
                this.addNewFileToolStripMenuItem,
                this.exportFileToolStripMenuItem,
                this.changePasswordToolStripMenuItem,
                this.exportAllFilesToADirectoryToolStripMenuItem,
                this.deleteAllToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "&Edit";
            this.editToolStripMenuItem.Click += new EventHandler(this.editToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // addNewFileToolStripMenuItem
            // 
            this.addNewFileToolStripMenuItem.Name = "addNewFileToolStripMenuItem";
            this.addNewFileToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.addNewFileToolStripMenuItem.Text = "Add new file";
            this.addNewFileToolStripMenuItem.Click += new EventHandler(this.addNewFileToolStripMenuItem_Click);
            // 
            // exportFileToolStripMenuItem
            // 
            this.exportFileToolStripMenuItem.Name = "exportFileToolStripMenuItem";
            this.exportFileToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.exportFileToolStripMenuItem.Text = "Export file";
            this.exportFileToolStripMenuItem.Click += new EventHandler(this.exportFileToolStripMenuItem_Click);
            // 
            // changePasswordToolStripMenuItem
            // 
            this.changePasswordToolStripMenuItem.Name = "changePasswordToolStripMenuItem";
            this.changePasswordToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.changePasswordToolStripMenuItem.Text = "Change Password";
            this.changePasswordToolStripMenuItem.Click += new EventHandler(this.changePasswordToolStripMenuItem_Click);
            // 
            // exportAllFilesToADirectoryToolStripMenuItem
            // 
            this.exportAllFilesToADirectoryToolStripMenuItem.Name = "exportAllFilesToADirectoryToolStripMenuItem";
            this.exportAllFilesToADirectoryToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.exportAllFilesToADirectoryToolStripMenuItem.Text = "Export all files to a directory";
            this.exportAllFilesToADirectoryToolStripMenuItem.Click += new EventHandler(this.exportAllFilesToADirectoryToolStripMenuItem_Click);
            // 
            // deleteAllToolStripMenuItem
            // 
            this.deleteAllToolStripMenuItem.Name = "deleteAllToolStripMenuItem";
            this.deleteAllToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.deleteAllToolStripMenuItem.Text = "[WARNING!!] Delete All";
            this.deleteAllToolStripMenuItem.Click += new EventHandler(this.deleteAllToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.aboutToolStripMenuItem,
                this.enableDebugToolStripMenuItem,
                this.enterRegistrationInfoToolStripMenuItem,
                this.someFilesCantPlayToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // enableDebugToolStripMenuItem
            // 
            this.enableDebugToolStripMenuItem.Name = "enableDebugToolStripMenuItem";
            this.enableDebugToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.enableDebugToolStripMenuItem.Text = "Enable Debug";
            this.enableDebugToolStripMenuItem.Click += new EventHandler(this.enableDebugToolStripMenuItem_Click);
            // 
            // enterRegistrationInfoToolStripMenuItem
            // 
            this.enterRegistrationInfoToolStripMenuItem.Name = "enterRegistrationInfoToolStripMenuItem";
            this.enterRegistrationInfoToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.enterRegistrationInfoToolStripMenuItem.Text = "Enter registration info";
            this.enterRegistrationInfoToolStripMenuItem.Click += new EventHandler(this.enterRegistrationInfoToolStripMenuItem_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(-3, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Search File:";
            // 
            // search_box
            // 
            this.search_box.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.search_box.Location = new System.Drawing.Point(96, 24);
            this.search_box.Name = "search_box";
            this.search_box.Size = new System.Drawing.Size(340, 20);
            this.search_box.TabIndex = 4;
            this.search_box.TextChanged += new EventHandler(this.search_box_TextChanged);
            // 
            // treeView1
            // 
            this.treeView1.AllowDrop = true;
            this.treeView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.treeView1.Location = new System.Drawing.Point(0, 47);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(436, 467);
            this.treeView1.TabIndex = 3;
            this.treeView1.DoubleClick += new EventHandler(this.treeView1_DoubleClick);
            this.treeView1.DragDrop += new DragEventHandler(this.treeView1_DragDrop);
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.DragEnter += new DragEventHandler(this.treeView1_DragEnter);
            // 
            // someFilesCantPlayToolStripMenuItem
            // 
            this.someFilesCantPlayToolStripMenuItem.Name = "someFilesCantPlayToolStripMenuItem";
            this.someFilesCantPlayToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.someFilesCantPlayToolStripMenuItem.Text = "Some files can't play?";
            this.someFilesCantPlayToolStripMenuItem.Click += new EventHandler(this.someFilesCantPlayToolStripMenuItem_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(436, 518);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.search_box);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "Media File Security";
            this.Load += new EventHandler(this.Form1_Load);
            this.FormClosed += new FormClosedEventHandler(this.Form1_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }


}
