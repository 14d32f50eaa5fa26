using SelreVel.Windows.Input;
using Xunit;

namespace SelreVel.Tests
{
    public class CommandArgsTests
    {
        [Fact]
        public void CommandTextSplitsIntoKeywordAndArguments()
        {
            var args = new CommandArgs("CHART PTT,1D\tRSI");
            Assert.Equal(new[] { "CHART", "PTT", "1D", "RSI" }, args.Args);
            Assert.Equal("CHART PTT,1D\tRSI", args.Text);
            // Doubled separators leave empty arguments; empty text is one empty argument.
            Assert.Equal(new[] { "A", "", "B" }, new CommandArgs("A, B").Args);
            Assert.Equal(1, new CommandArgs("").ArgCount);
        }
    }
}
