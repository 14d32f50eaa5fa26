using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static velritix.Tests.TestWindow;

namespace velritix.Tests
{
    /// <summary>
    /// Window jobs (issue 19) on the stand-in server (a copy of stubs/Server/data in a temp dir): the File
    /// Manager's save, upload, rename, delete and make-folder buttons on the user's client-data folder, and the
    /// Volume at price window's batch run over its data files, each window opened by its menu. The name dialog,
    /// the file dialogs and the message boxes are answered in code while the program waits on them; Mono raises
    /// a form's close events inside its DialogResult setter, so the buttons are clicked queued (BeginInvoke) and
    /// the timer that answers their dialogs keeps running.
    /// </summary>
    public class FileManagerJobTests : IDisposable
    {
        private readonly StandInServer _server = new StandInServer();
        private readonly ConsoleCapture _out = new ConsoleCapture();
        private readonly string _user;
        private readonly string _local = Path.Combine(Path.GetTempPath(), "velritix-fm-" + Guid.NewGuid().ToString("N"));

        public FileManagerJobTests()
        {
            _user = Path.Combine(_server.Data, "clientdata", "user", "DEMO");
            Directory.CreateDirectory(Path.Combine(_user, "docs"));
            Directory.CreateDirectory(_local);
        }

        public void Dispose()
        {
            _out.Dispose();
            _server.Dispose();
            Directory.Delete(_local, true);
        }

        /// <summary>
        /// Opens the File Manager from its menu, selects the entry named node once listed and clicks the button.
        /// The topmost modal dialog is answered: a message box Yes, any other by answer. Returns once finished holds.
        /// </summary>
        private void Run(string node, string button, Action<FileManagerForm, Form> answer, Func<TreeView, bool> finished)
        {
            LoggedIn(_server.Port, out Form1 form);
            bool clicked = false, done = false;
            Timer timer = new Timer { Interval = 200 };
            Stopwatch sw = Stopwatch.StartNew();
            timer.Tick += (s, e) =>
            {
                FileManagerForm fm = Application.OpenForms.OfType<FileManagerForm>().FirstOrDefault();
                if (fm == null)
                    return;
                Form dlg = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && f != fm);
                if (dlg != null)
                {
                    if (dlg.GetType().Name == "MessageBoxForm")
                        dlg.DialogResult = DialogResult.Yes;
                    else
                        answer(fm, dlg);
                    return;
                }
                TreeView tree = Get<TreeView>(fm, "tvClientData");
                if (!clicked && Find(tree.Nodes, node) != null)
                {
                    clicked = true;
                    tree.SelectedNode = Find(tree.Nodes, node);
                    fm.BeginInvoke((MethodInvoker)(() => Get<ToolStripButton>(fm, button).PerformClick()));
                }
                else if (clicked && finished(tree))
                    done = true;
                if (done || sw.Elapsed > TimeSpan.FromSeconds(60))
                {
                    timer.Stop();
                    fm.Close();
                }
            };
            timer.Start();
            typeof(Form1).GetMethod("fileManagerToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            Assert.True(done, "not finished; server: " + _server.Log);
        }

        /// <summary>Types name into a file dialog's name box and presses its Open/Save button, as the user does.</summary>
        private static void Pick(Form dlg, string name)
        {
            dlg.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = name;
            dlg.AcceptButton.PerformClick();
        }

        [Fact]
        public void RenameRenamesTheFile()
        {
            Run("prefs.txt", "btnRenameFile", (fm, dlg) => { ((FileForm)dlg).txtFilename.Text = "renamed.txt"; dlg.DialogResult = DialogResult.OK; }, t => Find(t.Nodes, "renamed.txt") != null);
            Assert.Equal("Layout=default", File.ReadAllText(Path.Combine(_user, "renamed.txt")).Trim());
            Assert.False(File.Exists(Path.Combine(_user, "prefs.txt")));
        }

        [Fact]
        public void MakeFolderMakesTheFolderInTheSelectedOne()
        {
            Run("docs", "btnCreateDir", (fm, dlg) => { ((FileForm)dlg).txtFilename.Text = "reports"; dlg.DialogResult = DialogResult.OK; }, t => Find(t.Nodes, "reports") != null);
            Assert.True(Directory.Exists(Path.Combine(_user, "docs", "reports")));
        }

