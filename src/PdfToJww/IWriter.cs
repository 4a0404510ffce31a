namespace PdfToJww
{
    public interface IWriter
    {
        // With its dot.
        string Extension { get; }

        // The page size is in PDF units.
        void Write(string path, List<PShape> shapes, double pageWidth, double pageHeight);
    }
}
