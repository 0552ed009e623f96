/*
 * Holds the details of one file: its name, original path, original byte length, encrypted length
 * and a first block index, plus a TreeNode whose label follows the file name.
 */
using System.Windows.Forms;
using System.IO;

namespace WindowsFormsApplication1
{
    public class AbFileRecord
    {
        private TreeNode treenode;
        private string filename;
        private string orig_path;
        private long orig_length;
        private int encrypted_length;

        private int first_block = -1;

        /// <summary>
        /// Leaves name and path null, both lengths zero and the node label empty until the setters
        /// fill them in.
        /// </summary>
        public AbFileRecord()
        {
            this.treenode = new TreeNode();
        }

        /// <summary>
        /// Reads the length from disk, so the path must name an existing file or FileInfo.Length
        /// throws.
        /// </summary>
        public AbFileRecord(string path)
        {
            orig_path = path;
            FileInfo curFile = new FileInfo(path);
            orig_length = curFile.Length;
            filename = Path.GetFileName(path);
            treenode = new TreeNode();
            treenode.Text = filename;
        }

        public long GetOrigLength()
        {
            return orig_length;
        }
        
        /// <summary>
        /// Takes an int, so lengths above int.MaxValue cannot be stored through this setter.
        /// </summary>
        public void SetOrigLength(int len)
        {
            orig_length = len;
        }

        public int GetEncryptedLength()
        {
            return encrypted_length;
        }

        public void SetEncryptedLength(int len)
        {
            encrypted_length = len;
        }

        /// <summary>
        /// Updates the node label too, so the tree shows the new name.
        /// </summary>
        public void SetFilename(string name)
        {
            filename = name;
            treenode.Text = filename;
        }

        public void SetOrigPath(string path)
        {
            orig_path = path;
        }

        public string GetFileName()
        {
            return filename;
        }

        public TreeNode GetTreeNode()
        {
            return treenode;
        }

        public string GetOrigPath()
        {
            return orig_path;
        }

        public int GetFirstBlock()
        {
            return first_block;
        }

        public void SetFirstBlock(int number)
        {
            first_block = number;
        }
    }
}
