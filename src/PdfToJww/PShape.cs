using UglyToad.PdfPig.Core;

namespace PdfToJww
{
    // PDF units from the page's lower left; degrees, counterclockwise; a text's P0 starts its baseline.
    public abstract record PShape;

    public record PLineShape(PdfPoint P0, PdfPoint P1, bool Dashed) : PShape;

    public record PArcShape(PdfPoint Center, double Radius, double StartAngle, double SweepAngle, bool Dashed) : PShape;

    public record PTextShape(PdfPoint P0, double Height, double Width, double Angle, string Text) : PShape
    {
        public PdfPoint End => P0.Translate(Width * Math.Cos(Angle * Math.PI / 180), Width * Math.Sin(Angle * Math.PI / 180));
    }
}
