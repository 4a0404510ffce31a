/*
 * Writes shapes as a text DXF in which each value follows its group code on its own line. The file
 * is a header naming the Shift JIS code page, one table defining a DASHED linetype, and an
 * entities section. Coordinates and sizes change from points to millimetres with no page offset,
 * and angles stay in degrees. Shapes other than the three record types add nothing.
 */
namespace PdfToJww
{
    public class DxfWriter : IWriter
    {
        public string Extension => ".dxf";

        public void Write(string path, List<PShape> shapes, double pageWidth, double pageHeight)
        {
            using var dxf = new StreamWriter(path, false, ConvertHelper.ShiftJis);
            // Invariant formatting keeps '.' as the decimal mark whatever the current culture is.
            void Add(params object[] items) => Array.ForEach(items, item => dxf.Write(FormattableString.Invariant($"{item}\r\n")));
            const double k = PdfConverter.MmPerPoint;
            Add(0, "SECTION", 2, "HEADER", 9, "$ACADVER", 1, "AC1009", 9, "$DWGCODEPAGE", 3, "ANSI_932", 0, "ENDSEC");
            // DASHED repeats every 3 units, a 2 dash then a 1 gap (negative means gap), which is
            // millimetres here.
            Add(0, "SECTION", 2, "TABLES", 0, "TABLE", 2, "LTYPE", 70, 1, 0, "LTYPE", 2, "DASHED", 70, 0, 3, "",
                72, 65, 73, 2, 40, 3.0, 49, 2.0, 49, -1.0, 0, "ENDTAB", 0, "ENDSEC", 0, "SECTION", 2, "ENTITIES");
            foreach (var shape in shapes)
            {
                switch (shape)
                {
                    case PLineShape line:
                        Add(0, "LINE", 8, 0, 6, line.Dashed ? "DASHED" : "BYLAYER",
                            10, line.P0.X * k, 20, line.P0.Y * k, 11, line.P1.X * k, 21, line.P1.Y * k);
                        break;
                    case PArcShape arc:
                        // DXF arcs run counterclockwise from 50 to 51, so start 350 with sweep 20
                        // ends at 370 rather than 10.
                        Add(0, "ARC", 8, 0, 6, arc.Dashed ? "DASHED" : "BYLAYER",
                            10, arc.Center.X * k, 20, arc.Center.Y * k, 40, arc.Radius * k,
                            50, arc.StartAngle, 51, arc.StartAngle + arc.SweepAngle);
                        break;
                    case PTextShape text:
                        Add(0, "TEXT", 8, 0, 10, text.P0.X * k, 20, text.P0.Y * k, 40, text.Height * k, 1, text.Text, 50, text.Angle);
                        break;
                }
            }
            Add(0, "ENDSEC", 0, "EOF");
        }
    }
}
