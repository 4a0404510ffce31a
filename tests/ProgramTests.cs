using PdfToJww;
using System.Reflection;
using System.Text;
using UglyToad.PdfPig.Core;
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
            for (int x = 10; x < 40; x += 12)
            {
                page.DrawLine(new PdfPoint(x, 10), new PdfPoint(x + 6, 10));
            }
            page.DrawCircle(new PdfPoint(300, 400), 100);
            page.AddText("Hi", 12, new PdfPoint(50, 700), builder.AddStandard14Font(0));
            builder.AddPage(595, 842);
            File.WriteAllBytes(pdf, builder.Build());
        }

        // Runs the program through its own start and reads file-N.jww or .dxf, "" where it is missing.
        string Run(int exitCode, string output, params string[] args)
        {
            Assert.Equal(exitCode, Assembly.Load("ptjc").EntryPoint!.Invoke(null, [args]));
            output = pdf.Replace(".pdf", output);
            return File.Exists(output) ? File.ReadAllText(output, Encoding.Latin1) : "";
        }

        [Fact]
        public void WritesJww()
        {
            var jww = Run(0, "-1.jww", pdf);
            Assert.StartsWith("JwwData.", jww);
            Assert.Equal(3 + 32 + 2, jww[14095]);  // the shape count: 3 lines, a circle, 2 letters
        }

        [Fact]
        public void WritesDxf() => Assert.Matches("LINE[^$]*TEXT", Run(0, "-1.dxf", "-dxf", pdf));

        [Fact]
        public void ConvertsChosenPages()
        {
            Assert.StartsWith("JwwData.", Run(0, "-2.jww", "-n", "1-2", pdf));
            Run(1, "", "-n", "3", pdf);
        }

        [Fact]
        public void OverwritesOnlyWhenAllowed()
        {
            File.WriteAllText(pdf.Replace(".pdf", "-1.jww"), "old");
            Assert.StartsWith("JwwData.", Run(0, "-1.jww", "-y", pdf));
            File.WriteAllText(pdf.Replace(".pdf", "-2.jww"), "old");
            ConvertHelper.ExecConversion(new JwwWriter(1, 3), pdf, false, "2", new(false, false, false, false), (_, _) => true,
                (_, _, _) => true, _ => ConvertHelper.OverwriteCode.CancelCurrent, _ => { }, _ => { });
            Assert.Equal("old", Run(0, "-2.jww", "-?"));
        }

        [Fact]
        public void HelpExitsZero() => Run(0, "", "-?");

        [Fact]
        public void RejectsBadArguments()
        {
            foreach (var args in new[] { [], ["-x", pdf], ["-s"], ["-s", "big", pdf], new[] { "-dxf", "-y" } })
            {
                Run(1, "", args);
            }
        }
    }
}
