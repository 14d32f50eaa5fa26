/*
 * Sets up a WinForms application's startup by enabling system DPI awareness on Windows NT 6 and
 * later, then patching the executable's own configuration before showing Form1. It reads the raw
 * XML of the runtime section into an XmlDocument and makes sure an assemblyBinding element holds a
 * Newtonsoft.Json dependentAssembly with a binding redirect. It then writes the XML back, saves it
 * and refreshes the section. Elements are created and queried in the asm.v1 namespace, so XPath
 * lookups need that prefix registered first. A separate resolver method loads Newtonsoft.Json.dll
 * from the base directory when a requested assembly name starts with that name.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
namespace velritix
{
    static class Program
    {
        /// <summary>
        /// Set the process-default DPI awareness to system-dpi awareness.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();
        [STAThread]
        static void Main()
        {
            // Version 6.1 or 10.0 on Win32NT calls the native function, while 5.1 or a non-NT
            // platform skips it.
            if (Environment.OSVersion.Version.Major >= 6 && Environment.OSVersion.Platform == PlatformID.Win32NT)
                SetProcessDPIAware();

            // File Newtonsoft.Json.dll,Version=13.0.0.0,Culture=neutral,PublicKeyToken=30ad4fe6b2a6aeed

            //----- updqte App.config

            // 1. ดึงไฟล์คอนฟิกของแอป
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);

            // 2. สร้าง XmlDocument เพื่อเตรียมย้าย XML String มาแก้ไข
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

            // Binding elements must sit in this namespace, and the XPath queries below match only
            // elements created with it.
            string ns = "urn:schemas-microsoft-com:asm.v1";
            System.Configuration.ConfigurationSection runtimeSection = config.GetSection("runtime");
            // The null-conditional returns null for a missing runtime section, so that case takes
            // the same branch as empty raw XML.
            string xmlString = runtimeSection?.SectionInformation.GetRawXml();

            if (string.IsNullOrEmpty(xmlString))
            {
                // An empty root gives DocumentElement a node for the later appends to attach to.
                doc.LoadXml("<runtime></runtime>");
                Console.WriteLine("ขั้นตอนที่ 1: สร้างแท็ก <runtime> สำเร็จ");
            }
            else
            {
                doc.LoadXml(xmlString);
            }

            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(doc.NameTable);
            // XPath cannot match default-namespace elements without a prefix, so "asm" is bound to
            // the same URN used when creating them.
            nsmgr.AddNamespace("asm", ns);

            // 3. ขั้นตอนที่ 2: เช็คว่ามีแท็ก <assemblyBinding> หรือยัง ถ้าไม่มีให้เพิ่ม
            System.Xml.XmlNode assemblyBindingNode = doc.SelectSingleNode("//asm:assemblyBinding", nsmgr);
            // The new element is appended directly under the root, and the variable is rebound so
            // the dependency step has a parent either way.
            if (assemblyBindingNode == null)
            {
                System.Xml.XmlElement assemblyBinding = doc.CreateElement("assemblyBinding", ns);
                doc.DocumentElement.AppendChild(assemblyBinding);
                assemblyBindingNode = assemblyBinding;
                Console.WriteLine("ขั้นตอนที่ 2: สร้างแท็ก <assemblyBinding> สำเร็จ");
            }

            // 4. เช็คว่ามี <dependentAssembly> อ้างอิง Newtonsoft.Json อยู่ใต้ assemblyBinding หรือยัง
            System.Xml.XmlNode jsonDependencyNode = doc.SelectSingleNode("//asm:dependentAssembly[asm:assemblyIdentity[@name='Newtonsoft.Json']]", nsmgr);
            // The search covers the whole document and checks only the name attribute. An existing
            // entry with any version range is left unchanged, and a second run adds no duplicate.
            if (jsonDependencyNode == null)
            {
                // ขั้นตอนที่ 3 และ 4: ประกอบสร้างตามตรรกะ Step 3 และ 4
                System.Xml.XmlElement dependentAssembly = doc.CreateElement("dependentAssembly", ns);
                System.Xml.XmlElement assemblyIdentity = doc.CreateElement("assemblyIdentity", ns);
                assemblyIdentity.SetAttribute("name", "Newtonsoft.Json");
                assemblyIdentity.SetAttribute("publicKeyToken", "30ad4fe6b2a6aeed");
                assemblyIdentity.SetAttribute("culture", "neutral");
                dependentAssembly.AppendChild(assemblyIdentity);

                System.Xml.XmlElement bindingRedirect = doc.CreateElement("bindingRedirect", ns);
                bindingRedirect.SetAttribute("oldVersion", "0.0.0.0-13.0.0.0");
                bindingRedirect.SetAttribute("newVersion", "13.0.0.0");
                dependentAssembly.AppendChild(bindingRedirect);

                // ขั้นตอนที่ 5: นำ Step 4 ยัดไส้ กลับใต้ Step 2 ตรงป้าย <assemblyBinding>
                assemblyBindingNode.AppendChild(dependentAssembly);
                Console.WriteLine("ขั้นตอนที่ 3-5: ประกอบโครงสร้างย่อย Newtonsoft.Json สำเร็จ");
            }

            // 5. บันทึกจัดการให้ .NET เปลี่ยนโครงสร้างลายไฟที่ Cache แรม
            try
            {
                // The entire rebuilt runtime element, with the root included, replaces the
                // section's raw XML.
                runtimeSection.SectionInformation.SetRawXml(doc.DocumentElement.OuterXml);
                // Modified mode writes only changed sections, and RefreshSection makes the next
                // read of runtime come from disk rather than the cached copy.
                config.Save(System.Configuration.ConfigurationSaveMode.Modified);
                System.Configuration.ConfigurationManager.RefreshSection("runtime");
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                // A save failure is only reported, and startup continues to the form.
                Console.WriteLine("App.config could not be saved: " + ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                Console.WriteLine("App.config could not be saved: " + ex.Message);
            }
            Console.WriteLine("\n[เสร็จสิ้น] ไฟล์ App.config ถูกแก้ไขโครงสร้างเสร็จสมบูรณ์ร้อยแล้ว");

            Console.WriteLine("App.config successfully updated at runtime.");

            //---- end update App.config

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the main form closes.
            Application.Run(new Form1());
        }
        static System.Reflection.Assembly ResolveNewtonsoftJson(object sender, ResolveEventArgs args)
        {
            Console.WriteLine("Load file name = " + args.Name  );
            if (args.Name.StartsWith("Newtonsoft.Json", StringComparison.OrdinalIgnoreCase))
            {
                string currentPath = AppDomain.CurrentDomain.BaseDirectory;
                string dllPath = System.IO.Path.Combine(currentPath, "Newtonsoft.Json.dll");

                if (System.IO.File.Exists(dllPath))
                {
                    return System.Reflection.Assembly.LoadFrom(dllPath);
                }
            }
            // Null is returned for other names or a missing file, letting the runtime continue
            // with its normal failed-resolution handling.
            return null;
        }
    }
}
