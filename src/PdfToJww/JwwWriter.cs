/*
 * Writes shapes as a binary JWW file. A long fixed header carries the paper code, the scale for
 * all 16 layer groups, and fixed fields and zero blocks. Then comes a 16-bit shape count and one
 * record per shape, each starting with a class name or a back reference. Points move so the page
 * centre is the origin and become millimetres times scale. Strings are Shift JIS with a length
 * prefix.
 */
using UglyToad.PdfPig.Core;

namespace PdfToJww
{
    // The layout of ../shared/jww-format.md.
    public class JwwWriter(double scale, int paperCode) : IWriter
    {
        public string Extension => ".jww";

        public void Write(string path, List<PShape> shapes, double pageWidth, double pageHeight)
        {
            using var w = new BinaryWriter(File.Create(path));
            // For example, with scale 100 a 72-point distance becomes 25.4 * 100 = 2540.
            double k = PdfConverter.MmPerPoint * scale;
            void Ints(params int[] values) => Array.ForEach(values, w.Write);
            void Words(params int[] values) => Array.ForEach(values, value => w.Write((ushort)value));
            void Doubles(params double[] values) => Array.ForEach(values, w.Write);
            // Half the page is subtracted first, so x = 297.5 on a 595-point page becomes 0.
            void Points(params PdfPoint[] points) => Array.ForEach(points, p => Doubles((p.X - pageWidth / 2) * k, (p.Y - pageHeight / 2) * k));
            void String(string text)
            {
                var bytes = ConvertHelper.ShiftJis.GetBytes(text);
                // Under 255 bytes the length is one byte. Otherwise it is 255 followed by a
                // little-endian 16-bit length, so 300 bytes give 255, 44, 1.
                w.Write(bytes.Length < 255 ? [(byte)bytes.Length] : [255, (byte)bytes.Length, (byte)(bytes.Length >> 8)]);
                w.Write(bytes);
            }

            w.Write("JwwData."u8);
            Ints(600);
            String("");
            Ints(paperCode, 0);
            for (int group = 0; group < 16; group++)
            {
                Ints(group == 0 ? 3 : 2, 0);
                Doubles(scale);
                // A leading 0, then 16 pairs. Only layer 0 of group 0 gets 3.
                Ints([0, .. Enumerable.Range(0, 16).SelectMany(layer => new[] { group + layer == 0 ? 3 : 2, 0 })]);
            }
            w.Write(new byte[100]);
            Doubles(1);
            w.Write(new byte[368]);
            for (int i = 0; i < 10; i++)
            {
                Doubles(1, 0, 0);
                Ints(i < 2 ? [] : [0]);
            }
            w.Write(new byte[144]);
            for (int i = 0; i < 20; i++)
            {
                Ints(i % 10 == 0 ? 0xFFFFFF : 0, 1);
                Doubles(i < 10 ? [] : [0]);
            }
            for (int i = 0; i < 17; i++)
            {
                w.Write(0xFF00FF00);
                Ints(i is >= 8 and < 13 ? [1, 1, 1, 1] : [32, 1, 1]);
            }
            w.Write(new byte[10282]);

            Words(shapes.Count);
            // MFC numbers each new class and each shape from 1.
            Dictionary<string, int> classes = [];
            for (int i = 0; i < shapes.Count; i++)
            {
                var name = shapes[i] switch { PLineShape => "CDataSen", PArcShape => "CDataEnko", _ => "CDataMoji" };
                if (!classes.TryGetValue(name, out int number))
                {
                    // Numbers count both class tags and shapes. With a line, a line and then an
                    // arc, the line class is 1, the shapes are 2 and 3, and the arc class is Count
                    // 1 + 2 + 1 = 4.
                    classes[name] = classes.Count + i + 1;
                    Words(0xFFFF, 600, name.Length);
                    // The names are ASCII, so BinaryWriter's default UTF-8 writes one byte per
                    // char, matching name.Length.
                    w.Write(name.ToCharArray());
                }
                // A failed TryGetValue leaves number at 0, so the first shape of a class writes no
                // reference.
                Words(number > 0 ? [0x8000 | number] : []);
                // An int literal, so four zero bytes.
                w.Write(0);
                w.Write((byte)(shapes[i] is PLineShape { Dashed: true } or PArcShape { Dashed: true } ? 2 : 1));
                Words(1, 1, 0, 0, 0);  // colour, width, layer, layer group, flags
                switch (shapes[i])
                {
                    case PLineShape line:
                        Points(line.P0, line.P1);
                        break;
                    case PArcShape arc:
                        Points(arc.Center);
                        // The radius is scaled without the page shift. Angles change from degrees
                        // to radians.
                        Doubles(arc.Radius * k, arc.StartAngle * Math.PI / 180, arc.SweepAngle * Math.PI / 180, 0, 1);
                        Ints(arc.SweepAngle >= 360 ? 1 : 0);
                        break;
                    case PTextShape text:
                        Points(text.P0, text.End);
                        // mm on the paper; the width is a letter's.
                        Ints(0);
                        // This uses millimetres without scale. Math.Max avoids dividing by zero
                        // for empty text. Width 24 for "Hi" gives 12 * 0.3528 ≈ 4.23.
                        Doubles(text.Width / Math.Max(1, text.Text.Length) * PdfConverter.MmPerPoint, text.Height * PdfConverter.MmPerPoint, 0, text.Angle);
                        String("ＭＳ ゴシック");
                        String(text.Text);
                        break;
                }
            }
            // A zero word follows the last shape record.
            Words(0);
        }
    }
}
