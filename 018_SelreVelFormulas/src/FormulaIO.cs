/*
 * Stores formulas and formula studies under two fixed folders of the supplied file system and
 * feeds what it loads into the FormulaManager. Loading happens only in the constructor: each
 * folder that exists is read, and each missing one is created empty. Formulas are kept as raw
 * text, one file per formula named by its Name. Studies are kept as FormulaData objects through
 * ReadObject and WriteObject. Out messages from the file system land in locals and are never
 * returned to the caller.
 */
using SelreVel.Formulas.Models;
using SelreVel.IO;
using SelreVel.Studies;
using System;
using System.Collections.Generic;
using System.IO;

namespace SelreVel.Formulas
{
    public class FormulaIO
    {
        public const string FormulaDirectory = "Formulas";
        public const string StudyDirectory = "FormulaStudies";

        private FormulaManager formulaManager;
        private IAspenFileSystem fileSystem;

        /// <summary>
        /// Loading runs inside this constructor, so the FormulaManager must already accept
        /// AddFormula and AddFormulaStudy calls when this object is built.
        /// </summary>
        public FormulaIO(FormulaManager formulaManager,IAspenFileSystem fileSystem)
        {
            this.formulaManager = formulaManager;
            this.fileSystem = fileSystem;
            Initialize();
        }

        void Initialize()
        {
            EnsureDefaultFolders();
        }

        /// <summary>
        /// A newly created folder is not read, since it starts empty. With a null file system this
        /// does nothing.
        /// </summary>
        void EnsureDefaultFolders()
        {
            String msg = null;
            if (fileSystem != null)
            {
                if (fileSystem.DirectoryExists(FormulaDirectory))
                {
                    LoadFormulas();
                }
                else
                {
                    fileSystem.CreateDirectory(FormulaDirectory, out msg);
                }

                if (fileSystem.DirectoryExists(StudyDirectory))
                {
                    LoadStudies();
                }
                else
                {
                    fileSystem.CreateDirectory(StudyDirectory, out msg);
                }
            }   
        }

        String GetFormulaPath(String name)
        {
            return FormulaDirectory + "/" + name;
        }

        /// <summary>
        /// Reads the file's bytes as text and returns a FormulaScript named after the file. If
        /// ReadBytes returns null, the MemoryStream constructor throws ArgumentNullException, the
        /// catch absorbs it, and the script comes back with Code never assigned.
        /// </summary>
        public FormulaScript LoadFormula(String name)
        {
            FormulaScript result = new FormulaScript();
            String msg = null;
            result.Name = name;
            IAspenFile file = fileSystem.CreateFile(FormulaDirectory + "/" + name, out msg);
            byte[] mem = file.ReadBytes();
            if (mem == null)
            {
                msg = result.Name + " file is empty";
            }
         
            try
            {
                using (StreamReader sr = new StreamReader(new MemoryStream(mem)))
                {
                    result.Code = sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
            return result;
        }

        /// <summary>
        /// Each file in the formula folder becomes one formula named by its file name, and other
        /// node kinds are skipped. AddFormula failures are caught per file, so one rejected formula
        /// does not stop the rest.
        /// </summary>
        void LoadFormulas()
        {
            String msg = null;
            IList<IAspenNode> list = fileSystem.GetDirectoryListing(FormulaDirectory, false, out msg);
            foreach (IAspenNode node in list)
            {
                if (node is IAspenFile)
                {
                    FormulaScript result = LoadFormula(node.Name);
                    try
                    {
                        formulaManager.AddFormula(result);
                    }
                    catch (Exception e)
                    {
                        msg = e.Message;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes only when the file exists, so an unknown name does nothing.
        /// </summary>
        public void RemoveFormula(String name)
        {
            String path = FormulaDirectory + "/" + name;
            if(fileSystem.FileExists(path))
            {
                String msg = null;
                var file = fileSystem.CreateFile(path, out msg);
                file.Delete(out msg);
            }
        }

        public void SaveFormula(FormulaScript formula)
        {
            String msg = null;
            try
            {
                IAspenFile file = fileSystem.CreateFile(FormulaDirectory + "/" + formula.Name, out msg);
                MemoryStream ms = new MemoryStream();
                // Disposing the writer flushes its buffered text into ms before ToArray copies it
                // out. StreamWriter encodes UTF-8 here, which the StreamReader in LoadFormula
                // reads by default.
                using (StreamWriter sr = new StreamWriter(ms))
                {
                    sr.Write(formula.Code);
                }
                byte[] mem = ms.ToArray();
                file.WriteBytes(mem, out msg);
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
        }

        /// <summary>
        /// A study file that fails to read or cast is printed to the console and skipped, and the
        /// others still load.
        /// </summary>
        void LoadStudies()
        {
            String msg = null;

            IList<IAspenNode> list = fileSystem.GetDirectoryListing(StudyDirectory, false, out msg);
            foreach(IAspenNode node in list)
            {
                if(node is IAspenFile)
                {
                    // Listings name a file by its bare name, so it is opened at its path in the
                    // study folder, as LoadFormula does for formulas.
                    var file = fileSystem.CreateFile(StudyDirectory + "/" + node.Name, out msg);
                    try
                    {
                        var result = (FormulaData)file.ReadObject(typeof(FormulaData), out msg);
                        formulaManager.AddFormulaStudy(result);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }
            }
        }

        public void RemoveStudy(String name)
        {
            String path = StudyDirectory + "/" + name;
            if (fileSystem.FileExists(path))
            {
                String msg = null;
                var file = fileSystem.CreateFile(path, out msg);
                file.Delete(out msg);
            }
        }

        /// <summary>
        /// Each study becomes a fresh FormulaData saved to its own file, so studies sharing a Name
        /// are written to the same path in list order.
        /// </summary>
        public void SaveStudies(List<FormulaStudyScript> list)
        {
            foreach (FormulaStudyScript fss in list)
            {
                var formula = new FormulaData();
                formula.Name = fss.Name;
                formula.Code = fss.Code;
                formula.Overlay = fss.Overlay;
                SaveStudy(formula);
            }
        }

        public void SaveStudy(FormulaData formula)
        {
            String msg = null;
            try
            {
                IAspenFile file = fileSystem.CreateFile(StudyDirectory + "/" + formula.Name, out msg);
                file.WriteObject(formula, out msg);
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
        }
    }
}
