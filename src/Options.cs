/*
 * Carries the command-line settings, preset with defaults that apply when a switch is absent;
 * Program fills one instance and reads it per file.
 */
using PdfToJww;
using System.Collections.Generic;

namespace ptjc
{
    class Options
    {
        public bool ToDxf = false;
        public bool EnableOverwrite = false;
        public PdfConverter.ConvertOptions ConvertOptions = new PdfConverter.ConvertOptions(false, false, false, false);
        public double JwwScaleValue = 1.0;
        public int JwwPaperCode = 3;
        public List<string> PdfFileList = new List<string>();
        public string PageNumber = "1";
    }
}
