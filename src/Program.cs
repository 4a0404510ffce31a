/*
 * Command-line entry point that parses switches and input paths into an Options instance, then
 * converts each listed PDF in order through ConvertHelper.ExecConversion with either a DXF or a
 * JWW writer. Console callbacks report progress, ask about overwriting and print errors. The
 * exitAction callback writes the shared exitCode local, and the file loop stops before the next
 * file once it is nonzero. Any exception that escapes reaches Main, which prints it to standard
 * error and returns 1.
 */
using PdfToJww;
using System;

namespace ptjc
{
    class Program
    {
        /// <summary>
        /// Exit code is 0 on success or help, 1 on failure or any exception, and 2 when a
        /// conversion is cancelled.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                return ExecCommand(args);
            }
            catch(Exception ex)
            {
                Console.Error.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }

        static int ExecCommand(string[] args)
        {
            // No arguments at all is an error; "-?" alone is enough to reach the usage text.
            if (args.Length <= 0)
            {
                throw new Exception("Invalid number of parameters.");
            }
            var opt = new Options();
            // Switches and file names may be interleaved; switches that take a value consume the
            // next argument by advancing i themselves.
            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                // Any argument starting with '-' is treated as a switch, so such an argument is
                // never taken as a file name.
                if (arg[0] == '-')
                {
                    switch (arg)
                    {
                        case "-dxf":  /* DXF指定 */
                            opt.ToDxf = true;
                            break;
                        case "-y":  /* 強制上書き可能に */
                            opt.EnableOverwrite = true;
                            break;
                        case "-u":  /* 表記ゆれを統一する */
                            opt.ConvertOptions.UnifyKanji = true;
                            break;
                        case "-d":  /* 点線に変換する */
                            opt.ConvertOptions.CombineDashedLine = true;
                            break;
                        case "-t":  /* 文字らしいものを文字に変換する */
                            opt.ConvertOptions.CombineText = true;
                            break;
                        case "-a":  /* 円弧を変換する */
                            opt.ConvertOptions.CreateArc = true;
                            break;
                        case "-s":  /* SCALE値指定 */
                            {
                                double scaleValue;
                                // GetNext throws its message when the switch is last; a value that
                                // fails to parse throws a separate error. For "-s 50 a.pdf" the
                                // scale becomes 50, i skips "50", and "a.pdf" is read next.
                                if (!double.TryParse(GetNext(args, i, $"{arg}: {Properties.Resources.ErrNeedsScaledenominator}"), out scaleValue))
                                {
                                    throw new Exception($"{arg}: {Properties.Resources.ErrValueIsNotNumber}");
                                }
                                opt.JwwScaleValue = scaleValue;
                                i++;
                            }
                            break;
                        case "-p":  /* 用紙サイズ指定 */
                            {
                                int paperCode;
                                // Same pattern as "-s": missing value and non-integer value each
                                // throw their own error.
                                if (!int.TryParse(GetNext(args, i, $"{arg}: {Properties.Resources.ErrNeedsPaperCode}"), out paperCode))
                                {
                                    throw new Exception($"{arg}: {Properties.Resources.ErrValueIsNotNumber}");
                                }
                                opt.JwwPaperCode = paperCode;
                                i++;
                            }
                            break;
                        case "-n":  /* ページ番号 */
                            {
                                // The page value is kept as text without checking and handed
                                // unchanged to ExecConversion.
                                opt.PageNumber = GetNext(args, i, $"{arg}: {Properties.Resources.ErrNeedsPageNumber}");
                                i++;
                            }
                            break;
                        // Returns at once, so arguments after "-?" are never parsed and no
                        // conversion runs.
                        case "-?": /* ヘルプ */
                            Console.Write(Properties.Resources.UsageMessage);
                            return 0;
                        default:
                            throw new Exception($"{arg}: {Properties.Resources.ErrUnknownParameter}");
                    }
                }
                else  /* 入力ファイルを登録 */
                {
                    opt.PdfFileList.Add(arg);
                }
            }
            int exitCode = 0;
            // Checked only after every argument, so a run made only of switches fails here.
            if (opt.PdfFileList.Count == 0)
            {
                throw new Exception(Properties.Resources.ErrNeedPdfFile);
            }
            foreach (var pdfFile in opt.PdfFileList)
            {
                // A fail or cancel reported for one file skips all remaining files.
                if (exitCode != 0)
                {
                    break;
                }
                // A new writer per file; only the JWW writer receives the scale and paper code.
                var writer = (opt.ToDxf) ? (IWriter)new DxfWriter() : new JwwWriter(opt.JwwScaleValue, opt.JwwPaperCode);
                ConvertHelper.ExecConversion(writer, pdfFile, opt.EnableOverwrite, opt.PageNumber, opt.ConvertOptions,
                    preActionFunc: (max, pageList) =>
                    {
                        Console.WriteLine("Start conversion: " + pdfFile);
                        return true;
                    },
                    postActionFunc: (pageList, index, dstPath) =>
                    {
                        // index is zero-based into pageList, so the first of three pages shows as
                        // "1/3".
                        Console.WriteLine($"Page:{pageList[index]} -> {dstPath} ({index + 1}/{pageList.Count})");
                        return true;
                    },
                    overwriteAction: (dstPath) =>
                    {
                        char yesno = ' ';
                        Console.Write($"\"{dstPath}\": {Properties.Resources.FileAlreadyExistOverwrite} ");
                        // Keys are read without echo until y or n in either case; any other key is
                        // ignored.
                        do
                        {
                            var c = Console.ReadKey(true).KeyChar;
                            switch (c)
                            {
                                case 'Y':
                                case 'y':
                                    yesno = 'y';
                                    break;
                                case 'N':
                                case 'n':
                                    yesno = 'n';
                                    break;
                            }
                        } while (yesno == ' ');
                        Console.WriteLine(yesno);
                        // Answering n yields CancelCurrent rather than Overwrite.
                        return (yesno == 'y') ? ConvertHelper.OverwriteCode.Overwrite : ConvertHelper.OverwriteCode.CancelCurrent;
                    },
                    errorAction: (ex) =>
                    {
                        // Goes to standard output and does not change exitCode itself.
                        Console.WriteLine("Error: " + ex.Message);
                    },
                    exitAction: (code) =>
                    {
                        // A code not listed here leaves exitCode as it was.
                        switch (code)
                        {
                            case ConvertHelper.ExitCode.Complete:
                                exitCode = 0;
                                break;
                            case ConvertHelper.ExitCode.Fail:
                                exitCode = 1;
                                break;
                            case ConvertHelper.ExitCode.Cancel:
                                Console.WriteLine("Canceled");
                                exitCode = 2;
                                break;
                        }
                    });
            }
            // Zero when every file completed; otherwise the code of the file that stopped the
            // loop.
            return exitCode;
        }

        /// <summary>
        /// Returns the argument after position i without advancing; the caller increments i. Throws
        /// with the given message when i is the last index.
        /// </summary>
        static string GetNext(string[] args, int i, string message)
        {
            if (i + 1 < args.Length)
            {
                return args[i + 1];
            }
            throw new Exception(message);
        }
    }
}
