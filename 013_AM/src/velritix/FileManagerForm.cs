using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BrareLor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Xml;
namespace velritix
{
    public partial class FileManagerForm : Form
    {
        private Dictionary<string, FileServiceRequest> _lstOfFileServiceCommand = new Dictionary<string, FileServiceRequest>();
        private string BUILD_TREE_KEY = "XXXXXXXXXXXX" ;

        public FileManagerForm()
        {
            InitializeComponent();
        }
        public delegate void SendCommandDelete(BaseAspenMessage msg);
        public event SendCommandDelete OnSendCommand;
        /// <summary>
        /// Returns false when the RequestID was not sent from this window, so the caller can offer
        /// the reply elsewhere. Invoke runs the handler on the UI thread, which the dialogs and
        /// tree updates require, and the calling thread waits until it finishes.
        /// </summary>
        public bool ProcessFileServiceResponse(FileServiceResponse msg)
        {
            if (_lstOfFileServiceCommand.ContainsKey(msg.RequestID) == false)
            {
                return false;
            }
            var fileReq = _lstOfFileServiceCommand[msg.RequestID];
            this.Invoke((MethodInvoker) (() =>
            {
                switch (fileReq.FileOperation)
                {
                    case FileServiceOperation.DownloadFile:
                        ProcessDownloadFile(msg,fileReq);break;
                    case FileServiceOperation.UploadFile:
                        ProcessUploadFile(msg,fileReq.treeData);break;
                    case FileServiceOperation.GetFileInfo:
                        ProcessGetFileInfo(msg);break;
                    case FileServiceOperation.Rename:
                        ProcessRenameData(msg);break;
                    case FileServiceOperation.Delete:
                        ProcessDeleteData(msg);break;
                    case FileServiceOperation.CreateDir:
                        ProcessCreateDir(msg,fileReq.treeData);break;
                    case FileServiceOperation.GetDataDir:
                        ProcessGetDataDir(msg);break;
                    case FileServiceOperation.GetDataDirEx:
                        ProcessGetDataDirEx(msg);break;
                        
                }
                // The pending entry is removed only after its handler has run, and every handled
                // operation removes it, so each ID is answered at most once.
                _lstOfFileServiceCommand.Remove(msg.RequestID);
            }));
            
            return true;
        }
        private void ProcessDownloadFile(FileServiceResponse msg, FileServiceRequest fileReq)
        {
            if (msg.Success == false)
            {
                MessageBox.Show("Download file ID:" + msg.RequestID + " : " + msg.Success);
                return;
            }
            var treeData=fileReq.treeData;
            // "View" opens the content in a window. Any other SubCommand saves it to a local file
            // chosen by the user.
            if (fileReq.SubCommand == "View")
            {
                FileManagerViewDataForm fmGetData = new FileManagerViewDataForm();
                // The formatter is chosen by extension, ignoring case. Anything else is shown as
                // raw text.
                if (treeData.PathText.ToLower().EndsWith(".xml")) fmGetData.txtData.Text = PrintXML(msg.Data);
                else if (treeData.PathText.ToLower().EndsWith(".json")) fmGetData.txtData.Text = PrintJson(msg.Data);
                else fmGetData.txtData.Text = msg.Data;
                // The size shown is the character count of the reply text.
                fmGetData.lblDataInfo.Text = string.Format("{0} file,Size = {1} bytes", Path.GetFileName(treeData.PathText),
                    msg.Data.Length.ToString("#,##0"));
                fmGetData.Show();
                
            }
            else
            {
                sfd.FileName = Path.GetFileName(treeData.PathText);
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    StreamWriter sw = null;
                    try
                    {
                        sw = new StreamWriter(sfd.FileName, false);
                        sw.Write(msg.Data);
                        sw.Flush();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        if (sw != null) sw.Close();
                    }

                }
            }
        }
        private void ProcessUploadFile(FileServiceResponse msg, TreeData treeData)
        {
            if (msg.Success == false)
            {
                MessageBox.Show("Updload file ID:" + msg.RequestID + " Error code: " + msg.Success);
                return;
            }
            MessageBox.Show("Upload file " + treeData.PathText + " Success");

            RefreshData();
        }
        private void ProcessGetFileInfo(FileServiceResponse msg)
        {
            if (msg.Success == false)
                MessageBox.Show("File Info ID:" + msg.RequestID + " Error code: " + msg.Success);
            else
            {
                MessageBox.Show("File Size :" + msg.FileSize.ToString("#,##0"));
                RefreshData();
            }
        }
        private void ProcessCreateDir(FileServiceResponse msg, TreeData treeData)
        {
            if (msg.Success == false)
            {
                MessageBox.Show("INTERNAL_DB_ERROR");
                return;
            }
            MessageBox.Show("Create Directory " + treeData.PathText + " Success");
            RefreshData();
        }
        private void ProcessRenameData(FileServiceResponse msg)
        {
            if (msg.Success == false)
                MessageBox.Show("Rename ID:" + msg.RequestID + " Error code: " + msg.Success);
            else {
                MessageBox.Show("Rename Success");
                RefreshData();
            }
        }
        private void ProcessDeleteData(FileServiceResponse msg)
        {
            if (msg.Success == false)
                MessageBox.Show("Delete ID:" + msg.RequestID + " Error code: " + msg.Success);
            else
            {
                MessageBox.Show("Delete Success");
                RefreshData();
            }
        }
        /// <summary>
        /// Requests the whole tree from the root (empty path, recursive). No treeData is attached
        /// because the listing handlers do not use it.
        /// </summary>
        private void RefreshData()
        {
            var req = new ClientDataDirRequest();
            var fileReq = new FileServiceRequest();
            fileReq.FileOperation = FileServiceOperation.GetDataDir;
            req.ID = Guid.NewGuid().ToString("N");
            req.Branch = 0;
            req.Path = "";
            req.Recursive = true;
            _lstOfFileServiceCommand.Add(req.ID, fileReq);
            SendCommand(req);
        }
        private void ProcessGetDataDir(FileServiceResponse msg)
        {
            BuildTreeView(msg);
        }
        private void ProcessGetDataDirEx(FileServiceResponse msg)
        {
            BuildTreeView(msg);
        }
        
