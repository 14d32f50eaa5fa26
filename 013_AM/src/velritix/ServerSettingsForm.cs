// The server list (ServerSettings.xml beside the program) and the dialog that picks the page URL
// and the WSA/JACC servers from it.
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace velritix.ServerSettings
{
    public enum DisplayMode { Phone, Tablet }

    public class ServerSetting
    {
        public string ServerName;
        public string URL;
        public string WSAServer;
        public string JACCServer;
    }

    [XmlRoot("ServerSettings")]
    public class ServerSettings
    {
        [XmlElement("ServerSetting")]
        public ServerSetting[] ServerSetting;
    }

    /// <summary>A server picked from a menu, with the display mode to start in.</summary>
    public class ServerOption
    {
        public ServerSetting Setting;
        public DisplayMode Mode;
    }
}

namespace velritix
{
    public class ServerSettingsForm : Form
    {
        public Label lblServerURL = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
        public TextBox txtWSAServer = new TextBox { Text = Form1._WSAServer };
        public TextBox txtJACCServer = new TextBox { Text = Form1._JACCServer };
        private ComboBox cboxServer = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public ServerSettingsForm()
        {
            Text = "Server Settings";
            ServerSettings.ServerSettings settings = null;
            if (LoadServerSettings(ref settings) && settings.ServerSetting != null)
            {
                cboxServer.DisplayMember = "ServerName";
                cboxServer.Items.AddRange(settings.ServerSetting);
            }
            cboxServer.Format += (s, e) => e.Value = ((ServerSettings.ServerSetting)e.ListItem).ServerName;
            cboxServer.SelectedIndexChanged += (s, e) =>
            {
                ServerSettings.ServerSetting setting = (ServerSettings.ServerSetting)cboxServer.SelectedItem;
                lblServerURL.Text = setting.URL;
                txtWSAServer.Text = setting.WSAServer;
                txtJACCServer.Text = setting.JACCServer;
            };
            DialogLayout.Build(this, new[] { DialogLayout.Row("Server:", cboxServer), DialogLayout.Row("URL:", lblServerURL),
                DialogLayout.Row("WSA server:", txtWSAServer), DialogLayout.Row("JACC server:", txtJACCServer) }, true,
                DialogLayout.Button("Proxy Settings...", null, DialogResult.Abort));
        }

        public static bool LoadServerSettings(ref ServerSettings.ServerSettings settings)
        {
            string strFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "ServerSettings.xml");
            if (!File.Exists(strFile))
                return false;
            try
            {
                using (FileStream stream = File.OpenRead(strFile))
                    settings = (ServerSettings.ServerSettings)new XmlSerializer(typeof(ServerSettings.ServerSettings)).Deserialize(stream);
                return settings != null;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