        [Fact]
        public void SaveWritesTheFileWhereTheDialogSays()
        {
            string saved = Path.Combine(_local, "saved.txt");
            Run("prefs.txt", "btnDownloadFile", (fm, dlg) => Pick(dlg, saved), t => File.Exists(saved));
            Assert.Equal("Layout=default", File.ReadAllText(saved).Trim());
        }

        [Fact]
        public void UploadWritesThePickedFileIntoTheSelectedFolder()
        {
            string picked = Path.Combine(_local, "notes.txt");
            File.WriteAllText(picked, "uploaded text");
            Run("docs", "btnUploadFile", (fm, dlg) => Pick(dlg, picked), t => Find(t.Nodes, "notes.txt") != null);
            Assert.Equal("uploaded text", File.ReadAllText(Path.Combine(_user, "docs", "notes.txt")));
        }

        [Fact]
        public void DeleteDeletesTheFileOnceConfirmed()
        {
            File.WriteAllText(Path.Combine(_user, "docs", "old.txt"), "x");
            Run("old.txt", "btnDeleteFile", null, t => Find(t.Nodes, "docs") != null && Find(t.Nodes, "old.txt") == null);
            Assert.False(File.Exists(Path.Combine(_user, "docs", "old.txt")));
        }

        [Fact]
        public void VolumeAtPriceBatchDumpsEachSymbolOfItsDataFileAndItsVolumeDiff()
        {
            LoggedIn(_server.Port, out Form1 form);
            Directory.CreateDirectory(Path.Combine(_local, "Data"));
            File.WriteAllText(Path.Combine(_local, "Data", "all.txt"), "globx\n");
            File.WriteAllText(Path.Combine(_local, "Data", "Volume.csv"), "GLOBX,131500\n");
            string cwd = Environment.CurrentDirectory;
            bool sent = false, done = false;
            Timer timer = new Timer { Interval = 200 };
            Stopwatch sw = Stopwatch.StartNew();
            timer.Tick += (s, e) =>
            {
                FormVAPClient vap = Application.OpenForms.OfType<FormVAPClient>().FirstOrDefault();
                if (vap == null)
                    return;
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                // The batch ends with a message box of its total time.
                if (box != null)
                {
                    done = true;
                    box.DialogResult = DialogResult.OK;
                }
                else if (!sent)
                {
                    sent = true;
                    // The stress-test tab is removed on load (FormVAPClient_Load): its handler is called.
                    vap.BeginInvoke((MethodInvoker)(() => typeof(FormVAPClient).GetMethod("btnStressTest_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vap, new object[] { null, EventArgs.Empty })));
                }
                else if (done || sw.Elapsed > TimeSpan.FromSeconds(60))
                {
                    timer.Stop();
                    vap.Close();
                }
            };
            timer.Start();
            // The batch reads its data files from, and writes its dumps to, the current folder.
            Environment.CurrentDirectory = _local;
            try
            {
                typeof(Form1).GetMethod("volumeAtPriceToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
            Assert.True(done, "the batch did not end; server: " + _server.Log);
            Assert.Contains("\"MsgType\":\"VAPRequest\",\"UpdRealtime\":\"Subscribe\",\"Data\":{\"Symbol\":\"GLOBX\"", _server.Log);
            // GLOBX's ticks (stubs/Server/data/ticks/GLOBX.csv) by price: sell, buy, auction, total.
            Assert.Equal(new[] { "101.38,1900,0,0,1900", "101.42,2000,1700,0,3700", "101.46,5800,100,0,5900", "101.5,6500,12500,0,19000", "101.54,7500,19700,0,27200",
                "101.58,5900,21900,0,27800", "101.62,9100,15000,0,24100", "101.66,800,19200,0,20000", "101.7,0,1400,0,1400" }, File.ReadAllLines(Path.Combine(_local, "VAPS", "_GLOBX.csv")));
            Assert.StartsWith("GLOBX: MTAB[131,500] - VAPS[131,000] Diff: 500", File.ReadAllText(Path.Combine(_local, "Result.txt")));
        }
    }
}
