using UglyToad.PdfPig.Core;

namespace PdfToJww
{
    // PDF units from the page's lower left corner; angles in degrees, counterclockwise.
    public abstract record PShape;

    public record PLineShape(PdfPoint P0, PdfPoint P1, bool Dashed) : PShape;

    public record PArcShape(PdfPoint Center, double Radius, double StartAngle, double SweepAngle, bool Dashed) : PShape;

    // P0 is the start of the baseline.
    public record PTextShape(PdfPoint P0, double Height, double Width, double Angle, string Text) : PShape;
}
