using System;
using System.IO;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

namespace Security.Tests
{
    // Each job of the program, done through Form1 as a user does it.
    public class JobTests
    {
        private const String Reminder = "is not registered";

        public JobTests()
        {
            Ui.Clean();
        }

        // a first start that sets the password "secret" and logs in with it.
        private static Ui FirstStart()
        {
            return new Ui().Message("Key generated!!").Passwords("", "secret", "secret").Login("secret");
        }

        private static Form1 Start()
        {
            Form1 form = new Form1();
            form.Show();
            return form;
        }

        private static byte[] Data()
        {
            return File.ReadAllBytes("block_data.dat");
        }

        [Fact]
        public void FirstStartMakesKeyAndPasswordThenLaterStartsOnlyLogIn()
        {
            FirstStart().Run(() =>
            {
                Form1 form = Start();
                Assert.True(form.Visible);
                Assert.Empty(Ui.Listed(form));
                form.Close();
            });
            Assert.Equal(32, new FileInfo("key.dat").Length);
            Assert.DoesNotContain("secret", File.ReadAllText("password.dat"));
            new Ui().Login("secret").Run(() => Assert.True(Start().Visible));
        }

        [Fact]
        public void CancelAtSetPasswordOrLoginQuits()
        {
            new Ui().Message("Key generated!!").Passwords("", "", "", "Cancel").Run(() => Assert.False(Start().Visible));
            Assert.False(File.Exists("password.dat"));
            new Ui().Passwords("", "secret", "secret").On<Login>(f => Ui.Press(f, "Cancel")).Run(() => Assert.False(Start().Visible));
            Assert.False(File.Exists("saved_file.dat"));
            new Ui().Login("secret").Message(Reminder).Run(() => Ui.Drop(Start(), Ui.MakeFile("a.bin", 10)));
            // Windows raises FormClosed for a login cancelled at start; that save must keep the list.
            new Ui().On<Login>(f => Ui.Press(f, "Cancel")).Run(() => Start().serialize_file_list());
            new Ui().Login("secret").Run(() => Assert.Equal(new[] { "a.bin" }, Ui.Listed(Start())));
        }

        [Fact]
        public void LoginRefusesWrongAndEmptyPasswords()
        {
            FirstStart().Run(() => Start().Close());
            new Ui().Login("SECRET").Message("Wrong password!").Login("").Message("Wrong password!").Login("secret")
                .Run(() => Assert.True(Start().Visible));
        }

        [Fact]
        public void ChangePasswordRefusesMistakesThenTakesTheNewOne()
        {
            FirstStart()
                .Passwords("nope", "new", "new").Message("old password is wrong")
                .Passwords("secret", "new", "neW").Message("are not the same")
                .Passwords("secret", "", "").Message("can not be empty")
                .Passwords("secret", "new", "new")
                .Run(() => Ui.Menu(Start(), "changePasswordToolStripMenuItem"));
            new Ui().Login("secret").Message("Wrong password!").Login("new").Run(() => Assert.True(Start().Visible));
        }

        [Fact]
        public void AddEncryptsTheFileIntoTheStoreAndKeepsItAfterRestart()
        {
            String big = Ui.MakeFile("big.bin", 3 * AbBlockMap.BlockSize + 100);
            byte[] plain = File.ReadAllBytes(big);
            FirstStart().Message(Reminder).Choose(big).Run(() =>
            {
                Form1 form = Start();
                Ui.Menu(form, "addNewFileToolStripMenuItem");
                Assert.Equal(new[] { "big.bin" }, Ui.Listed(form));
                form.Close();
            });
            String data = BitConverter.ToString(Data());
            for (int i = 0; i + 16 <= plain.Length; i += 4096)
            {
                Assert.DoesNotContain(BitConverter.ToString(plain, i, 16), data);
            }
            new Ui().Login("secret").Run(() => Assert.Equal(new[] { "big.bin" }, Ui.Listed(Start())));
        }

        [Fact]
        public void CancelledAddListsNothingAndFreesItsBlocks()
        {
            String huge = Ui.MakeFile("huge.bin", 400 * AbBlockMap.BlockSize);
            String small = Ui.MakeFile("small.bin", 10);
            FirstStart().Message(Reminder).Choose(huge).On<addprogress>(f => Ui.Press(f, "Cancel")).Message(Reminder).Run(() =>
            {
                Form1 form = Start();
                Ui.Menu(form, "addNewFileToolStripMenuItem");
                Assert.Empty(Ui.Listed(form));
                long length = Data().Length;
                Ui.Drop(form, small);
                Assert.Equal(length, Data().Length);
            });
        }

