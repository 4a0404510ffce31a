/*
 * Builds a two-page PDF in a temporary folder and runs the program's entry point on it through
 * reflection. Page 1 holds three short dashes, a circle and the text "Hi", and page 2 is empty.
 * Tests check exit codes and output files. Outputs are read as Latin1, so each byte becomes one
 * char and a file offset can be used as a string index.
 */
using PdfToJww;
using System.IO;
using System.Reflection;
using System.Text;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace ptjc.Tests
{
    public class ProgramTests
    {
        readonly string pdf = Directory.CreateTempSubdirectory() + "/file.pdf";

        public ProgramTests()
        {
            var builder = new PdfDocumentBuilder();
            var page = builder.AddPage(595, 842);
            // Lines start at x = 10, 22 and 34, each 6 points long with 6-point gaps (about 2.1
            // mm), within the -d merge limits.
            for (int x = 10; x < 40; x += 12)
            {
                page.DrawLine(new(x, 10), new(x + 6, 10));
            }
            page.DrawCircle(new(300, 400), 100);
            page.AddText("Hi", 12, new(50, 700), builder.AddStandard14Font(0));
            builder.AddPage(595, 842);
            File.WriteAllBytes(pdf, builder.Build());
        }

        /// <summary>
        /// The args array is passed as the single parameter, and the boxed exit code is returned.
        /// </summary>
        static object Start(params string[] args) => Assembly.Load("ptjc").EntryPoint!.Invoke(null, [args]);

        string Run(string extension, params string[] switches)
        {
            Assert.Equal(0, Start([.. switches, pdf]));
            // [..^4] drops ".pdf", giving the page 1 output next to the PDF.
            return File.ReadAllText(pdf[..^4] + "-1" + extension, Encoding.Latin1);
        }

        [Fact]
        public void WritesJww()
        {
            var jww = Run(".jww");
            Assert.StartsWith("JwwData.", jww);
            Assert.Equal(3 + 32 + 2, jww[14095]);
        }

        [Fact]
        public void ConvertsChosenPages()
        {
            Run(".jww", "-n", "1-2");
            Assert.True(File.Exists(pdf[..^4] + "-2.jww"));
            // Page 3 is past the file's two pages, and the test expects exit code 1.
            Assert.Equal(1, Start("-n", "3", pdf));
        }

        [Fact]
        public void OverwritesOnlyWhenAllowed()
        {
            var jww = pdf[..^4] + "-1.jww";
            File.WriteAllText(jww, "old");
            Assert.StartsWith("JwwData.", Run(".jww", "-y"));
            File.WriteAllText(jww, "old");
            // Overwrite is off and the callback answers CancelCurrent, so the existing file must
            // keep "old".
            ConvertHelper.ExecConversion(new JwwWriter(1, 3), pdf, false, "1", new(false, false, false, false), (_, _) => true,
                (_, _, _) => true, _ => ConvertHelper.OverwriteCode.CancelCurrent, _ => { }, _ => { });
            Assert.Equal("old", File.ReadAllText(jww));
        }

        [Theory]
        [InlineData(0, "-?")]
        [InlineData(1)]
        [InlineData(1, "-x")]
        [InlineData(1, "-s")]
        [InlineData(1, "-s", "big")]
        [InlineData(1, "-dxf", "-y")]
        public void ExitsWithCode(int code, params string[] args) => Assert.Equal(code, Start(args));

        [Theory]
        [InlineData("-dxf", "LINE[^$]*TEXT")]
        [InlineData("-d", "DASHED\r\n10")]
        [InlineData("-a", "ARC")]
        [InlineData("-t", "Hi")]
        public void WritesDxf(string option, string pattern) => Assert.Matches(pattern, Run(".dxf", "-dxf", option));

        [Fact]
        public void UnifiesKanji() => Assert.Equal("日", PdfConverter.Unify("\u2F47"));
    }
}
