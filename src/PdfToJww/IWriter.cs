/*
 * Lets ExecConversion name and write each page's output in one format.
 */
namespace PdfToJww
{
    public interface IWriter
    {
        string Extension { get; }

        void Write(string path, List<PShape> shapes, double pageWidth, double pageHeight);
    }
}
