/*
 * Lets the user view and edit a list of feature permission records kept in
 * AAAFeaturePermissions.xml, a relative path resolved against the current working directory. The
 * list view is the working copy. LoadPermission clears it and refills it from the file, one row
 * per record sorted by feature name. Add, Update and Delete change the rows first, and then
 * SaveAndLoadAAAPermission rebuilds the whole record array from the rows and overwrites the file.
 * Each row has a fixed layout: the check box holds Enable, the item text holds "Add" or "Remove",
 * and sub-items 1 to 3 hold feature name, flag and description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Linq;
using AAAFeaturePermissions;

namespace velritix.AAA
{
    public partial class AutoAAAPermissionForm : Form
    {

        /// <summary>
        /// Holds the last result of LoadAAAFeaturePermissions, or null when the file is missing or
        /// unreadable. Only LoadPermission reads it, to fill the rows; edits go straight to the
        /// rows, not here.
        /// </summary>
        private AAAFeaturePermissions.AAAFeaturePermissions _AAAFeaturePermissions;
        private const string CNT_AAA_PERMISSION_FILENAME = "AAAFeaturePermissions.xml";

        public AutoAAAPermissionForm()
        {
            InitializeComponent();
        }

        #region Other functions
        #region Get AAA key feature permissions

        private void btnGetAAAKey_Click(object sender, EventArgs e)
        {
            // Load all permission
            LoadPermission();
        }
        #endregion
        #region Save & Load AAAFeaturePermissionsToXMLFile
        public static void SaveAAAFeaturePermissionsToXMLFile(AAAFeaturePermissions.AAAFeaturePermissions AAAFeaturePermissions)
        {
            // The type is looked up by name in the assembly that contains Program, so it must be
            // compiled into that assembly. This runs before the try block, so a failure here is
            // not caught by the message box handler below.
            XmlSerializer xmlSerializer = new XmlSerializer(Type.GetType(
            string.Format("AAAFeaturePermissions.AAAFeaturePermissions,{0}",
            // Assembly name of the program.
            typeof(Program).Assembly.GetName().Name)));
            StreamWriter streamWriter = null;
            try
            {
                streamWriter = new StreamWriter(CNT_AAA_PERMISSION_FILENAME);
                xmlSerializer.Serialize(streamWriter, AAAFeaturePermissions);
                // Callers get no result back. Success and failure are both reported only by a
                // message box, so the code after the call runs either way.
                System.Windows.Forms.MessageBox.Show(string.Format("Save to {0} success", CNT_AAA_PERMISSION_FILENAME), "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception excep)
            {
                System.Windows.Forms.MessageBox.Show(excep.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
			{
                // Close runs in finally so the file handle is released even when Serialize throws.
                if (streamWriter != null)
                    streamWriter.Close();
			}

        }


        public static void LoadAAAFeaturePermissions(ref AAAFeaturePermissions.AAAFeaturePermissions AAAFeaturePermission)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(Type.GetType(
            string.Format("AAAFeaturePermissions.AAAFeaturePermissions,{0}",
            // Assembly name of the program.
            typeof(Program).Assembly.GetName().Name)));
            StreamReader streamReader = null;

            // The caller's reference is reset first, so it is still null on every early return or
            // exception. Example: a missing file leaves it null.
            AAAFeaturePermission = null;

            // A missing file is not treated as an error: no message is shown, and the result stays
            // null.
            if (!File.Exists(CNT_AAA_PERMISSION_FILENAME))
                return;

            try
            {
                streamReader = new StreamReader(CNT_AAA_PERMISSION_FILENAME);
                AAAFeaturePermission = (AAAFeaturePermissions.AAAFeaturePermissions)xmlSerializer.Deserialize(streamReader);

                // The array is guarded because deserialized XML may leave it null. Sorting happens
                // only here, on load, so the rows always come back ordered by FeatureName, for
                // example "Zoom", "Alert" becomes "Alert", "Zoom".
                if (AAAFeaturePermission != null && AAAFeaturePermission.AAAFeaturePermission != null)
                    AAAFeaturePermission.AAAFeaturePermission = AAAFeaturePermission.AAAFeaturePermission.OrderBy(s => s.FeatureName).ToArray();
            }
            catch (Exception excep)
            {
                System.Windows.Forms.MessageBox.Show(excep.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
			{
                if (streamReader != null)
                    streamReader.Close();
			}
        }
        #endregion
        
        /// <summary>
        /// Rows are written in their current list order. Without isReload a newly added row stays
        /// last in both the view and the file until the next load sorts it.
        /// </summary>
        private void SaveAndLoadAAAPermission(bool isReload = false)
        {
            AAAFeaturePermissions.AAAFeaturePermissions t_AAAFeaturePermissions = new AAAFeaturePermissions.AAAFeaturePermissions();
            // The array is sized to the row count, so an empty list writes a root element with no
            // records.
            t_AAAFeaturePermissions.AAAFeaturePermission = new AAAFeaturePermission[lsvAAAPermission.Items.Count];
            for (int i = 0; i < t_AAAFeaturePermissions.AAAFeaturePermission.Length; i++)
            {
                t_AAAFeaturePermissions.AAAFeaturePermission[i] = new AAAFeaturePermission();
                t_AAAFeaturePermissions.AAAFeaturePermission[i].Enable = lsvAAAPermission.Items[i].Checked;
                // Only the exact text "Add" maps to true; any other text saves as Remove.
                t_AAAFeaturePermissions.AAAFeaturePermission[i].AddOrRemove = (lsvAAAPermission.Items[i].SubItems[0].Text == "Add") ? true : false;
                t_AAAFeaturePermissions.AAAFeaturePermission[i].FeatureName = lsvAAAPermission.Items[i].SubItems[1].Text;
                t_AAAFeaturePermissions.AAAFeaturePermission[i].Flag = lsvAAAPermission.Items[i].SubItems[2].Text;
                t_AAAFeaturePermissions.AAAFeaturePermission[i].Description = lsvAAAPermission.Items[i].SubItems[3].Text;
            }

            // Save to AAAFeaturePermissions.xml
            SaveAAAFeaturePermissionsToXMLFile(t_AAAFeaturePermissions);

            // If need to reload permission
            if (isReload)
                LoadPermission();
        }

        private void AutoAAAPermissionForm_Load(object sender, EventArgs e)
        {
            // Load all permission
            LoadPermission();
        }

        private void LoadPermission()
        {
            // The rows are cleared before the read, so a missing or unreadable file leaves the
            // view empty.
            lsvAAAPermission.Items.Clear();

            LoadAAAFeaturePermissions(ref _AAAFeaturePermissions);
            if (_AAAFeaturePermissions != null && _AAAFeaturePermissions.AAAFeaturePermission != null)
            {
                // Load & update list view
                for (int i = 0; i < _AAAFeaturePermissions.AAAFeaturePermission.Length; i++)
                {
                    ListViewItem itm = new ListViewItem();

                    itm.Checked = _AAAFeaturePermissions.AAAFeaturePermission[i].Enable;
                    // The item text becomes sub-item 0. The three SubItems.Add calls must keep
                    // this order so that indices 1, 2 and 3 match what SaveAndLoadAAAPermission
                    // reads back.
                    itm.Text = (_AAAFeaturePermissions.AAAFeaturePermission[i].AddOrRemove) ? "Add" : "Remove";
                    itm.SubItems.Add(_AAAFeaturePermissions.AAAFeaturePermission[i].FeatureName);
                    itm.SubItems.Add(_AAAFeaturePermissions.AAAFeaturePermission[i].Flag);
                    itm.SubItems.Add(_AAAFeaturePermissions.AAAFeaturePermission[i].Description);

                    lsvAAAPermission.Items.Add(itm);
                }
            }
        }



        #endregion

        #region User control functions
        /// <summary>
        /// The dialog values are trimmed and appended as a new row, which is then saved. No
        /// duplicate check is made, so two rows with the same feature name are both written.
        /// </summary>
        private void btnAddAAAKey_Click(object sender, EventArgs e)
        {
            AddUpdateAAAPermissionForm f = new AddUpdateAAAPermissionForm();
            f.Text = "Add new AAA feature permission";
            if (f.ShowDialog() == DialogResult.OK)
            {
                ListViewItem itm = new ListViewItem();

                itm.Checked = f.chkboxEnable.Checked;
                itm.Text = f.chkBoxAddOrDeletekey.Checked ? "Add" : "Remove";
                itm.SubItems.Add(f.txtFeatureName.Text.Trim());
                itm.SubItems.Add(f.txtFlag.Text.Trim());
                itm.SubItems.Add(f.txtDescription.Text.Trim());

                lsvAAAPermission.Items.Add(itm);

                SaveAndLoadAAAPermission();
            }
        }

        private void btnUpdateAAAKey_Click(object sender, EventArgs e)
        {
            UpdateAAAPermission();
        }
        private void UpdateAAAPermission()
        {
            AddUpdateAAAPermissionForm f = new AddUpdateAAAPermissionForm();
            f.Text = "Update AAA feature permission";
            // If nothing is selected, the dialog created above is never shown.
            if (lsvAAAPermission.SelectedItems.Count == 0)
            {
                MessageBox.Show("Please select update item","Info",MessageBoxButtons.OK,MessageBoxIcon.Information);
                return;
            }

            // Only the first selected row is edited, even if several are selected.
            ListViewItem t_itm = lsvAAAPermission.SelectedItems[0];
            f.chkboxEnable.Checked = t_itm.Checked;
            f.chkBoxAddOrDeletekey.Checked = (t_itm.SubItems[0].Text == "Add") ? true : false;
            f.txtFeatureName.Text = t_itm.SubItems[1].Text;
            f.txtFlag.Text = t_itm.SubItems[2].Text;
            f.txtDescription.Text = t_itm.SubItems[3].Text;

            // Cancel leaves the row unchanged, and the file is not written.
            if (f.ShowDialog() == DialogResult.OK)
            {
                t_itm.Checked = f.chkboxEnable.Checked;
                t_itm.Text = f.chkBoxAddOrDeletekey.Checked ? "Add" : "Remove";
                t_itm.SubItems[1].Text = f.txtFeatureName.Text.Trim();
                t_itm.SubItems[2].Text = f.txtFlag.Text.Trim();
                t_itm.SubItems[3].Text = f.txtDescription.Text.Trim();

                SaveAndLoadAAAPermission();
            }
        }

        #endregion

        private void btnDeleteAAAKey_Click(object sender, EventArgs e)
        {
            if (lsvAAAPermission.SelectedItems.Count == 0)
            {
                MessageBox.Show("Please select delete item", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if ( MessageBox.Show("Are you sure delete selected AAA Permission key(s)?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Each Remove also drops the item from SelectedItems, so index 0 moves to the next
                // selected row until none are left. A foreach over SelectedItems would change the
                // collection while enumerating it.
                while (lsvAAAPermission.SelectedItems.Count > 0)
                    lsvAAAPermission.Items.Remove(lsvAAAPermission.SelectedItems[0]);

                SaveAndLoadAAAPermission();
            }
        }

        /// <summary>
        /// A double click opens the same edit flow as the Update button.
        /// </summary>
        private void lsvAAAPermission_DoubleClick(object sender, EventArgs e)
        {
            // Update permission
            UpdateAAAPermission();
        }

        /// <summary>
        /// Saving with reload re-sorts the view by feature name, so it matches what the file now
        /// holds.
        /// </summary>
        private void btnSaveAAAKey_Click(object sender, EventArgs e)
        {
            SaveAndLoadAAAPermission(true);

        }

    }
}