        private void BuildTreeView(FileServiceResponse msg)
        {
            // Tree rebuilds run one at a time under this lock.
            lock (BUILD_TREE_KEY)
            {
                // The tree is emptied and the buttons are disabled before the data is checked, so
                // a bad reply leaves an empty tree with no selection-based actions.
                ClearAllState(isClearAll: true);
                if (msg.Data == null || msg.Data==null)
                {
                    MessageBox.Show("Something wrong in Path");
                    return;
                }
                // Entries in the reply are separated by '\0'. The loop stops at Length - 1 because
                // the text after the last separator is not treated as an entry, so a list ending
                // in '\0' yields no empty trailing entry.
                var data = msg.Data.Split('\0');
                var stringArray = new List<string>();
                // Each entry becomes "<depth><D|F><name>". For "a/b/", Split gives ["a","b",""];
                // the last part is empty, so the name is the part before it and the result is
                // "1Db". For "a/c.txt", Split gives ["a","c.txt"] and the result is "1Fc.txt".
                // Depth is the number of slashes in the path.
                for (var i = 0; i < data.Length - 1; i++)
                {
                    string[] m=data[i].Split('/');
                    if (m[m.Length - 1] == "")
                    {
                        if (data[i].Substring(data[i].Length - 1) == "/")
                            stringArray.Add((m.Length - 2) + "D" + m[m.Length - 2]); //must be > 0 
                        else
                            stringArray.Add((m.Length - 2) + "F" + m[m.Length - 2]); //must be > 0 
                    }
                    else
                    {
                        if (data[i].Substring(data[i].Length - 1) == "/")
                            stringArray.Add((m.Length - 1) + "D" + m[m.Length - 1]);
                        else
                            stringArray.Add((m.Length - 1) + "F" + m[m.Length - 1]);
                    }
                }
                Console.WriteLine(stringArray.Count);// show array length
                var objData = new List<TreeData>();
                for (var i = 0; i < stringArray.Count; i++)
                {
                    var newArray = stringArray[i].ToString();
                    objData.Add(new TreeData());
                    objData[i].index = i;
                    // Only the first character is read as the level, so this layout holds only
                    // while the depth is a single digit (0 to 9).
                    objData[i].level = Convert.ToInt32(newArray.Substring(0, 1)); //depth of child
                    objData[i].NodeText = newArray.Substring(2); //name of node
                    // stringArray gets exactly one element per entry in data, in the same order,
                    // so index i in one matches index i in the other.
                    objData[i].PathText = data[i]; //full path of node
                    objData[i].IsDirectory = (newArray.Substring(1, 1) == "D" ? true : false);

                }
                PopulateBaseNodes(ref objData);
            }
        }

