using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    // Runs a test on the UI thread in the test working folder, and answers the modal dialogs that the
    // program opens, in the order they were given, as a user would.
    public class Ui
    {
        public static readonly String Dir = Path.Combine(Path.GetTempPath(), "security-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        private Queue<Tuple<Func<Form, bool>, Action<Form>>> m_Answers = new Queue<Tuple<Func<Form, bool>, Action<Form>>>();
        private Exception m_Error;
        private Form m_Answered;
        private static Ui s_Current = new Ui();
        private static Control s_Invoker;
        private static BlockingCollection<Action> s_Work = new BlockingCollection<Action>();

        // Mono's WinForms hands BackgroundWorker events to its first UI thread, so all tests share one.
        static Ui()
        {
            Thread t = new Thread(UiThread);
            t.IsBackground = true;
            t.Start();
        }

        // an empty working folder, as on a first start.
        public static void Clean()
        {
            if (Directory.Exists(Dir))
            {
                Directory.Delete(Dir, true);
            }
            Directory.CreateDirectory(Path.Combine(Dir, "in"));
            Directory.SetCurrentDirectory(Dir);
            AbDebug.EnableDebug = false;
        }

        public static String MakeFile(String name, int length)
        {
            byte[] data = new byte[length];
            new Random(length).NextBytes(data);
            File.WriteAllBytes(Path.Combine(Dir, "in", name), data);
            return Path.Combine(Dir, "in", name);
        }

        public static T Field<T>(Object o, String name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static void Menu(Form1 form, String item)
        {
            Field<ToolStripMenuItem>(form, item).PerformClick();
        }

        public static List<String> Listed(Form1 form)
        {
            return Field<TreeView>(form, "treeView1").Nodes.Cast<TreeNode>().Select(n => n.Text).ToList();
        }

        public static void Select(Form1 form, String name)
        {
            TreeView tv = Field<TreeView>(form, "treeView1");
            tv.SelectedNode = tv.Nodes.Cast<TreeNode>().First(n => n.Text == name);
        }

        // raise an event of the file list as the user's mouse does.
        public static void Raise(Form1 form, String on_event, EventArgs e)
        {
            typeof(Control).GetMethod(on_event, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<TreeView>(form, "treeView1"), new Object[] { e });
        }

        public static void Drop(Form1 form, params String[] paths)
        {
            DataObject data = new DataObject(DataFormats.FileDrop, paths);
            Raise(form, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
        }

        private Ui Add(Func<Form, bool> match, Action<Form> answer)
        {
            m_Answers.Enqueue(Tuple.Create(match, answer));
            return this;
        }

        public Ui On<T>(Action<T> answer) where T : Form
        {
            return Add(f => f.GetType() == typeof(T), f => answer((T)f));
        }

        // a message box that says text, answered with button.
        public Ui Message(String text, String button = "OK")
        {
            return Add(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                Assert.Contains(text, Field<String>(f, "msgbox_text"));
                Press(f, button);
            });
        }

        // the open, save or folder dialog, answered with path.
        public Ui Choose(String path)
        {
            return Add(f => f.GetType().Name == "DialogForm", f =>
            {
                TreeView folders = Find<TreeView>(f, c => true);
                if (folders != null)
                {
                    Field<FolderBrowserDialog>(folders, "parentDialog").SelectedPath = path;
                    Press(f, "OK");
                    return;
                }
                Find<ComboBox>(f, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                Press(f, Find<Button>(f, c => c.Text == "Save") != null ? "Save" : "Open");
            });
        }

        public Ui Passwords(String old_password, String new_password, String again, String button = "OK")
        {
            return On<ChangePassword>(f =>
            {
                Field<TextBox>(f, "old_box").Text = old_password;
                Field<TextBox>(f, "new_box").Text = new_password;
                Field<TextBox>(f, "again_box").Text = again;
                Press(f, button);
            });
        }

        public Ui Login(String password)
        {
            return On<Login>(f =>
            {
                Field<TextBox>(f, "password_box").Text = password;
                Press(f, "OK");
            });
        }

        // click a button once the answer is done, as a user would.
        public static void Press(Form f, String text)
        {
            Button b = Find<Button>(f, c => c.Text == text);
            f.BeginInvoke((Action)(() => b.PerformClick()));
        }

        private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = (c is T && match((T)c)) ? (T)c : Find<T>(c, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // run body on the UI thread; fail on an error, a dialog left open, or an answer left over.
        public void Run(Action body)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            s_Work.Add(() =>
            {
                s_Current = this;
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    m_Error = m_Error ?? e;
                }
                Application.DoEvents();
                done.Set();
            });
            Assert.True(done.WaitOne(30000), "a dialog was left open");
            if (m_Error != null)
            {
                ExceptionDispatchInfo.Capture(m_Error).Throw();
            }
            Assert.True(m_Answers.Count == 0, m_Answers.Count + " dialogs expected were not shown");
        }

        private static void UiThread()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            s_Invoker = new Control();
            s_Invoker.CreateControl();
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(10);
                    s_Invoker.Invoke((Action)(() => s_Current.Answer()));
                }
            }) { IsBackground = true }.Start();
            foreach (Action work in s_Work.GetConsumingEnumerable())
            {
                work();
            }
        }

        // answer the top dialog when it is the next one expected; close an unexpected message, and every dialog after an error.
        private void Answer()
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
            if (top != null && top == m_Answered)
            {
                // its button is still to be clicked.
                return;
            }
            bool expected = top != null && m_Answers.Count > 0 && m_Answers.Peek().Item1(top);
            if (top != null && (m_Error != null || (expected == false && top.GetType().Name == "MessageBoxForm")))
            {
                m_Error = m_Error ?? new Exception("unexpected message: " + Field<String>(top, "msgbox_text"));
                top.DialogResult = DialogResult.Cancel;
            }
            else if (expected)
            {
                try
                {
                    m_Answers.Dequeue().Item2(top);
                    m_Answered = top;
                }
                catch (Exception e)
                {
                    m_Error = e;
                }
            }
        }
    }
}
