/*
 * Edits a single package name stored in MainPackage.txt beside the executing assembly. The path
 * and reader are static and public, so other code can read the saved name without opening the
 * form.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace velritix.AAA
{
    public partial class MainPackageForm : Form
    {

        public static string _strFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "MainPackage.txt");
        public MainPackageForm()
        {
            InitializeComponent();
        }

        private void MainPackageForm_Load(object sender, EventArgs e)
        {
            txtMainPackage.Text = ReadPackageName();
        }

        /// <summary>
        /// Returns the first line, trimmed, or null if the file is absent or empty. File.ReadLines
        /// never yields null, so the first line always returns.
        /// </summary>
        public static String ReadPackageName()
        {
            if (File.Exists(_strFilePath))
            {
                foreach (string line in File.ReadLines(_strFilePath))
                {
                    if (line != null)
                        return line.ToString().Trim();
                }
            }
            return null;
        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Overwrites the whole file. A blank entry leaves an empty file, which ReadPackageName
            // reads back as null.
            File.WriteAllText(_strFilePath, txtMainPackage.Text.Trim());
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void toolStripMenuItem_Click(object sender, EventArgs e)
        {
            string pkgDesc = ((ToolStripMenuItem)sender).Text;
            // "Not set" clears the box, while the other menu items copy their own caption into it.
            if (pkgDesc == "Not set")
            {
                txtMainPackage.Text = "";
            }
            else
            {
                txtMainPackage.Text = pkgDesc;
            }
        }
    }
}
