/*
 * Converts chosen pages of one PDF into one output file per page. The page text is parsed into a
 * sorted set of page numbers. preActionFunc sees the page count and that list, then each page is
 * converted by PdfConverter and saved by the writer, with postActionFunc called after each save. A
 * false from either callback stops further pages with Cancel. Any exception goes to errorAction as
 * Fail, and exitAction then receives the final code.
 */
using System.Text;
using UglyToad.PdfPig;

namespace PdfToJww
{
    public static class ConvertHelper
    {
        public enum OverwriteCode { Overwrite, CancelCurrent }

        public enum ExitCode { Complete, Fail, Cancel }

        public static readonly Encoding ShiftJis = CodePagesEncodingProvider.Instance.GetEncoding(932)!;

        public static void ExecConversion(IWriter writer, string pdfPath, bool enableOverwrite, string pageText,
            PdfConverter.ConvertOptions options, Func<int, List<int>, bool> preActionFunc,
            Func<List<int>, int, string, bool> postActionFunc, Func<string, OverwriteCode> overwriteAction,
            Action<Exception> errorAction, Action<ExitCode> exitAction)
        {
            var code = ExitCode.Complete;
            try
            {
                using var document = PdfDocument.Open(pdfPath);
                int count = document.NumberOfPages;
                SortedSet<int> pages = [];
                // Each comma part is split on '-', so "1-3,2" gives 1, 2 and 3 once each. A part
                // without '-' has ends[0] equal to ends[^1], so "2" means page 2 alone. An empty
                // part, "1-2-3", "3-1", 0 or a page past the count throws, so nothing is written
                // for bad input.
                foreach (var ends in pageText.Split(',').Select(part => part.Split('-')))
                {
                    if (ends.Length > 2 || !int.TryParse(ends[0], out int first) || !int.TryParse(ends[^1], out int last)
                        || first < 1 || first > last || last > count)
                    {
                        throw new Exception($"{pageText}: pages must be in 1-{count}.");
                    }
                    pages.UnionWith(Enumerable.Range(first, last - first + 1));
                }
                var pageList = pages.ToList();
                code = preActionFunc(count, pageList) ? code : ExitCode.Cancel;
                // The code check stops the loop at the first cancel.
                for (int i = 0; i < pageList.Count && code == ExitCode.Complete; i++)
                {
                    // ChangeExtension with null drops ".pdf", so "dir/a.pdf" at page 2 with ".jww"
                    // gives "dir/a-2.jww".
                    var dstPath = $"{Path.ChangeExtension(pdfPath, null)}-{pageList[i]}{writer.Extension}";
                    // overwriteAction runs only for an existing file when overwrite is off.
                    // CancelCurrent skips just this page, and a skipped page gets no
                    // postActionFunc call.
                    if (!File.Exists(dstPath) || enableOverwrite || overwriteAction(dstPath) == OverwriteCode.Overwrite)
                    {
                        var page = document.GetPage(pageList[i]);
                        writer.Write(dstPath, PdfConverter.Convert(page, options), page.Width, page.Height);
                        code = postActionFunc(pageList, i, dstPath) ? code : ExitCode.Cancel;
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches exceptions thrown by the writer or the callbacks.
                errorAction(ex);
                code = ExitCode.Fail;
            }
            exitAction(code);
        }
    }
}
