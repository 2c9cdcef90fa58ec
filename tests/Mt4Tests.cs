/*
 * Calls the static functions of Analysis.mt4.Program, which read and write files in the BelleNo
 * folder under ApplicationData. The first test feeds them a TemplateTMP.txt list of symbol and
 * period lines. The second test puts a shell script's path in BelleNo/path, so the program the
 * library starts is that script, which records its arguments one per line. The arguments contain
 * quotes, spaces and trailing backslashes, and each must arrive unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using Mt4 = Analysis.mt4.Program;

namespace AnalysisApp.Tests
{
    /// <summary>
    /// The library's folder is ApplicationData/BelleNo, fixed when it loads: the test run sets
    /// XDG_CONFIG_HOME to a fresh folder before it starts.
    /// </summary>
    public class Mt4Tests
    {
        static readonly string BelleNo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelleNo");

        [Fact]
        public void Template_list_is_read_in_pairs_and_an_unpaired_last_line_is_dropped()
        {
            Directory.CreateDirectory(BelleNo);
            // Five lines give two symbol/period pairs; the lone USDJPY has no period, so the count
            // is 2.
            File.WriteAllText(Path.Combine(BelleNo, "TemplateTMP.txt"), "EURUSD\r\n60\r\nGBPUSD\r\n240\r\nUSDJPY");

            Assert.Equal(2, Mt4.GetCountAnalysis());
            Assert.Equal(("EURUSD", 60), (Mt4.GetSymbol(), Mt4.GetPeriod()));
            Assert.Equal(("GBPUSD", 240), (Mt4.GetSymbol2(1), Mt4.GetPeriod2(1)));
        }

        [Fact]
        public void Arguments_with_quotes_spaces_and_trailing_backslashes_reach_the_program_unchanged()
        {
            var script = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, "pts");
            // The script writes to .tmp and then renames it to .out, so the polling below never
            // reads a half-written file.
            File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.out\"\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            Directory.CreateDirectory(BelleNo);
            File.WriteAllText(Path.Combine(BelleNo, "path"), script);

            // Trailing backslashes and embedded quotes are the cases most easily broken when
            // arguments are joined into one command line.
            string note = "say \"hi\" to C:\\dir\\", file = "C:\\My \"Files\"\\", broker = "Broker \\\"X\\\" Ltd\\";
            string[] Received(Action call)
            {
                File.Delete(script + ".out");
                call();
                // Waits up to 100 × 100 ms for the script's output file to appear.
                for (int i = 0; i < 100 && !File.Exists(script + ".out"); i++)
                    Thread.Sleep(100);
                return File.ReadAllLines(script + ".out");
            }

            Assert.Equal(new[] { "EURUSD", "60", file }, Received(() => Mt4.SendAnalysis("EURUSD", 60, file)));
            Assert.Equal(new[] { "EURUSD", note, "240", file, "7" }, Received(() => Mt4.AutoSendAnalysis("EURUSD", note, 240, file, 7)));
            // The numeric team id arrives as the text "1234", in the first place.
            Assert.Equal(new[] { "1234", broker, "EURUSD", file }, Received(() => Mt4.DownloadTemplate(1234, broker, "EURUSD", file)));
        }
    }
}
