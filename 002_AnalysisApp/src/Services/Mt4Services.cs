/*
 * Installs the bundled MetaTrader scripts, indicators, experts and libraries into each terminal
 * data folder, and copies chosen analysis templates into a terminal's templates folder.
 * CopyFileToMt4 picks the file set for each folder by platform, OS bitness and Program.Url. Each
 * copy goes through CopyFile, which skips a destination that IsUpToDate reports as current.
 * Failures are collected in the static ErrorMessage, which CopyFileToMt4 clears at the start and
 * checks at the end to pick its message.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AnalysisApp.Entities;
using AnalysisApp.WebApi;
using Newtonsoft.Json;

namespace AnalysisApp.Services
{
    public class Mt4Services
    {
        /// <summary>
        /// Empty means no copy has failed since the last reset; each failure appends text plus a
        /// space, so after one failure it stays non-empty until reset.
        /// </summary>
        private static string ErrorMessage = "";

        public static void CopyFileToMt4(bool showMsg = true)
        {
            // Cleared first so a failure from an earlier run does not turn this run's message into
            // an error.
            ErrorMessage = "";
            var AppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"MetaQuotes\Terminal");

            // With no terminal data folder the method returns before any message, even when
            // showMsg is true.
            if (!Directory.Exists(AppDataFolder))
            {
                return;
            }

            var MTFolders = Directory.GetDirectories(AppDataFolder);
            if (!Directory.Exists(@"C:\Program Files\Trade Quo"))
            {
                Array.Resize(ref MTFolders, MTFolders.Length + 1);
                MTFolders[MTFolders.Length - 1] = @"C:\Program Files\Trade Quo";
            }

            foreach (var item in MTFolders)
            {
                var folder = Path.GetFileName(item);
                // Only folders whose name is exactly 32 characters are handled; a folder with
                // MQL4\Scripts is treated as MT4 and never checked for MQL5, so a folder with both
                // gets only the MT4 set.
                if (folder.Length == 32 && Directory.Exists(item + @"\MQL4\Scripts")) //MT4
                {
                    // CopyFile catches its own errors, so this catch only takes failures outside
                    // it, and those do not reach ErrorMessage.
                    try
                    {
                        string fileName, destFile;

                        fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt4\ST_Downloader.ex4");
                        destFile = Path.Combine(item, @"MQL4\Scripts\ST_Downloader.ex4");
                        CopyFile(fileName, destFile);

                        fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt4\ST_Publisher.ex4");
                        destFile = Path.Combine(item, @"MQL4\Scripts\ST_Publisher.ex4");
                        CopyFile(fileName, destFile); 
                        
                        fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt4\Analysis.mt4.dll");
                        destFile = Path.Combine(item, @"MQL4\Libraries\Analysis.mt4.dll");
                        CopyFile(fileName, destFile);

                        if (Program.Url.Contains("firstvendor.example"))
                        {
                            fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt4\ST_Profit.ex4");
                            destFile = Path.Combine(item, @"MQL4\Indicators\ST_Profit.ex4");
                            CopyFile(fileName, destFile);

                            fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt4\ST_Expert.ex4");
                            destFile = Path.Combine(item, @"MQL4\Experts\ST_Expert.ex4");
                            CopyFile(fileName, destFile);
                        }
                    }
                    catch
                    {
                    }
                }
                else if (folder.Length == 32 && Directory.Exists(item + @"\MQL5\Scripts")) //MT5
                {
                    try
                    {
                        string fileName, destFile;
                        // OS bitness picks the source set: a 64-bit OS gets the plain mt5 files
                        // and the other branch the _32bit variants, copied under the same
                        // destination names and without ST_Publisher or CandleSize.
                        if (Environment.Is64BitOperatingSystem)
                        {
                            fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\Analysis.mt5.dll");
                            destFile = Path.Combine(item, @"MQL5\Libraries\Analysis.mt5.dll");
                            CopyFile(fileName, destFile);

                            fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\ST_Downloader.ex5");
                            destFile = Path.Combine(item, @"MQL5\Scripts\ST_Downloader.ex5");
                            CopyFile(fileName, destFile);

                            fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\ST_Publisher.ex5");
                            destFile = Path.Combine(item, @"MQL5\Scripts\ST_Publisher.ex5");
                            CopyFile(fileName, destFile); 
                            
                            fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\CandleSize.ex5");
                            destFile = Path.Combine(item, @"MQL5\Indicators\CandleSize.ex5");
                            CopyFile(fileName, destFile);

                            // The host in Program.Url chooses the TMS or the ST profit and expert
                            // pair; only the ST choice adds FiboPlot01.
                            if (Program.Url.Contains("secondvendor.example"))
                            {
                                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\TMS_Profit.ex5");
                                destFile = Path.Combine(item, @"MQL5\Indicators\TMS_Profit.ex5");
                                CopyFile(fileName, destFile);

                                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\TMS_Expert.ex5");
                                destFile = Path.Combine(item, @"MQL5\Experts\TMS_Expert.ex5");
                                CopyFile(fileName, destFile);
                            }
                            else
                            {
                                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\ST_Profit.ex5");
                                destFile = Path.Combine(item, @"MQL5\Indicators\ST_Profit.ex5");
                                CopyFile(fileName, destFile);

                                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\ST_Expert.ex5");
                                destFile = Path.Combine(item, @"MQL5\Experts\ST_Expert.ex5");
                                CopyFile(fileName, destFile);

                                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\FiboPlot01.ex5");
                                destFile = Path.Combine(item, @"MQL5\Indicators\FiboPlot01.ex5");
                                CopyFile(fileName, destFile);
                            }
                        }
                        else
                        {
                            fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt4\Analysis.mt4.dll");
                            destFile = Path.Combine(item, @"MQL5\Libraries\Analysis.mt5.dll");
                            CopyFile(fileName, destFile);
                            
                            fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\ST_Downloader_32bit.ex5");
                            destFile = Path.Combine(item, @"MQL5\Scripts\ST_Downloader.ex5");
                            CopyFile(fileName, destFile);

                            if (Program.Url.Contains("secondvendor.example"))
                            {
                                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\TMS_Profit_32bit.ex5");
                                destFile = Path.Combine(item, @"MQL5\Indicators\TMS_Profit.ex5");
                                CopyFile(fileName, destFile);

                                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\TMS_Expert_32bit.ex5");
                                destFile = Path.Combine(item, @"MQL5\Experts\TMS_Expert.ex5");
                                CopyFile(fileName, destFile);
                            }
                            else
                            {
                                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\ST_Profit_32bit.ex5");
                                destFile = Path.Combine(item, @"MQL5\Indicators\ST_Profit.ex5");
                                CopyFile(fileName, destFile);

                                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mt5\ST_Expert_32bit.ex5");
                                destFile = Path.Combine(item, @"MQL5\Experts\ST_Expert.ex5");
                                CopyFile(fileName, destFile);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Only a single summary message is shown; the text gathered in ErrorMessage is not
            // included in it.
            if (showMsg)
            {
                if (ErrorMessage != "")
                    MessageBox.Show(Translation.T("Copy_script_error"));
                else
                    MessageBox.Show(Translation.T("Copy_script_ok"));
            }
        }

        /// <summary>
        /// Copies when the destination is missing, replaces it when IsUpToDate says it is stale,
        /// and leaves a current file alone. Returns true in those cases, or false on any exception
        /// after appending to ErrorMessage.
        /// </summary>
        private static bool CopyFile(string sourceFile, string destFile)
        {
            // Set to the destination path once its version info is read, so later errors name the
            // file; earlier errors append only a space, which still marks a failure.
            string version = "";
            try
            {
                if (!File.Exists(destFile))
                {
                    File.Copy(sourceFile, destFile);
                }
                else
                {
                    FileInfo destInfo = new FileInfo(destFile);
                    FileInfo sourceInfo = new FileInfo(sourceFile);

                    var destVersion = FileVersionInfo.GetVersionInfo(destFile);
                    version = destVersion.FileName;
                    var sourceVersion = FileVersionInfo.GetVersionInfo(sourceFile);

                    if (!IsUpToDate(destInfo, sourceInfo, destVersion, sourceVersion))
                    {
                        // Deleted first because this File.Copy does not overwrite; if the copy
                        // then fails, the next run finds the file missing and copies it again.
                        File.Delete(destFile);
                        File.Copy(sourceFile, destFile);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorMessage += version + " ";
                return false;
            }
        }

        /// <summary>
        /// Resolves both paths and checks, ignoring case, that path starts with baseFolder plus one
        /// trailing separator. With base C:\data\5 this rejects C:\data\50\a.tpl, and also
        /// C:\data\5\..\6\a.tpl, which resolves to C:\data\6\a.tpl.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            var root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsUpToDate(FileInfo destInfo, FileInfo sourceInfo, FileVersionInfo destVersion, FileVersionInfo sourceVersion)
        {
            return
                ((destInfo.LastWriteTime >= sourceInfo.LastWriteTime) &&
                (destVersion.FileVersion == sourceVersion.FileVersion ||
                new Version(destVersion.FileVersion) >= new Version(sourceVersion.FileVersion)));
        }

        /// <summary>
        /// For each analysis, copies its team template into mt4Path\templates as TemplateTMP.tpl,
        /// TemplateTMP1.tpl, TemplateTMP2.tpl and so on, downloading it first when it is not on
        /// disk. It then writes one symbol line and one period line per copied template to
        /// TemplateTMP.txt. Returns false when nothing was copied, when an entry is null, or on any
        /// exception, which is shown in a message box.
        /// </summary>
        public static bool CopyTemplateToM4(List<Analyze> analysis, string mt4Path)
        {
            try
            {
                string content = "";
                var copied = 0;
                for (var i = 0; i < analysis.Count(); i++)
                {
                    var analyze = analysis[i];
                    var destFile = Path.Combine(mt4Path, @"templates\TemplateTMP.tpl");
                    // The first template has no number. Templates are numbered by copies made, not
                    // by index, so a skipped entry keeps file n matching line pair n in
                    // TemplateTMP.txt.
                    if (copied > 0) destFile = Path.Combine(mt4Path, string.Format(@"templates\TemplateTMP{0}.tpl", copied));

                    // The slot is cleared before the null and folder checks, so a stale file at
                    // that number goes even when nothing replaces it; clearing it also lets
                    // File.Copy, which does not overwrite, succeed.
                    if (File.Exists(destFile))
                        File.Delete(destFile);

                    // A null entry stops the whole run with false, and TemplateTMP.txt is not
                    // written even if earlier templates were copied.
                    if (analyze == null) return false;

                    var teamFolder = Path.Combine(Program.DefaultPath, analyze.CloudTeamId.ToString());
                    var source = Path.Combine(Program.DefaultPath, analyze.CloudTeamId.ToString() + @"\" + analyze.TemplateFileName);
                    // A TemplateFileName that resolves outside the team folder, for example
                    // through ..\ parts, is skipped without counting, so the numbering is
                    // unaffected.
                    if (!IsInsideFolder(teamFolder, source))
                        continue;

                    // A file missing locally is requested through AnalysisApi.Download; when that
                    // returns false, the entry is skipped like a rejected name.
                    if (File.Exists(source) || AnalysisApi.Download(analyze.CloudTeamId,analyze.TemplateFileName))
                    {
                        File.Copy(source, destFile);
                        copied++;

                        // Two copies give symbol 1, period 1, symbol 2, period 2 on four lines;
                        // the Trim below drops the final line break.
                        content += string.Format("{0}\r\n{1}\r\n", analyze.Symbol, analyze.Period);
                    }
                }

                // When nothing was copied, content is empty, so the method returns false and
                // leaves any older TemplateTMP.txt in place.
                if (string.IsNullOrEmpty(content)) return false;
                File.WriteAllText(Path.Combine(Main.DefaultPath, "TemplateTMP.txt"), content.Trim());
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
    }
}