        [Fact]
        public void DropAddsFilesAndRefusesAFolder()
        {
            String a = Ui.MakeFile("a.bin", 10);
            FirstStart().Message(Reminder).Message("File not exist or the file is a directory").Run(() =>
            {
                Form1 form = Start();
                Ui.Drop(form, a, Path.GetDirectoryName(a));
                Assert.Equal(new[] { "a.bin" }, Ui.Listed(form));
            });
        }

        [Fact]
        public void SearchFiltersTheListIgnoringCase()
        {
            FirstStart().Message(Reminder).Message(Reminder).Run(() =>
            {
                Form1 form = Start();
                Ui.Drop(form, Ui.MakeFile("Big.bin", 10), Ui.MakeFile("small.bin", 10));
                TextBox search = Ui.Field<TextBox>(form, "search_box");
                search.Text = "BIG";
                Assert.Equal(new[] { "Big.bin" }, Ui.Listed(form));
                search.Text = "node";
                Assert.Empty(Ui.Listed(form));
                Ui.Menu(form, "exportFileToolStripMenuItem");
                search.Text = "";
                Assert.Equal(2, Ui.Listed(form).Count);
            });
        }

        [Fact]
        public void ExportWritesTheOriginalBackAfterRestart()
        {
            String big = Ui.MakeFile("big.bin", 3 * AbBlockMap.BlockSize + 100);
            String small = Ui.MakeFile("small.bin", 1000);
            FirstStart().Message(Reminder).Run(() => Ui.Drop(Start(), big, small));
            new Ui().Login("secret").Message(Reminder).Choose(Path.GetFullPath("big.out")).Message(Reminder).Choose(Path.GetFullPath("small.out")).Run(() =>
            {
                Form1 form = Start();
                Ui.Select(form, "big.bin");
                Ui.Menu(form, "exportFileToolStripMenuItem");
                Ui.Select(form, "small.bin");
                Ui.Menu(form, "exportFileToolStripMenuItem");
            });
            Assert.Equal(File.ReadAllBytes(big), File.ReadAllBytes("big.out"));
            Assert.Equal(File.ReadAllBytes(small), File.ReadAllBytes("small.out"));
        }

        [Fact]
        public void CancelledExportLeavesNoFile()
        {
            String huge = Ui.MakeFile("huge.bin", 400 * AbBlockMap.BlockSize);
            FirstStart().Message(Reminder).Message(Reminder).Choose(Path.GetFullPath("huge.out")).On<ProgressForm>(f => Ui.Press(f, "Cancel")).Run(() =>
            {
                Form1 form = Start();
                Ui.Drop(form, huge);
                Ui.Menu(form, "exportFileToolStripMenuItem");
            });
            Assert.False(File.Exists("huge.out"));
        }

        [Fact]
        public void ExportAllWritesEveryFileIntoTheFolder()
        {
            String a = Ui.MakeFile("a.bin", 70000);
            String b = Ui.MakeFile("b.bin", 10);
            Directory.CreateDirectory("out");
            File.WriteAllText(Path.Combine("out", "a.bin"), "there before");
            FirstStart().Message(Reminder).Choose(Path.GetFullPath("out")).Run(() =>
            {
                Form1 form = Start();
                Ui.Drop(form, a, b);
                Ui.Menu(form, "exportAllFilesToADirectoryToolStripMenuItem");
            });
            Assert.Equal(File.ReadAllBytes(a), File.ReadAllBytes(Path.Combine("out", "a.bin_1")));
            Assert.Equal(File.ReadAllBytes(b), File.ReadAllBytes(Path.Combine("out", "b.bin")));
            Assert.Equal("there before", File.ReadAllText(Path.Combine("out", "a.bin")));
        }

        [Fact]
        public void PlayHandsADecryptedCopyToThePlayerThenDeletesIt()
        {
            String movie = Ui.MakeFile("movie.avi", 70000);
            FirstStart().Message(Reminder).Message("Can't find the file.").Run(() =>
            {
                Form1 form = Start();
                Ui.Drop(form, movie);
                Ui.Raise(form, "OnDoubleClick", EventArgs.Empty);
                Assert.Empty(Directory.GetFiles("temp"));
                File.WriteAllText("mplayerc.exe", "#!/bin/sh\ncp \"$1\" played\n");
                System.Diagnostics.Process.Start("chmod", "+x mplayerc.exe").WaitForExit();
                Ui.Raise(form, "OnDoubleClick", EventArgs.Empty);
                Assert.True(form.Visible);
            });
            Assert.Equal(File.ReadAllBytes(movie), File.ReadAllBytes("played"));
            Assert.Empty(Directory.GetFiles("temp"));
        }

