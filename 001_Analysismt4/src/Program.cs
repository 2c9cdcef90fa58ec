/*
 * Exposes static methods that unmanaged callers can invoke with wide strings, serving an MT4
 * terminal. Most of them locate an external program through a "path" file kept in a folder under
 * the user's roaming application data, then launch it with command-line arguments built from
 * escaped values. The getters re-read TemplateTMP.txt from the same folder as alternating symbol
 * and period entries. GetLicense fetches a license string over HTTP and returns an empty string on
 * any failure.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net.Http;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Analysis.mt4
{
    public class Program
    {
        public static string url = "https://belleno.example/Identity/Account/Register";
        /// <summary>
        /// Folder that holds both the "path" file and TemplateTMP.txt.
        /// </summary>
        private static string DefaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelleNo");

        public static int TestExport(int left, int right)
        {
            return left + right;
        }

        /// <summary>
        /// Reads the whole "path" file, untrimmed, and returns it only if that exact text names an
        /// existing file. The file must therefore hold the bare path with no trailing line break.
        /// Every failure shows a message box and returns "", which the launchers treat as "do not
        /// start anything".
        /// </summary>
        private static string SendAnalysisExe()
        {
            var pathFile = Path.Combine(DefaultPath, "path");
            if (!File.Exists(pathFile))
            {
                MessageBox.Show("Przed rozpoczęciem pracy należy skonfigurować program PTS", "(ERROR 1)");
            }
            else
            {
                try
                {
                    string path = "";
                    using (StreamReader sr = new StreamReader(pathFile))
                    {
                        path = sr.ReadToEnd();
                    }
                    if (File.Exists(path))
                        return path;
                    else
                    {
                        MessageBox.Show("Zainstaluj i uruchom aplikację Team Analysis.", "(ERROR 2)");
                    }
                }
                catch (IOException e)
                {
                    MessageBox.Show("Przed rozpoczęciem pracy należy skonfigurować program Team Analysis\r\n" + e.Message, "(ERROR 3)");
                }
            }
            return "";

        }

        /// <summary>
        /// Prepares a value for placement inside double quotes under the usual Windows
        /// argument-splitting rules, returning null or empty unchanged. Backslashes stay literal
        /// unless they precede a quote. A run of n backslashes before a quote becomes 2n+1
        /// backslashes followed by the quote, so a\"b becomes a\\\"b. A trailing run is doubled so
        /// the caller's closing quote stays unescaped, turning C:\dir\ into C:\dir\\.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            var sb = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    // Backslashes are counted rather than written, because how many to emit
                    // depends on the character that follows the run.
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                sb.Append(ch);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }

        /// <summary>
        /// Same argument order as AutoSendAnalysis with the team id fixed at 0. The symbol is
        /// neither quoted nor escaped, so it must not contain spaces or quotes. Process.Start
        /// returns without waiting for the program to finish.
        /// </summary>
        public static void AutoSendAnalysisOld([MarshalAs(UnmanagedType.LPWStr)] string symbol, [MarshalAs(UnmanagedType.LPWStr)] string note, Int32 period, [MarshalAs(UnmanagedType.LPWStr)] string urlImg)
        {
            var exePath=SendAnalysisExe();
            if(exePath!="")
                System.Diagnostics.Process.Start(exePath, symbol+ " \"" + EscapeArgument(note) + "\" " + period.ToString()+ " \"" + EscapeArgument(urlImg)+ "\" " + 0.ToString());
        }
        public static void AutoSendAnalysis([MarshalAs(UnmanagedType.LPWStr)] string symbol, [MarshalAs(UnmanagedType.LPWStr)] string note, Int32 period, [MarshalAs(UnmanagedType.LPWStr)] string urlImg,Int32 teamId)
        {
            var exePath = SendAnalysisExe();
            if (exePath != "")
                System.Diagnostics.Process.Start(exePath, symbol + " \"" + EscapeArgument(note) + "\" " + period.ToString() + " \"" + EscapeArgument(urlImg) + "\" " + teamId.ToString());
        }
        /// <summary>
        /// Passes the symbol, then the period, then the quoted template path, followed by a
        /// trailing space.
        /// </summary>
        public static void SendAnalysis([MarshalAs(UnmanagedType.LPWStr)] string symbol, Int32 period, [MarshalAs(UnmanagedType.LPWStr)] string templatePath)
        {
            var exePath = SendAnalysisExe();
            if (exePath != "")
                System.Diagnostics.Process.Start(exePath, symbol + " " + period.ToString() + " \"" + EscapeArgument(templatePath) + "\" ");
        }
        public static void DownloadTemplateTest(Int32 accountNr, [MarshalAs(UnmanagedType.LPWStr)] string brocker, [MarshalAs(UnmanagedType.LPWStr)] string symbol, [MarshalAs(UnmanagedType.LPWStr)] string mt4path)
        {
            DownloadTemplate(accountNr, brocker, symbol, mt4path);
        }
        /// <summary>
        /// Unlike the other launchers, this one blocks the caller until the started program exits.
        /// The account number is quoted but has no escaping applied, which a number never needs.
        /// </summary>
        public static void DownloadTemplate(Int32 accountNr, [MarshalAs(UnmanagedType.LPWStr)] string brocker, [MarshalAs(UnmanagedType.LPWStr)] string symbol, [MarshalAs(UnmanagedType.LPWStr)] string mt4path)
        {
            var exePath = SendAnalysisExe();
            if (exePath != "")
            {
                using (Process myProcess = new Process())
                {
                    myProcess.StartInfo.FileName = exePath;
                    myProcess.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\" {2} \"{3}\"",
                         accountNr, EscapeArgument(brocker), symbol, EscapeArgument(mt4path));
                    myProcess.Start();
                    myProcess.WaitForExit();
                }
            }
        }

        /// <summary>
        /// Splitting on '\r' leaves the '\n' of each "\r\n" ending at the start of the next entry,
        /// and Trim removes it. A missing file, a short file, or a non-numeric entry throws.
        /// </summary>
        public static Int32 GetPeriod()
        {
            return Int32.Parse(File.ReadAllText(Path.Combine(DefaultPath, "TemplateTMP.txt")).Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries)[1].Trim());
        }

        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string GetSymbol()
        {
            return File.ReadAllText(Path.Combine(DefaultPath, "TemplateTMP.txt")).Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
        }

        /// <summary>
        /// Entry pair nr holds the symbol at index 2*nr and the period at 2*nr+1. For
        /// "EURUSD\r\n60\r\nGBPUSD\r\n240\r\n", nr=1 reads "\n240", which yields 240.
        /// </summary>
        public static Int32 GetPeriod2(Int32 nr)
        {
            return Int32.Parse(File.ReadAllText(Path.Combine(DefaultPath, "TemplateTMP.txt")).Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries)[2 * nr + 1].Trim());
        }

        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string GetSymbol2(Int32 nr)
        {
            return File.ReadAllText(Path.Combine(DefaultPath, "TemplateTMP.txt")).Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries)[2 * nr].Trim();
        }

        public static Int32 GetCountAnalysis()
        {
            // That same text splits into five entries, the last being a lone "\n", and integer
            // division gives 5/2=2 pairs, discarding the odd leftover.
            return File.ReadAllText(Path.Combine(DefaultPath, "TemplateTMP.txt")).Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries).Count() / 2;
        }
        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string GetLicense([MarshalAs(UnmanagedType.LPWStr)] string mt4, int produktId)
        {
            // The request waits synchronously through Result, with mt4 and produktId inserted into
            // the query exactly as given.
            HttpClient client = new HttpClient();
            try
            {              
                return client.GetStringAsync(String.Format("https://velvirel.example/api/MT4/GetLicense?mt4={0}&product={1}", mt4, produktId)).Result;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
