/*
 * Runs the host program with a csv path that does not exist plus one setting each time. In every
 * case the test checks that Main returns 1 and prints both the expected message and the usage
 * line.
 */
using System;
using System.IO;
using Xunit;

namespace ATAS_Indikator.Tests
{
    public class HostTests
    {
        [Theory]
        [InlineData("Foo=1", "Unbekannte Einstellung: Foo")]
        [InlineData("Kanal1.Period=abc", "'abc'")]
        [InlineData("OderDelta=true", "missing.csv")]
        public void A_wrong_setting_or_a_missing_csv_prints_its_message_and_the_host_ends_with_1(string setting, string message)
        {
            var output = new StringWriter();
            // Console output is redirected so the printed text can be searched.
            Console.SetOut(output);
            Assert.Equal(1, Host.Program.Main(new[] { "missing.csv", setting }));
            Assert.Contains(message, output.ToString());
            Assert.Contains("Aufruf: Host", output.ToString());
        }
    }
}