        [Fact]
        public void DeleteFreesBlocksForTheNextAddAndTrimsWhenEmpty()
        {
            FirstStart().Message(Reminder).Message(Reminder).Run(() =>
            {
                Form1 form = Start();
                Ui.Drop(form, Ui.MakeFile("a.bin", 70000), Ui.MakeFile("b.bin", 70000));
                long length = Data().Length;
                Ui.Select(form, "a.bin");
                Ui.Menu(form, "deleteToolStripMenuItem");
                Assert.Equal(new[] { "b.bin" }, Ui.Listed(form));
                Ui.Drop(form, Ui.MakeFile("c.bin", 70000));
                Assert.Equal(length, Data().Length);
                Ui.Menu(form, "deleteToolStripMenuItem");
                Ui.Menu(form, "deleteToolStripMenuItem");
                Assert.Empty(Ui.Listed(form));
                Assert.Empty(Data());
                Ui.Raise(form, "OnDoubleClick", EventArgs.Empty);
            });
        }

        [Fact]
        public void DeleteAllAsksTwiceAndKeepsEverythingOnNo()
        {
            const String sure = "Are you sure";
            FirstStart().Message(Reminder).Message(sure, "No").Message(sure, "Yes").Message(sure, "No")
                .Message(sure, "Yes").Message(sure, "Yes").Run(() =>
            {
                Form1 form = Start();
                Ui.Drop(form, Ui.MakeFile("a.bin", 10), Ui.MakeFile("b.bin", 10));
                Ui.Menu(form, "deleteAllToolStripMenuItem");
                Ui.Menu(form, "deleteAllToolStripMenuItem");
                Assert.Equal(2, Ui.Listed(form).Count);
                Assert.NotEmpty(Data());
                Ui.Menu(form, "deleteAllToolStripMenuItem");
                Assert.Empty(Ui.Listed(form));
                Assert.Empty(Data());
            });
        }

        [Fact]
        public void QuitClosesTheWindowAndSavesTheList()
        {
            FirstStart().Message(Reminder).Run(() =>
            {
                Form1 form = Start();
                Ui.Drop(form, Ui.MakeFile("a.bin", 10));
                File.Delete("saved_file.dat");
                Ui.Menu(form, "quitToolStripMenuItem");
                Assert.False(form.Visible);
            });
            new Ui().Login("secret").Run(() => Assert.Equal(new[] { "a.bin" }, Ui.Listed(Start())));
        }

        [Fact]
        public void HelpDialogsTellAboutTheProgramAndCodecs()
        {
            FirstStart()
                .On<AboutForm>(f => { Assert.Contains("Media File Security", Ui.Field<Label>(f, "label1").Text); Ui.Press(f, "OK"); })
                .On<Cantplay>(f => { Assert.Contains("codec", Ui.Field<Label>(f, "label1").Text); Ui.Press(f, "OK"); })
                .Run(() =>
            {
                Form1 form = Start();
                Ui.Menu(form, "aboutToolStripMenuItem");
                Ui.Menu(form, "someFilesCantPlayToolStripMenuItem");
            });
        }

        [Fact]
        public void DebugLogIsWrittenOnlyWhileEnabled()
        {
            FirstStart().Message(Reminder).Message(Reminder).Run(() =>
            {
                Form1 form = Start();
                ToolStripMenuItem item = Ui.Field<ToolStripMenuItem>(form, "enableDebugToolStripMenuItem");
                item.PerformClick();
                Assert.Equal("Disable debug", item.Text);
                Ui.Drop(form, Ui.MakeFile("a.bin", 10));
                Assert.Contains("adding file", File.ReadAllText("debug.log"));
                item.PerformClick();
                Assert.Equal("Enable debug", item.Text);
                long length = new FileInfo("debug.log").Length;
                Ui.Drop(form, Ui.MakeFile("b.bin", 10));
                Assert.Equal(length, new FileInfo("debug.log").Length);
            });
        }

        [Fact]
        public void WrongRegistrationCodeIsRefusedAndAddStillReminds()
        {
            FirstStart()
                .On<Registration>(f => { Ui.Field<TextBox>(f, "name_box").Text = "Ann"; Ui.Field<TextBox>(f, "code_box").Text = "1234-5678"; Ui.Press(f, "OK"); })
                .Message("registration code is wrong")
                .On<Registration>(f => Ui.Press(f, "OK")).Message("registration code is wrong")
                .On<Registration>(f => Ui.Press(f, "Cancel"))
                .Message(Reminder).Run(() =>
            {
                Form1 form = Start();
                Ui.Menu(form, "enterRegistrationInfoToolStripMenuItem");
                Ui.Drop(form, Ui.MakeFile("a.bin", 10));
                Assert.Equal(new[] { "a.bin" }, Ui.Listed(form));
            });
            Assert.False(RegisterManager.IsRegistered());
        }
    }
}
