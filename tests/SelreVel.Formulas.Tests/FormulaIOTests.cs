using System;
using System.IO;
using System.Linq;
using SelreVel.Core.API.Main;
using SelreVel.Formulas;
using SelreVel.Formulas.Models;
using SelreVel.IO;
using Xunit;

namespace SelreVel.Formulas.Tests
{
    /// <summary>
    /// Formulas and formula studies stored, listed and read back through FormulaIO over the
    /// client-data file system the core gives it, here kept in a local folder.
    /// </summary>
    public class FormulaIOTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "formulas-" + Guid.NewGuid().ToString("N"));
        readonly CoreMain core = CoreManager.Instance.AddCore(new object());
        readonly FolderClientDataHandler folder;
        readonly IAspenFileSystem fs;

        public FormulaIOTests()
        {
            folder = new FolderClientDataHandler(dir);
            fs = FileSystemManager.CreateServerFileSystem(folder);
        }

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        [Fact]
        public void FormulasAndStudiesAreStoredListedAndReadBack()
        {
            var io = new FormulaIO(new FormulaManager(core), fs);
            Assert.True(fs.DirectoryExists(FormulaIO.FormulaDirectory));
            Assert.True(fs.DirectoryExists(FormulaIO.StudyDirectory));

            io.SaveFormula(new FormulaScript { Name = "mid", Code = "function mid(h, l) { return (h + l) / 2; }" });
            io.SaveFormula(new FormulaScript { Name = "gone", Code = "1" });
            io.SaveStudies(new[] { new FormulaStudyScript { Name = "avg", Code = "study.plot(fn.mavg(close, 3))", Overlay = true } }.ToList());
            io.RemoveFormula("gone");

            // A second manager reads the folders back when its FormulaIO is made.
            var mgr = new FormulaManager(core);
            new FormulaIO(mgr, fs);
            Assert.Equal(new[] { "mid" }, mgr.Formulas.Select(f => f.Name));
            Assert.Equal("function mid(h, l) { return (h + l) / 2; }", mgr.GetFormula("mid").Code);
            Assert.False(mgr.GetFormulaScript("mid").IsCompiled);
            FormulaData study = mgr.GetFormulaStudy("avg");
            Assert.Equal("study.plot(fn.mavg(close, 3))", study.Code);
            Assert.True(study.Overlay);

            // Formulas and studies share one name space.
            Assert.False(mgr.CheckFormulaName("avg"));
            Assert.Throws<ArgumentException>(() => mgr.AddFormula(new FormulaScript { Name = "mid", Code = "2" }));
            Assert.Throws<ArgumentException>(() => mgr.AddFormula(new FormulaScript { Name = " ", Code = "2" }));
        }

        [Fact]
        public void AStudyFileThatDoesNotReadIsSkipped()
        {
            var io = new FormulaIO(new FormulaManager(core), fs);
            io.SaveStudy(new FormulaData { Name = "good", Code = "1" });
            folder.ClientDataWriteFile(0, FormulaIO.StudyDirectory + "/bad", new byte[] { 1, 2, 3 });

            var mgr = new FormulaManager(core);
            new FormulaIO(mgr, fs);
            Assert.Equal(new[] { "good" }, mgr.FormulaStudies.Select(f => f.Name));
        }
    }
}