        /// <summary>
        /// The shallowest level in the list becomes the root level. Only entries at that level are
        /// added as top nodes, and each one then collects its descendants through populateChilds.
        /// An empty list adds nothing.
        /// </summary>
        private void PopulateBaseNodes(ref List<TreeData> treeData)
        {
            tvClientData.BeginUpdate();
            tvClientData.ImageList = myImageList;
            // The starting value is above any single-digit level, so the first pass always lowers
            // it to the real minimum.
            var iLevel = 10; //set as highest possible
            int i;
            for (i = 0; i < treeData.Count(); i++)
            {
                if (iLevel > treeData[i].level)
                {
                    iLevel = treeData[i].level;
                }
            }
            for (i = 0; i < treeData.Count(); i++)
            {
                if (treeData[i].level == iLevel)
                {
                    // Image index 1 is the folder image and 0 is the file image, matching the key
                    // order set on myImageList.
                    tvClientData.Nodes.Add(treeData[i].NodeText, treeData[i].NodeText);
                    if (treeData[i].IsDirectory)
                    {
                        tvClientData.Nodes[tvClientData.Nodes.Count - 1].ImageIndex = 1;
                        tvClientData.Nodes[tvClientData.Nodes.Count - 1].SelectedImageIndex = 1;
                    }
                    else
                    {
                        tvClientData.Nodes[tvClientData.Nodes.Count - 1].ImageIndex = 0;
                        tvClientData.Nodes[tvClientData.Nodes.Count - 1].SelectedImageIndex = 0;
                    }

                    // The Tag holds the TreeData, and every button handler reads the selected
                    // entry's path and kind from it.
                    tvClientData.Nodes[tvClientData.Nodes.Count - 1].Tag = treeData[i]; //set tag of node to be its tree data
                }
            }
            for (i = 0; i < tvClientData.Nodes.Count; i++)
            {
                populateChilds(tvClientData.Nodes[i], ref treeData);
            }
            tvClientData.EndUpdate();
            tvClientData.Refresh();
            tvClientData.ExpandAll();
        }

        /// <summary>
        /// Adds as children every later entry exactly one level deeper than parentNode, then
        /// recurses into each child. This relies on the list being in depth-first order, with all
        /// descendants of an entry following it until an entry at the same or a shallower level
        /// appears. The scan starts at parentData.index + 1 and stops at the first such shallower
        /// entry.
        /// </summary>
        private void populateChilds(TreeNode parentNode, ref List<TreeData> treeData)
        {
            var parentData = (TreeData) parentNode.Tag;

            for (var i = parentData.index + 1; i < treeData.Count; i++)
            {

                if (treeData[i].level == parentData.level + 1)
                {
                    parentNode.Nodes.Add(treeData[i].NodeText, treeData[i].NodeText);
                    if (treeData[i].IsDirectory)
                    {
                        parentNode.Nodes[parentNode.Nodes.Count - 1].ImageIndex = 1;
                        parentNode.Nodes[parentNode.Nodes.Count - 1].SelectedImageIndex = 1;
                    }
                    else
                    {
                        parentNode.Nodes[parentNode.Nodes.Count - 1].ImageIndex = 0;
                        parentNode.Nodes[parentNode.Nodes.Count - 1].SelectedImageIndex = 0;
                    }

                    parentNode.Nodes[parentNode.Nodes.Count - 1].Tag = treeData[i];
                    populateChilds(parentNode.Nodes[parentNode.Nodes.Count - 1], ref treeData);
                }

                // The check comes after the add, so the entry at the parent's own level is never
                // added as a child; it just ends the scan.
                if (treeData[i].level <= parentData.level) break;
            }
        }
        public static string PrintXML(string xml)
        {
            string result = "";

        MemoryStream mStream = new MemoryStream();
        // The output is indented. The stream must be rewound before reading because writing leaves
        // the position at the end.
        XmlTextWriter writer = new XmlTextWriter(mStream, Encoding.Unicode);
        XmlDocument document = new XmlDocument();
        // With no resolver, external resources referenced by the document are not fetched while
        // loading.
        document.XmlResolver = null;

        try
        {
            // Load the XmlDocument with the XML.
            document.LoadXml(xml);

            writer.Formatting = System.Xml.Formatting.Indented;

            // Write the XML into a formatting XmlTextWriter
            document.WriteContentTo(writer);
            writer.Flush();
            mStream.Flush();

            // Have to rewind the MemoryStream in order to read
            // its contents.
            mStream.Position = 0;

            // Read MemoryStream contents into a StreamReader.
            StreamReader sReader = new StreamReader(mStream);

            // Extract the text from the StreamReader.
            String formattedXml = sReader.ReadToEnd();

            result = formattedXml;
        }
        catch (XmlException )
        {
            // Text that is not well-formed XML is shown unchanged instead of failing the view.
            return xml;
        }

        finally
        {
            if(mStream!=null) mStream.Close();
            if(writer!=null) writer.Close();
        }

        return result;

        }
        /// <summary>
        /// Returns the input unchanged if it cannot be parsed as JSON.
        /// </summary>
        public static string PrintJson(string json)
        {
            try
            {
                return JToken.Parse(json).ToString(Newtonsoft.Json.Formatting.Indented);
            }
            catch (Exception)
            {
                return json;
            }
        }

