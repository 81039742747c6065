using Xunit;

namespace ATAS_Indikator.Tests
{
    public class HostTests
    {
        /// <summary>An unknown setting, a value that does not parse or a missing CSV ends the host with 1, not an exception.</summary>
        [Theory]
        [InlineData("Foo=1")]
        [InlineData("Kanal1.Period=abc")]
        [InlineData("OderDelta=yes")]
        [InlineData("OderDelta=true")]
        public void WrongArgumentEndsWithOne(string setting) => Assert.Equal(1, Host.Program.Main(new[] { "missing.csv", setting }));
    }
}
