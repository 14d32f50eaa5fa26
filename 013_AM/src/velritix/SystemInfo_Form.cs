/*
 * Builds a read-only report of application, operating system, drive, CPU and memory details in
 * three tabs, with toolbar buttons to copy it, save it as a text file or open the application data
 * folder. Loading starts on a pool thread but immediately posts back to the UI thread, so all
 * gathering, including the WMI queries, runs there. The gathering methods swallow exceptions, so a
 * failing probe leaves its text partial. Copy and save both read the textboxes through
 * GetSysInfoText, so before loading finishes they capture the "Loading ..." placeholders.
 */
namespace velritix
{
    using System;
    using System.Diagnostics;
    using System.Management;
    using System.Threading;
    using System.Windows.Forms;
    using System.IO;
    using System.Security.Principal;
    using System.Reflection;
    public partial class SystemInfo_Form : Form
    {
        public SystemInfo_Form()
        {
            InitializeComponent();
        }

        private void SystemInfo_Form_Load(object sender, EventArgs e)
        {
            // Queuing instead of gathering here lets Load return, so the form appears with its
            // placeholder text before the slow queries begin.
            ThreadPool.QueueUserWorkItem(new WaitCallback(MainProcess));
        }

        private void MainProcess(Object obj)
        {
            // BeginInvoke runs the lambda on the UI thread, where the textboxes may be set; the
            // three queries therefore also run there, and the window does not respond until they
            // finish.
            this.BeginInvoke(new MethodInvoker(() =>
            {
                this.txtSystemInfo.Text = SystemInformation();
                this.txtCPU.Text = DeviceInformation("Win32_Processor");
                this.txtMemory.Text = DeviceInformation("Win32_PhysicalMemory");
            }));
        }
        //gathers general system information
        private string SystemInformation()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Empty);
            // An exception anywhere in this block ends the report at that point, and the lines
            // appended so far are still returned.
            try
            {
                sb.AppendFormat("Application Name: {0}{1}", "Aspen Desktop 5.0", Environment.NewLine);
                sb.AppendFormat("Application Version: {0}{1}",
                   Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                   Environment.NewLine);
                sb.AppendFormat("Application ID(Token ID): {0}{1}", Form1.APPID, Environment.NewLine);
                sb.AppendFormat("Application Path: {0}{1}", Form1._strAppDataPath, Environment.NewLine);
                sb.AppendFormat("SelreVel Version: {0}{1}", ELNODOR.ChartAdapter.AGChartInfo.GetVersion(), Environment.NewLine);
                string CefSharpPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CefSharp.BrowserSubprocess.exe");
                // The Chromium line appears only when the subprocess executable sits in the same
                // folder as the running assembly.
                if (File.Exists(CefSharpPath))
                {
                    var fileVersviInfo = FileVersionInfo.GetVersionInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CefSharp.BrowserSubprocess.exe"));
                    var txtVersion = fileVersviInfo.FileVersion;
                    sb.AppendFormat("Chromium Version: {0}{1}", txtVersion, Environment.NewLine);
                }
                // WPF's SystemParameters reports device-independent units, which differ from
                // physical pixels when display scaling is above 100%.
                sb.AppendFormat("Screen Resolution: {0} x {1}{2}", System.Windows.SystemParameters.PrimaryScreenWidth, System.Windows.SystemParameters.PrimaryScreenHeight, Environment.NewLine);
                bool isElevated;
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    WindowsPrincipal principal = new WindowsPrincipal(identity);
                    isElevated = principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
                sb.AppendFormat("Windows Principal Role: {0}{1}", isElevated ? "Administrator" : "User", Environment.NewLine);

                sb.AppendFormat("Operation System:  {0}{1}", Environment.OSVersion, Environment.NewLine);

                if (Environment.Is64BitOperatingSystem)
                    sb.AppendFormat("\t\t  64 Bit Operating System{0}", Environment.NewLine);
                else
                    sb.AppendFormat("\t\t  32 Bit Operating System{0}", Environment.NewLine);

                sb.AppendFormat(".NET Version(CLR):  {0}{1}", Environment.Version, Environment.NewLine);
                sb.AppendFormat("System Directory:  {0}{1}", Environment.SystemDirectory, Environment.NewLine);
                sb.AppendFormat("Processor Count:  {0}{1}", Environment.ProcessorCount, Environment.NewLine);
                sb.AppendFormat("Username: {0}{1}", Environment.UserName, Environment.NewLine);
                sb.AppendFormat("Logical Drives:{0}", Environment.NewLine);

                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    // Reading the label or format of a drive that is not ready throws; the whole
                    // line is formatted before it is appended, so that drive is skipped without
                    // partial text and the loop continues with the next drive.
                    try
                    {
                        sb.AppendFormat("\t Drive: {0}{6}\t\t Volume Label: {1}{6}\t\t Drive Type: {2}{6}\t\t Drive Format: {3}{6}\t\t Total Size: {4}{6}\t\t Available FreeSpace: {5}{6}",
                            drive.Name, drive.VolumeLabel, drive.DriveType, drive.DriveFormat,
                            SizeSuffix(drive.TotalSize), SizeSuffix(drive.AvailableFreeSpace), Environment.NewLine);
                    }
                    catch
                    {
                    }
                }

