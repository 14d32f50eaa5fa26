// The program's small dialogs, written from what their callers set and read, laid out by DialogLayout.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BrareLor;

namespace velritix
{
    /// <summary>Lays a dialog out as label/control rows with OK and Cancel (and any extra buttons) below.</summary>
    internal static class DialogLayout
    {
        public static Tuple<string, Control> Row(string label, Control control)
        {
            return Tuple.Create(label, control);
        }

        public static void Build(Form form, Tuple<string, Control>[] rows, bool okCancel, params Button[] buttons)
        {
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(6) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            bool anyTall = false;
            foreach (Tuple<string, Control> row in rows)
            {
                bool tall = (row.Item2 is TextBoxBase && ((TextBoxBase)row.Item2).Multiline) || row.Item2 is ListBox || row.Item2 is PictureBox;
                anyTall |= tall;
                table.RowStyles.Add(tall ? new RowStyle(SizeType.Percent, 100) : new RowStyle(SizeType.AutoSize));
                row.Item2.Dock = tall ? DockStyle.Fill : DockStyle.Top;
                if (row.Item1 == null)
                {
                    table.Controls.Add(row.Item2);
                    table.SetColumnSpan(row.Item2, 2);
                }
                else
                {
                    table.Controls.Add(new Label { Text = row.Item1, AutoSize = true, Anchor = AnchorStyles.Left });
                    table.Controls.Add(row.Item2);
                }
            }
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            if (okCancel)
            {
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                bar.Controls.Add(cancel);
                bar.Controls.Add(ok);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
            }
            bar.Controls.AddRange(buttons);
            form.Controls.Add(table);
            form.Controls.Add(bar);
            form.StartPosition = FormStartPosition.CenterParent;
            form.ClientSize = new Size(520, anyTall ? 400 : rows.Length * 30 + 60);
        }

        public static TextBox TextArea(bool readOnly = true)
        {
            return new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, ReadOnly = readOnly, Font = new Font(FontFamily.GenericMonospace, 9) };
        }