        private void SendCommand(BaseAspenMessage msg)
        {
            if (OnSendCommand != null) OnSendCommand(msg);
        }

        private void btnRefreshFile_Click(object sender, EventArgs e)
        {
            RefreshData();
           
        }
        /// <summary>
        /// All buttons are disabled first. isClearAll takes precedence: it empties the tree and
        /// leaves everything disabled. A directory allows create, upload, delete and rename, and a
        /// file allows view, download, delete, rename and info.
        /// </summary>
        private void ClearAllState(bool isDirectory = false,bool isClearAll = true)
        {
            btnCreateDir.Enabled = false;
            btnUploadFile.Enabled = false;
            btnViewFile.Enabled = false;
            btnDownloadFile.Enabled = false;
            btnDeleteFile.Enabled = false;
            btnRenameFile.Enabled = false;
            btnFileInfo.Enabled = false;
            if (isClearAll)
            {
                tvClientData.Nodes.Clear();
            }
            else if (isDirectory)
            {
                btnCreateDir.Enabled = true;
                btnUploadFile.Enabled = true;
                btnViewFile.Enabled = false;
                btnDownloadFile.Enabled = false;
                btnDeleteFile.Enabled = true;
                btnRenameFile.Enabled = true;
                btnFileInfo.Enabled = false;
            }
            else
            {
                btnCreateDir.Enabled = false;
                btnUploadFile.Enabled = false;
                btnViewFile.Enabled = true;
                btnDownloadFile.Enabled = true;
                btnDeleteFile.Enabled = true;
                btnRenameFile.Enabled = true;
                btnFileInfo.Enabled = true;
            }
        }
        private void btnCreateDir_Click(object sender, EventArgs e)
        {
            if (tvClientData.SelectedNode == null) return;
            var req = new ClientDataCreateDirRequest();
            TreeData treeData = (TreeData)tvClientData.SelectedNode.Tag;
            var fileReq = new FileServiceRequest();
            fileReq.FileOperation = FileServiceOperation.CreateDir;
            fileReq.treeData = treeData;
            FileForm fileForm = new FileForm();
            fileForm.isFileMode = false;
            fileForm.lblFileOrDir.Text = "Directory:";
            fileForm.Text = string.Format("Create new directory in {0}", fileReq.treeData.PathText);
            fileForm.txtFilename.Text = "";
            if (fileForm.ShowDialog() == DialogResult.OK)
            {
                req.ID = Guid.NewGuid().ToString("N");
                req.Branch = 0;
                // The new directory is placed next to the selected entry's path, using its
                // directory part rather than the entry itself.
                req.Path = Path.Combine(Path.GetDirectoryName(treeData.PathText), fileForm.txtFilename.Text);
                // This TreeData is the same object as the selected node's Tag. The new path is
                // stored here so the success message can show it, and the tree is rebuilt on
                // success.
                treeData.PathText = req.Path;
                _lstOfFileServiceCommand.Add(req.ID, fileReq);
                SendCommand(req);
            }
        }

        private void btnViewFile_Click(object sender, EventArgs e)
        {
            if (tvClientData.SelectedNode == null) return;
            TreeData treeData = (TreeData)tvClientData.SelectedNode.Tag;
            var req = new ClientDataGetFileRequest();
            var fileReq = new FileServiceRequest();
            fileReq.FileOperation = FileServiceOperation.DownloadFile;
            fileReq.treeData = treeData;
            fileReq.SubCommand = "View";
            req.ID = Guid.NewGuid().ToString("N");
            req.Filename = treeData.PathText;
            req.Branch = 0;
            _lstOfFileServiceCommand.Add(req.ID, fileReq);
            SendCommand(req);
        }
        

