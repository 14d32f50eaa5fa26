using ELNODOR.QuoteAdapter;
using SelreVel.Core.API.Instruments;
using Xunit;

namespace ELNODOR.Tests
{
    /// <summary>
    /// The quote hub watches warrant and DW measures on companion symbols: the symbol plus the
    /// suffix its field maps to. DWs take all ten measures, warrants seven.
    /// </summary>
    public class ExtSymbolSuffixTests
    {
        static int Id(InstField.Vals v) { return (int)v; }

        [Fact]
        public void FieldsMapToTheSuffixOfTheirCompanionSymbol()
        {
            var s = ExtSymbolSuffix.Instance;
            Assert.Equal("DELX", s.GetSuffixExtension(Id(InstField.Vals.DELTA)));
            Assert.Equal("AIPX", s.GetSuffixExtension(Id(InstField.Vals.INTRINSIC)));
            Assert.Equal("PMN", s.GetSuffixExtension(Id(InstField.Vals.MONEYNESS)));
            Assert.Equal("IV", s.GetSuffixExtension(Id(InstField.Vals.IMPLIED_VOL)));
            Assert.Null(s.GetSuffixExtension(Id(InstField.Vals.LAST)));
            Assert.Null(s.GetSuffixExtension(-7));

            Assert.Equal("TD", s.GetDwSuffixExtension(Id(InstField.Vals.TIME_DECAY)));
            Assert.Equal("PMN", s.GetDwSuffixExtension(Id(InstField.Vals.PCT_MONEYNESS)));
            Assert.Null(s.GetWarrantSuffixExtension(Id(InstField.Vals.TIME_DECAY)));
            Assert.Null(s.GetWarrantSuffixExtension(Id(InstField.Vals.PCT_MONEYNESS)));
            Assert.Equal("DELX", s.GetWarrantSuffixExtension(Id(InstField.Vals.EFFECTIVE_GEARING)));
            Assert.Null(s.GetDwSuffixExtension(Id(InstField.Vals.LAST)));
        }
    }
}