        public static Button Button(string text, EventHandler click, DialogResult result = DialogResult.None)
        {
            Button button = new Button { Text = text, AutoSize = true, DialogResult = result };
            if (click != null)
                button.Click += click;
            return button;
        }
    }

    /// <summary>Shows one block of text; the text-view dialogs below differ only in their field name.</summary>
    public class TextViewForm : Form
    {
        protected readonly TextBox textArea = DialogLayout.TextArea();

        public TextViewForm()
        {
            DialogLayout.Build(this, new[] { DialogLayout.Row(null, textArea) }, false, DialogLayout.Button("Close", (s, e) => Close()));
        }
    }

    public class ResultTextViewForm : TextViewForm { public TextBox txtResult { get { return textArea; } } }
    public class ShowTextForm : TextViewForm { public TextBox txtData { get { return textArea; } } }
    public class TokenDetailsForm : TextViewForm { public TextBox txtTokenDetails { get { return textArea; } } }
    public class BlackBoxViewDetailForm : TextViewForm { public TextBox txtBlackBoxViewDetail { get { return textArea; } } }
    public class AboutFFForm : TextViewForm { public TextBox txtAbout { get { return textArea; } } }

    public class FileManagerViewDataForm : Form
    {
        public TextBox txtData = DialogLayout.TextArea();
        public Label lblDataInfo = new Label { AutoSize = true };

        public FileManagerViewDataForm()
        {
            Text = "View data";
            DialogLayout.Build(this, new[] { DialogLayout.Row(null, lblDataInfo), DialogLayout.Row(null, txtData) }, false, DialogLayout.Button("Close", (s, e) => Close()));
        }
    }

    /// <summary>Asks for a file or directory name.</summary>
    public class FileForm : Form
    {
        public bool isFileMode = true;
        public Label lblFileOrDir = new Label { Text = "File:", AutoSize = true, Anchor = AnchorStyles.Left };
        public TextBox txtFilename = new TextBox();

        public FileForm()
        {
            TableLayoutPanel row = new TableLayoutPanel { ColumnCount = 2, AutoSize = true };
            row.Controls.Add(lblFileOrDir);
            row.Controls.Add(txtFilename);
            txtFilename.Width = 380;
            DialogLayout.Build(this, new[] { DialogLayout.Row(null, row) }, true);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && (txtFilename.Text.Trim().Length == 0 || txtFilename.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
            {
                MessageBox.Show("Please enter a valid " + (isFileMode ? "file" : "directory") + " name", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }

    public class StatusTextForm : Form
    {
        public StatusTextForm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(320, 20);
            ShowInTaskbar = false;
        }
    }

    public class AboutBox : Form
    {
        public AboutBox()
        {
            Text = "About " + Application.ProductName;
            PictureBox picture = new PictureBox { Image = Properties.Resources.About_AspenDesktop5, SizeMode = PictureBoxSizeMode.Zoom };
            Label info = new Label
            {
                AutoSize = true,
                Text = string.Format("{0}\r\nVersion {1}\r\n{2}", Application.ProductName, Application.ProductVersion, RequestHandler.VersionNumberString)
            };
            DialogLayout.Build(this, new[] { DialogLayout.Row(null, picture), DialogLayout.Row(null, info) }, false, DialogLayout.Button("OK", (s, e) => Close(), DialogResult.OK));
        }
    }

    /// <summary>Shows the page's AAA permission data and writes an edited copy back.</summary>
    public class AAAPermissionForm : Form
    {
        public delegate void GetAAAPermission();
        public delegate void SaveAAAPermission(string strAAAPermission);
        public event GetAAAPermission OnGetAAAPermission;
        public event SaveAAAPermission OnSaveAAAPermission;
        public TextBox txtAAAPermission = DialogLayout.TextArea(false);

        public AAAPermissionForm()
        {
            Text = "AAA Permission";
            DialogLayout.Build(this, new[] { DialogLayout.Row(null, txtAAAPermission) }, false,
                DialogLayout.Button("Close", (s, e) => Close()),
                DialogLayout.Button("Save", (s, e) =>
                {
                    string strError = null;
                    if (!Form1.ValidateJson(txtAAAPermission.Text, ref strError))
                        MessageBox.Show(strError, "Invalid JSON", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    else if (OnSaveAAAPermission != null)
                        OnSaveAAAPermission(txtAAAPermission.Text);
                }),
                DialogLayout.Button("Get", (s, e) => { if (OnGetAAAPermission != null) OnGetAAAPermission(); }));
        }
    }

    /// <summary>Sends a JSON request to one blackbox service and shows the joined reply.</summary>
    public class BlackboxServiceForm : Form
    {
        public delegate void SendCommandDelete(string strReqID, string strReqMsg);
        public event SendCommandDelete OnSendCommand;
        public TextBox txtRequest = DialogLayout.TextArea(false);
        public TextBox txtResponse = DialogLayout.TextArea();
        private readonly Dictionary<string, StringBuilder> _hReqID = new Dictionary<string, StringBuilder>();

        public BlackboxServiceForm(string strTitle)
        {
            Text = strTitle;
            DialogLayout.Build(this, new[] { DialogLayout.Row("Request:", txtRequest), DialogLayout.Row("Response:", txtResponse) }, false,
                DialogLayout.Button("Close", (s, e) => Close()),
                DialogLayout.Button("Send", (s, e) =>
                {
                    string strReqID = Guid.NewGuid().ToString("N");
                    lock (_hReqID)
                        _hReqID[strReqID] = new StringBuilder();
                    txtResponse.Clear();
                    if (OnSendCommand != null)
                        OnSendCommand(strReqID, txtRequest.Text);
                }));
        }

        /// <summary>False for replies to requests this form did not send; chunks are joined until the last.</summary>
        public bool ProcessResponse(BlackboxResponse bbResp)
        {
            string strData;
            lock (_hReqID)
            {
                if (bbResp.RequestID == null || !_hReqID.ContainsKey(bbResp.RequestID))
                    return false;
                _hReqID[bbResp.RequestID].Append(bbResp.Data);
                if (!bbResp.IsLast)
                    return true;
                strData = _hReqID[bbResp.RequestID].ToString();
                _hReqID.Remove(bbResp.RequestID);
            }
            BeginInvoke((MethodInvoker)(() => txtResponse.Text = strData));
            return true;
        }
    }

    public class MarketScreenServiceForm : BlackboxServiceForm { public MarketScreenServiceForm() : base("Market Screen Service") { } }
    public class PSIMSForm : BlackboxServiceForm { public PSIMSForm() : base("PSIMS") { } }

    /// <summary>Lists the program's data files (state, logs, settings) and shows the one picked.</summary>
    public class WebDataFileForm : Form
    {
        private ListBox lstFiles = new ListBox();
        private TextBox txtData = DialogLayout.TextArea();

        public WebDataFileForm()
        {
            Text = "Data files: " + Form1._strAppDataPath;
            if (Directory.Exists(Form1._strAppDataPath))
                lstFiles.Items.AddRange(Directory.GetFiles(Form1._strAppDataPath, "*", SearchOption.AllDirectories));
            lstFiles.SelectedIndexChanged += (s, e) =>
            {
                try
                {
                    txtData.Text = File.ReadAllText((string)lstFiles.SelectedItem);
                }
                catch (Exception ex)
                {
                    txtData.Text = ex.Message;
                }
            };
            DialogLayout.Build(this, new[] { DialogLayout.Row(null, lstFiles), DialogLayout.Row(null, txtData) }, false, DialogLayout.Button("Close", (s, e) => Close()));
        }
    }

    /// <summary>Picks a control API call and its value; Form1 runs it as if the page had sent it.</summary>
    public class ControlApplicationAPIForm : Form
    {
        public static string _strLastFuncNameSelected = "";
        public static string _strLastValueSend = "";
        public CheckBox cboxDelaySendMsg = new CheckBox { Text = "Delay 3 seconds before sending", AutoSize = true };
        private ComboBox cboxFunction = new ComboBox();
        private TextBox txtValue = DialogLayout.TextArea(false);

        public ControlApplicationAPIForm()
        {
            Text = "Control Application API";
            cboxFunction.Items.AddRange(new object[] { "CloseApp", "PingToCon", "GetDeviceInformation", "GetNotification", "OpenURL", "WebViewStopLoading",
                "CopyToClipboard", "SetScreenOrientations", "EncryptData", "DecryptData", "PutVar", "GetVar", "RemoveVar", "RemoveAllVar", "BringToFront",
                "PlaySound", "GetDeviceInfo", "InjectAppParameters", "UpdateSymbolCacheData", "MatrixTable", "OverrideDebugKey", "WriteLog", "OpenNewScreen",
                "SetTitle", "CloseFormByID", "CloseAllForm", "SendSymbolToScreen", "GetWorkspace", "ShowBallonTip", "ClearChartCachedData",
                "GetAspenConnectionState", "SendDebugLog" });
            cboxFunction.Text = _strLastFuncNameSelected;
            txtValue.Text = _strLastValueSend;
            DialogLayout.Build(this, new[] { DialogLayout.Row("Function:", cboxFunction), DialogLayout.Row("Value:", txtValue), DialogLayout.Row(null, cboxDelaySendMsg) }, true);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                _strLastFuncNameSelected = cboxFunction.Text;
                _strLastValueSend = txtValue.Text;
            }
            base.OnFormClosed(e);
        }
    }

    public class ProxySettingsForm : Form
    {
        public RadioButton rbtnNoProxy = new RadioButton { Text = "No proxy", AutoSize = true };
        public RadioButton rbtnAutoDetectProxy = new RadioButton { Text = "Auto-detect proxy settings", AutoSize = true };
        public RadioButton rbtnManualProxy = new RadioButton { Text = "Manual proxy configuration", AutoSize = true };
        public TextBox txtProxyServer = new TextBox();
        public NumericUpDown numProxyPort = new NumericUpDown { Minimum = 1, Maximum = 65535, Value = 8080 };
        public TextBox txtProxyUsername = new TextBox();
        public TextBox txtProxyPassword = new TextBox { UseSystemPasswordChar = true };

        public ProxySettingsForm()
        {
            Text = "Proxy Settings";
            DialogLayout.Build(this, new[] { DialogLayout.Row(null, rbtnNoProxy), DialogLayout.Row(null, rbtnAutoDetectProxy), DialogLayout.Row(null, rbtnManualProxy),
                DialogLayout.Row("Server:", txtProxyServer), DialogLayout.Row("Port:", numProxyPort), DialogLayout.Row("Username:", txtProxyUsername),
                DialogLayout.Row("Password:", txtProxyPassword) }, true, DialogLayout.Button("Server Settings...", null, DialogResult.Abort));
        }
    }

    /// <summary>Asks for the proxy's user name and password after a 407 and keeps them in the registry.</summary>
    public class ProxyUPSettingForm : Form
    {
        private TextBox txtProxyUsername = new TextBox { Text = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyUsername")) };
        private TextBox txtProxyPassword = new TextBox { UseSystemPasswordChar = true };

        public ProxyUPSettingForm()
        {
            Text = "Proxy Authentication";
            DialogLayout.Build(this, new[] { DialogLayout.Row("Username:", txtProxyUsername), DialogLayout.Row("Password:", txtProxyPassword) }, true);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                Utilities.WriteRegistry("ProxyUsername", Utilities.EncodeParameter(txtProxyUsername.Text.Trim()));
                Utilities.WriteRegistry("ProxyPassword", Utilities.EncodeParameter(txtProxyPassword.Text.Trim()));
            }
            base.OnFormClosed(e);
        }
    }

    /// <summary>The push-notification test message: recipients, count, text and the message's custom data.</summary>
    public class MsgForm : Form
    {
        public TextBox txtMessage = DialogLayout.TextArea(false);
        public NumericUpDown numMsg = new NumericUpDown { Minimum = 0, Maximum = 1000, Value = 1 };
        public TextBox txtUsername = new TextBox(), txtTitle = new TextBox(), txtImageURL = new TextBox();
        public CheckBox chkboxIncludeTime = new CheckBox { Text = "Include time", AutoSize = true, Checked = true };
        public CheckBox chkboxPrefix = new CheckBox { Text = "Prefix", AutoSize = true, Checked = true };
        public ComboBox cboxPackage = new ComboBox();
        public RadioButton rbtnSpecifiedMessageType = new RadioButton { Checked = true }, rbtnCustomMessageType = new RadioButton();
        public RadioButton rbtnSpecifiedMessageSubType = new RadioButton { Checked = true }, rbtnCustomMessageSubType = new RadioButton();
        public RadioButton rbtnSpecifiedMessageExtendSubType = new RadioButton { Checked = true }, rbtnCustomMessageExtendSubType = new RadioButton();
        public ComboBox cboxSpecifiedMessageType = new ComboBox(), cboxSpecifiedMessageSubType = new ComboBox(), cboxSpecifiedMessageExtendSubType = new ComboBox();
        public TextBox txtCustomMessageType = new TextBox(), txtCustomMessageSubType = new TextBox(), txtCustomMessageExtendSubType = new TextBox();

        public MsgForm()
        {
            Text = "Send Notification";
            cboxSpecifiedMessageType.Items.AddRange(new object[] { "ALERT", "NEWS", "BROADCAST" });
            DialogLayout.Build(this, new[] {
                DialogLayout.Row("Login name:", txtUsername), DialogLayout.Row("Messages:", numMsg), DialogLayout.Row("Title:", txtTitle),
                DialogLayout.Row("Type:", Choice(rbtnSpecifiedMessageType, cboxSpecifiedMessageType, rbtnCustomMessageType, txtCustomMessageType)),
                DialogLayout.Row("Sub type:", Choice(rbtnSpecifiedMessageSubType, cboxSpecifiedMessageSubType, rbtnCustomMessageSubType, txtCustomMessageSubType)),
                DialogLayout.Row("Extend sub type:", Choice(rbtnSpecifiedMessageExtendSubType, cboxSpecifiedMessageExtendSubType, rbtnCustomMessageExtendSubType, txtCustomMessageExtendSubType)),
                DialogLayout.Row("Package:", cboxPackage), DialogLayout.Row("Image URL:", txtImageURL),
                DialogLayout.Row(null, chkboxIncludeTime), DialogLayout.Row(null, chkboxPrefix), DialogLayout.Row("Message:", txtMessage) }, true);
        }

        private static Control Choice(RadioButton rbtnList, ComboBox cbox, RadioButton rbtnCustom, TextBox txt)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            rbtnList.AutoSize = rbtnCustom.AutoSize = true;
            panel.Controls.AddRange(new Control[] { rbtnList, cbox, rbtnCustom, txt });
            return panel;
        }
    }
}

namespace velritix.AAA
{
    public class AddUpdateAAAPermissionForm : Form
    {
        public CheckBox chkboxEnable = new CheckBox { Text = "Enable", AutoSize = true, Checked = true };
        public CheckBox chkBoxAddOrDeletekey = new CheckBox { Text = "Add key (unchecked: remove key)", AutoSize = true, Checked = true };
        public TextBox txtFeatureName = new TextBox(), txtFlag = new TextBox(), txtDescription = new TextBox();

        public AddUpdateAAAPermissionForm()
        {
            DialogLayout.Build(this, new[] { DialogLayout.Row(null, chkboxEnable), DialogLayout.Row(null, chkBoxAddOrDeletekey),
                DialogLayout.Row("Feature name:", txtFeatureName), DialogLayout.Row("Flag:", txtFlag), DialogLayout.Row("Description:", txtDescription) }, true);
        }
    }
}
