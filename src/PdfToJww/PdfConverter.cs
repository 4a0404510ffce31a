/*
 * Turns a page's stroked paths and its letters into shapes in PDF points. Every shape passes
 * through Add, which compares it only with the previous shape. Add can merge dash pieces into one
 * dashed line and neighbouring letters into one text. All paths are added before any letters, so
 * text merging only meets letters. The options switch kanji unification, these merges and
 * Bezier-to-arc conversion.
 */
using System.Text;
using System.Text.RegularExpressions;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using static UglyToad.PdfPig.DocumentLayoutAnalysis.Distances;

namespace PdfToJww
{
    public static class PdfConverter
    {
        /// <summary>
        /// About 0.3528 mm per point.
        /// </summary>
        public const double MmPerPoint = 25.4 / 72;

        public class ConvertOptions(bool unifyKanji, bool combineDashedLine, bool combineText, bool createArc)
        {
            public bool UnifyKanji = unifyKanji, CombineDashedLine = combineDashedLine, CombineText = combineText,
                CreateArc = createArc;
        }

        public static List<PShape> Convert(Page page, ConvertOptions options)
        {
            List<PShape> shapes = [];
            void Add(PShape shape)
            {
                // A merged shape replaces the last one, so a third dash or letter extends it
                // further.
                PShape joined = (shapes.LastOrDefault(), shape) switch
                {
                    // -d: in a row on one line, where the parts add up to the whole.
                    (PLineShape x, PLineShape y) when options.CombineDashedLine && Mm(x.P1, y.P0) is > 0.1 and < 5 && Mm(y.P0, y.P1) < 10
                        && (x.Dashed || Mm(x.P0, x.P1) < 10) && Mm(x.P0, x.P1) + Mm(x.P1, y.P0) + Mm(y.P0, y.P1) - Mm(x.P0, y.P1) < 1e-4
                        => x with { P1 = y.P1, Dashed = true },
                    (PTextShape x, PTextShape y) when options.CombineText && x.Height == y.Height && Math.Abs(x.Angle - y.Angle) < 1
                        && Euclidean(x.End, y.P0) is var gap && gap < x.Height
                        => x with { Width = Euclidean(x.P0, y.End), Text = x.Text + (gap > x.Height / 5 ? " " : "") + y.Text },
                    _ => null,
                };
                if (joined != null)
                {
                    shapes.RemoveAt(shapes.Count - 1);
                }
                shapes.Add(joined ?? shape);
            }
            foreach (var path in page.Paths.Where(path => path.IsStroked))
            {
                // The whole path counts as dashed when its dash array has any entries.
                bool dashed = path.LineDashPattern?.Array.Count > 0;
                // A line before any move starts from (0,0).
                PdfPoint start = default, current = default;
                // Arguments run left to right, so the line starts at the old current and current
                // then advances to the target.
                void Line(PdfPoint to) => Add(new PLineShape(current, current = to, dashed));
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
                        // When ToArc returns null, the next case turns the curve into lines.
                        case PdfSubpath.CubicBezierCurve curve when options.CreateArc && ToArc(curve, dashed) is PArcShape arc:
                            Add(arc);
                            // Add does not move current, so it is set to the curve's end here.
                            current = curve.EndPoint;
                            break;
                        case PdfSubpath.CubicBezierCurve curve:
                            // Each curve becomes 8 straight pieces.
                            curve.ToLines(8).ToList().ForEach(piece => Line(piece.To));
                            break;
                        // A path already back at its start gets no zero-length side.
                        case PdfSubpath.Close when !current.Equals(start):
                            Line(start);  // the closing side
                            break;
                    }
                }
            }
            foreach (var letter in page.Letters)
            {
                var (start, end) = (letter.StartBaseLine, letter.EndBaseLine);
                // The text height is the letter's point size, and the width and angle come from
                // its baseline.
                Add(new PTextShape(start, letter.PointSize, Euclidean(start, end), Angle(start, end),
                    options.UnifyKanji ? Unify(letter.Value) : letter.Value));
            }
            return shapes;
        }

        /// <summary>
        /// Characters in these two ranges are changed by NFKC. U+2F47 becomes 日, and all other text
        /// stays as it is.
        /// </summary>
        public static string Unify(string text) => Regex.Replace(text, "[\u2E80-\u2FDF\uF900-\uFAFF]", m => m.Value.Normalize(NormalizationForm.FormKC));

        static double Mm(PdfPoint p0, PdfPoint p1) => Euclidean(p0, p1) * MmPerPoint;

        // -a: the circle through start, middle and end if the quarter points lie on it; clockwise, from the end.
        static PArcShape ToArc(PdfSubpath.CubicBezierCurve curve, bool dashed)
        {
            // p holds five points: the start, the quarter, middle and three-quarter points, and
            // the end.
            var p = curve.ToLines(4).Select(line => line.From).Append(curve.EndPoint).ToArray();
            double bx = p[2].X - p[0].X, by = p[2].Y - p[0].Y, cx = p[4].X - p[0].X, cy = p[4].Y - p[0].Y;
            double bb = bx * bx + by * by, cc = cx * cx + cy * cy, d = 2 * (bx * cy - by * cx);
            // This is the circumcentre of p0, p2 and p4 relative to p0. For a straight curve d is
            // 0, the centre is not finite, the check below fails, and null is returned.
            var center = p[0].Translate((cy * bb - by * cc) / d, (bx * cc - cx * bb) / d);
            // The sign of d gives the turn from p0 via p2 to p4. When it is positive, the arc runs
            // from p0 to p4.
            double radius = Euclidean(center, p[0]), from = Angle(center, p[d > 0 ? 0 : 4]);
            // All five points must lie within radius / 1000 of the circle. The sweep is wrapped,
            // so from 170 to an end at -170 gives -340, which becomes 20.
            return p.All(q => Math.Abs(Euclidean(center, q) - radius) <= radius / 1000)
                ? new PArcShape(center, radius, from, BoundAngle0to360(Angle(center, p[d > 0 ? 4 : 0]) - from), dashed) : null;
        }
    }
}