                sb.AppendFormat("System Page Size:  {0}{1}", Environment.SystemPageSize, Environment.NewLine);

            }
            catch
            {
            }

            return sb.ToString();

        }
        //gathers the properties of every instance of the given WMI class
        private string DeviceInformation(string stringIn)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Empty);
            long totalMemory = 0;
            try
            {
                // stringIn is a WMI class name; the property list comes from the class definition
                // and the values from each instance.
                ManagementClass mc = new ManagementClass(stringIn);
                ManagementObjectCollection moc = mc.GetInstances();
                PropertyDataCollection pdc = mc.Properties;

                foreach (ManagementObject mo in moc)
                {
                    foreach (PropertyData pd in pdc)
                    {
                        // A property whose value is null throws on ToString and is left out
                        // without any note.
                        try
                        {
                            if (stringIn == "Win32_PhysicalMemory" && pd.Name == "Capacity")
                            {
                                sb.AppendLine(pd.Name + ":  " + SizeSuffix(Convert.ToInt64(mo.Properties[pd.Name].Value)));
                                // Capacity is summed over all memory modules; two modules of
                                // 8589934592 bytes each give 17179869184, shown as "16.0 GB".
                                totalMemory += Convert.ToInt64(mo.Properties[pd.Name].Value);
                            }
                            else
                                sb.AppendLine(pd.Name + ":  " + mo.Properties[pd.Name].Value.ToString());
                        }
                        catch
                        {
                        }

                    }
                    // A blank line separates one instance from the next.
                    sb.AppendLine();
                }

                if (stringIn == "Win32_PhysicalMemory")
                {
                    // The total is known only after the loop, so it is inserted at the start to
                    // appear above the per-module listing.
                    sb.Insert(0, string.Format("Total Memory = {0}{1}{1}", SizeSuffix(totalMemory), Environment.NewLine));
                }


            }
            catch
            {
            }

            return sb.ToString();
        }

        /// <summary>
        /// Picks the unit from the base-1024 logarithm and scales by that power of two; for 1536
        /// bytes, mag is 1 and adjustedSize is 1.5, giving "1.5 KB".
        /// </summary>
        static string SizeSuffix(long value, int decimalPlaces = 1)
        {
            if (value < 0) { return "-" + SizeSuffix(-value); }
            if (value == 0) { return "0.0 bytes"; }

            // mag is 0 for bytes, 1 for KB, 2, for MB, etc.
            int mag = (int)Math.Log(value, 1024);

            // 1L << (mag * 10) == 2 ^ (10 * mag) 
            // [i.e. the number of bytes in the unit corresponding to mag]
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));

            // make adjustment when the value is large enough that
            // it would round up to 1000 or more
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                // For 1048000 bytes, mag is 1 and adjustedSize is 1023.4375, which rounds to
                // 1023.4; it moves up to MB as 0.9994..., printed "1.0 MB" instead of a four-digit
                // KB figure.
                mag += 1;
                adjustedSize /= 1024;
            }

            // The "n" format inserts group separators and uses the current culture's decimal mark.
            return string.Format("{0:n" + decimalPlaces + "} {1}",
                adjustedSize,
                SizeSuffixes[mag]);
        }

        private void btnCopyToClipboard_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(GetSysInfoText());
        }
        /// <summary>
        /// Copy and save both produce this text, built from what the textboxes currently show
        /// rather than from a fresh query.
        /// </summary>
        private string GetSysInfoText()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("=System Information==================");
            sb.AppendLine(this.txtSystemInfo.Text);
            sb.AppendLine("=CPU=================================");
            sb.AppendLine(this.txtCPU.Text);
            sb.AppendLine("=Memory======================");
            sb.AppendLine(this.txtMemory.Text);
            sb.AppendLine("=====================================");

            return sb.ToString();
        }
        private void btnSaveToDisk_Click(object sender, EventArgs e)
        {
            // The file name is suggested again on every click, and the dialog's filter offers only
            // .txt files.
            saveFileDialog.FileName = "AD_System.txt";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string strFilePath = saveFileDialog.FileName;

                StreamWriter w = null;
                try
                {
                    // The false argument overwrites an existing file instead of appending to it.
                    w = new StreamWriter(strFilePath, false);
                    w.Write(GetSysInfoText());
                }
                catch (Exception ex)
                {
                    // Returning here skips the success message, while the finally block still
                    // closes the writer when it was created.
                    MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                finally
                {
                    if (w != null)
                        w.Close();

                }
                MessageBox.Show(string.Format("Save system information to {0} file success", strFilePath), "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btnBrowseApplicationPath_Click(object sender, EventArgs e)
        {
            try
            {
                // Starting a folder path opens it in the Windows shell; any failure, such as a
                // missing folder, is ignored.
                Process.Start(Form1._strAppDataPath);
            }
            catch (Exception)
            {
            }
        }
    }
}
