using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using static UglyToad.PdfPig.DocumentLayoutAnalysis.Distances;

namespace PdfToJww
{
    public static class PdfConverter
    {
        public const double MmPerPoint = 25.4 / 72;

        public class ConvertOptions(bool unifyKanji, bool combineDashedLine, bool combineText, bool createArc)
        {
            public bool UnifyKanji = unifyKanji;
            public bool CombineDashedLine = combineDashedLine;
            public bool CombineText = combineText;
            public bool CreateArc = createArc;
        }

        // Reads stroked paths and letters; fills, images and clipping are left out.
        public static List<PShape> Convert(Page page, ConvertOptions options)
        {
            var shapes = new List<PShape>();
            foreach (var path in page.Paths.Where(path => path.IsStroked))
            {
                bool dashed = path.LineDashPattern?.Array.Count > 0;
                PdfPoint start = default, current = default;
                void Line(PdfPoint to)
                {
                    shapes.Add(new PLineShape(current, to, dashed));
                    current = to;
                }
                foreach (var command in path.SelectMany(subpath => subpath.Commands))
                {
                    switch (command)
                    {
                        case PdfSubpath.Move move:
                            start = current = move.Location;
                            break;
                        case PdfSubpath.Line line:
                            Line(line.To);
                            break;
                        case PdfSubpath.CubicBezierCurve curve:
                            curve.ToLines(8).ToList().ForEach(piece => Line(piece.To));
                            break;
                        case PdfSubpath.Close when !current.Equals(start):
                            // Closing draws the last side back to the start.
                            Line(start);
                            break;
                    }
                }
            }
            foreach (var letter in page.Letters)
            {
                var (start, end) = (letter.StartBaseLine, letter.EndBaseLine);
                shapes.Add(new PTextShape(start, letter.PointSize, Euclidean(start, end), Angle(start, end), letter.Value));
            }
            return shapes;
        }
    }
}
