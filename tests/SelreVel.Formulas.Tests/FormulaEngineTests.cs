using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.ClearScript.V8;
using SelreVel.Core.API.Main;
using SelreVel.Formulas;
using SelreVel.Studies;
using Xunit;

namespace SelreVel.Formulas.Tests
{
    /// <summary>
    /// Runs only where ClearScript's native V8 library loads: the package serves it for linux-x64
    /// alone, so elsewhere (this arm64 machine) the test is skipped and says why.
    /// </summary>
    public sealed class V8FactAttribute : FactAttribute
    {
        public V8FactAttribute()
        {
            try
            {
                new V8Runtime().Dispose();
            }
            catch (Exception e)
            {
                Skip = "V8 does not load on " + RuntimeInformation.OSArchitecture + " (ClearScript serves its native V8 for linux-x64 only): " + e.GetBaseException().Message;
            }
        }
    }

    public class FormulaEngineTests
    {
        // One manager (one V8 runtime) for all tests: the engines' shared core script is compiled
        // by the first runtime that runs it.
        static readonly Lazy<FormulaManager> Manager = new Lazy<FormulaManager>(() => new FormulaManager(CoreManager.Instance.AddCore(new object())));

        [V8Fact]
        public void FormulaIsComputedOnBarsByV8()
        {
            var engine = new FormulaEngine(Manager.Value, e => e.AddHostObject("fn", new Functions()));

            var cache = new StudyCacheDynamic();
            cache.Calculate(new List<double> { 12, 14, 13 }, new List<double> { 10, 10, 11 }, new List<double> { 11, 12, 12 },
                new List<double> { 11, 13, 12 }, new List<double> { 5, 6, 7 }, new List<double> { 0, 0, 0 });
            // Each bar sees its own bar at [0] and the one before at [1].
            Assert.Equal(new[] { 11.0, 12.0, 12.0 }, engine.Evaluate(engine.Compile("(High[0] + Low[0]) / 2"), cache));
            Assert.Equal(new[] { double.NaN, 2.0, -1.0 }, engine.Evaluate(engine.Compile("Close.Count > 1 ? Close[0] - Close[1] : null"), cache));

            // A script array comes back through fn as a list.
            var output = new List<double>();
            engine.AddHostObject("out", output);
            engine.Evaluate(new FormulaScript { Name = "t", Code = "var a = fn.abs([-1, 2, -3]); for (var i = 0; i < a.Count; i++) out.Add(a[i]);" });
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, output);
        }

        [V8Fact]
        public void CompileAndRunErrorsStayOnTheFormula()
        {
            var engine = new FormulaEngine(Manager.Value, null);

            var bad = new FormulaScript { Name = "bad", Code = "function (" };
            engine.Evaluate(bad);
            Assert.False(bad.IsCompiled);
            Assert.True(bad.HasError);
            Assert.False(string.IsNullOrEmpty(bad.Error));

            var failing = new FormulaScript { Name = "fails", Code = "noSuchFunction()" };
            engine.Evaluate(failing);
            Assert.True(failing.IsCompiled);
            Assert.True(failing.HasError);

            // New code clears the error, so the formula compiles and runs again.
            failing.Code = "1 + 1";
            engine.Evaluate(failing);
            Assert.True(failing.IsCompiled);
            Assert.False(failing.HasError);
        }
    }
}