        private void btnDownloadFile_Click(object sender, EventArgs e)
        {
            if (tvClientData.SelectedNode == null) return;
            TreeData treeData = (TreeData) tvClientData.SelectedNode.Tag;
            var req = new ClientDataGetFileRequest();
            var fileReq = new FileServiceRequest();
            fileReq.FileOperation = FileServiceOperation.DownloadFile;
            fileReq.treeData = treeData;
            fileReq.SubCommand = "Download";
            req.ID = Guid.NewGuid().ToString("N");
            req.Filename = treeData.PathText;
            req.Branch = 0;
            _lstOfFileServiceCommand.Add(req.ID, fileReq);
            SendCommand(req);
            
        }

        private void tvClientData_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (tvClientData.SelectedNode == null) return;
            TreeData treeData = (TreeData) tvClientData.SelectedNode.Tag;
            if (treeData.IsDirectory)
            {
                ClearAllState(isDirectory: true,isClearAll: false);
            }
            else
            {
                ClearAllState(isClearAll: false);
            }
           
            
        }

        private void btnFileInfo_Click(object sender, EventArgs e)
        {
            if (tvClientData.SelectedNode == null) return;
            var req = new ClientDataGetFileInfoRequest();
            var fileReq = new FileServiceRequest();
            fileReq.FileOperation = FileServiceOperation.GetFileInfo;
            fileReq.treeData=(TreeData) tvClientData.SelectedNode.Tag;
            req.ID = Guid.NewGuid().ToString("N");
            req.Branch = 0;
            req.Path = fileReq.treeData.PathText;
            _lstOfFileServiceCommand.Add(req.ID, fileReq);
            SendCommand(req);
        }

        

        private void btnDeleteFile_Click(object sender, EventArgs e)
        {
            if (tvClientData.SelectedNode == null) return;
            var req = new ClientDataDeleteRequest();
            var fileReq = new FileServiceRequest();
            fileReq.FileOperation = FileServiceOperation.Delete;
            fileReq.treeData = (TreeData) tvClientData.SelectedNode.Tag;
            // The default button is No, so pressing Enter does not delete.
            var string_result = string.Format("Do you want delete {0} {1}?", fileReq.treeData.PathText,
                fileReq.treeData.IsDirectory?"directory":"file");
            if (MessageBox.Show(string_result, "Confirm",
                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) ==
                DialogResult.Yes)
            {
                req.ID = Guid.NewGuid().ToString("N");
                req.Branch = 0;
                req.Path = fileReq.treeData.PathText;
                _lstOfFileServiceCommand.Add(req.ID, fileReq);
                SendCommand(req);
            }
        }

        private void btnRenameFile_Click(object sender, EventArgs e)
        {
            if (tvClientData.SelectedNode == null) return;
            var fileReq = new FileServiceRequest();
            fileReq.FileOperation = FileServiceOperation.Rename;
            fileReq.treeData = (TreeData) tvClientData.SelectedNode.Tag;
            if (fileReq.treeData.IsDirectory == false)
            {
                FileForm fileForm = new FileForm();
                fileForm.isFileMode = true;
                fileForm.Text = string.Format("Rename {0} file", Path.GetFileName(fileReq.treeData.PathText));
                fileForm.txtFilename.Text = Path.GetFileName(fileReq.treeData.PathText);
                if (fileForm.ShowDialog() == DialogResult.OK)
                {
                    var req = new ClientDataRenameRequest();
                    req.ID = Guid.NewGuid().ToString("N");
                    req.Branch = 0;
                    req.SourcePath = fileReq.treeData.PathText;
                    // For "a/b.txt" renamed to "new.txt", GetDirectoryName gives "a", Combine
                    // gives "a\new.txt", and the result is "a/new.txt".
                    req.DestPath = Path.Combine(Path.GetDirectoryName(fileReq.treeData.PathText), fileForm.txtFilename.Text).Replace("\\", "/");
                    _lstOfFileServiceCommand.Add(req.ID, fileReq);
                    SendCommand(req);
                }
            }
            else
            {
                FileForm fileForm = new FileForm();
                fileForm.isFileMode = false;
                fileForm.lblFileOrDir.Text = "Directory:";
                fileForm.Text = string.Format("Rename {0} direcotry", Path.GetFileName(fileReq.treeData.PathText));
                // Shows only the directory's own name. For "a/b/c/", removing "a/b/" leaves "c/",
                // and trimming '/' gives "c".
                fileForm.txtFilename.Text = fileReq.treeData.PathText.Replace(GetParentDirectory(fileReq.treeData.PathText),
                    "").Trim(new char[] {'/'});
                if (fileForm.ShowDialog() == DialogResult.OK)
                {
                    var req = new ClientDataRenameRequest();
                    req.ID = Guid.NewGuid().ToString("N");
                    req.Branch = 0;
                    req.SourcePath = fileReq.treeData.PathText;
                    // Path.Combine joins with '\' on Windows, so separators are turned back into
                    // '/'. The trailing '/' keeps the directory form used by the listing, for
                    // example "a/b/" plus "d" becomes "a/b/d/".
                    req.DestPath = (Path.Combine(GetParentDirectory(fileReq.treeData.PathText), fileForm.txtFilename.Text).Replace("\\", "/"))+"/";
                    _lstOfFileServiceCommand.Add(req.ID, fileReq);
                    SendCommand(req);
                }
            }

        }

        /// <summary>
        /// Returns the path up to and including the last separator before the final segment, always
        /// using '/'. For example, "a/b/c/" trims to "a/b/c", splits into a, b and c, and gives
        /// "a/b/". A single segment "a" gives "". Null or empty input gives null.
        /// </summary>
        private string GetParentDirectory(string strDir)
        {
            if (string.IsNullOrEmpty(strDir)) return null;
            string[] data = strDir.Trim(new char[] {'\\', '/'}).Split(new []{'\\', '/'});
            string retData = "";
            for (int i = 0; i < data.Length-1; i++)
            {
                retData = string.Format("{0}{1}/", retData, data[i]);
            }
            return retData;
        }
        
        private void btnUploadFile_Click(object sender, EventArgs e)
        {
            if (tvClientData.SelectedNode == null) return;
            TreeData treeData = (TreeData) tvClientData.SelectedNode.Tag;
            // Upload targets only a directory.
            if (treeData.IsDirectory==false) return;
            ofd.Multiselect = true;
            if (ofd.ShowDialog() == DialogResult.OK)
            {

                // Every selected file is sent as its own request with its own ID, so each reply is
                // matched on its own and each success refreshes the tree.
                foreach (string filename in ofd.FileNames)
                {
                    var req = new ClientDataWriteFileRequest();
                    var fileReq = new FileServiceRequest();
                    // Every request reads the Tag of the currently selected node.
                    fileReq.FileOperation = FileServiceOperation.UploadFile;
                    fileReq.treeData = (TreeData) tvClientData.SelectedNode.Tag;
                    req.ID = Guid.NewGuid().ToString("N");
                    req.Filename = Path.Combine(fileReq.treeData.PathText, Path.GetFileName(filename));
                    req.Branch = 0;
                    // The file is read as text and sent in the Data string.
                    req.Data = File.ReadAllText(filename);
                    _lstOfFileServiceCommand.Add(req.ID, fileReq);
                    SendCommand(req);
                }
            }
        }

        private void btnWildCard_Click(object sender, EventArgs e)
        {
            var req = new ClientDataDirExRequest();
            var fileReq = new FileServiceRequest();
            fileReq.FileOperation = FileServiceOperation.GetDataDirEx;
            req.ID = Guid.NewGuid().ToString("N");
            req.Branch = 0;
            // Requests a recursive listing filtered to ".xml" entries, and the reply replaces the
            // current tree.
            req.Path = "*.xml";
            req.Recursive = true;
            _lstOfFileServiceCommand.Add(req.ID, fileReq);
            SendCommand(req);
        }

        private void FileManagerForm_Load(object sender, EventArgs e)
        {
            RefreshData();
        }
    }
    /// <summary>
    /// Context kept for each pending request, keyed by request ID, until its reply arrives.
    /// </summary>
    public class FileServiceRequest
    {
        public TreeData treeData;
        public FileServiceOperation FileOperation;
        public string SubCommand = "";
    }
    /// <summary>
    /// One entry of the flat listing. index is its position in that list, and populateChilds starts
    /// scanning from there.
    /// </summary>
    public class TreeData
    {
        public int index;
        public int level;
        public string NodeText;
        public string PathText;
        public bool IsDirectory;
    }
    
}
