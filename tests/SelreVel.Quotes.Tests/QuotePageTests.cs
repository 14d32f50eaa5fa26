using System.Linq;
using System.Threading;
using SelreVel.Core.API.Main;
using Xunit;

namespace SelreVel.Quotes.Tests
{
    /// <summary>
    /// The quote page's symbol list: split on commas outside () and [], a leading comma makes the set
    /// additive, and the set waits as the pending set until its symbols resolve. (Resolving runs into
    /// 007's Instrument, whose first state event loads InstFieldUpdate's WPF-typed price field, so
    /// under Mono the set stays pending; what is checked is the set the page queued.)
    /// </summary>
    public class QuotePageTests
    {
        class Page : QuotePage
        {
            public Page(CoreMain core) : base(core) { }
            public SymbolCollection Pending { get { return pendingSymbols; } }
        }

        [Fact]
        public void SymbolListSplitsOutsideBracketsAndALeadingCommaAdds()
        {
            CoreMain core = UberMgr.Instance.CoreMain;
            for (int i = 0; i < 200 && !core.Initialized; i++) Thread.Sleep(50);
            Page page = new Page(core);

            page.Symbols = ",ACME,(GLOBX,MAINIDX),,[A,B]";
            Assert.True(page.Pending.IsAdditive);
            Assert.Equal(new[] { "ACME", "(GLOBX,MAINIDX)", "[A,B]" }, page.Pending.Select(s => s.Text));
            Assert.Equal("", page.Symbols);   // nothing is shown before the set resolves

            SymbolCollection pending = page.Pending;
            page.Symbols = "GLOBX,(ACME";     // unbalanced brackets: the input is dropped
            Assert.Same(pending, page.Pending);

            page.Symbols = "GLOBX,GLOBX";     // a full list replaces the queued set
            Assert.False(page.Pending.IsAdditive);
            Assert.Equal(new[] { "GLOBX" }, page.Pending.Select(s => s.Text));
        }
    }
}
