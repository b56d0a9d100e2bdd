/*
 * These tests run the built MovieLibReader program end to end and check the report it prints. Each
 * test builds an XML library, and Run writes it into a fresh temporary folder as MovieLibrary.xml,
 * then starts the program through dotnet. The tests cover the film count, the watching time, the
 * top list and the error messages. Run also requires a zero exit code and deletes the folder in a
 * finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace MovieLibReader.Tests
{
    public class ProgramTests
    {
        // Starts the built program as a user does: in a fresh folder, with the given
        // MovieLibrary.xml (none when null), standard input closed; returns what it prints.
        static string Run(string libraryXml)
        {
            string workDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(workDir);
            try
            {
                if (libraryXml != null)
                {
                    File.WriteAllText(Path.Combine(workDir, "MovieLibrary.xml"), libraryXml);
                }

                var startInfo = new ProcessStartInfo("dotnet")
                {
                    WorkingDirectory = workDir,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = Encoding.UTF8,
                };
                startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "MovieLibReader.dll"));
                // Invariant globalization makes number formatting independent of the machine's
                // culture, so the expected strings keep '.' as the decimal separator, as in
                // 1361.3.
                startInfo.Environment["DOTNET_SYSTEM_GLOBALIZATION_INVARIANT"] = "1";

                using (Process process = Process.Start(startInfo))
                {
                    // If the program reads from standard input, it gets end of stream instead of
                    // waiting forever.
                    process.StandardInput.Close();
                    // Output is read to the end before WaitForExit, so a full output pipe cannot
                    // block the child while the test waits for it to exit.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    Assert.Equal(0, process.ExitCode);
                    return output;
                }
            }
            finally
            {
                Directory.Delete(workDir, true);
            }
        }

        static string Movie(string firstName, string firstOrg, int length, int viewCount)
        {
            // Only the first name takes the caller's org, and the second name is always "Other"
            // with org 1.
            return "<movie><name_list><name org=\"" + firstOrg + "\">" + firstName + "</name>"
                + "<name org=\"1\">Other</name></name_list>"
                + "<length>" + length + "</length><view_count>" + viewCount + "</view_count></movie>";
        }

        [Fact]
        public void ReportsCountWatchingTimeAndTopListWithoutNonOriginalFirstNames()
        {
            string output = Run("<library>"
                + Movie("Alpha", "1", 60, 3)
                + Movie("Translated", "0", 100, 5)
                + Movie("Gamma", "1", 90, 900)
                + "</library>");

            Assert.Contains("Всього фiльмiв: 3", output);
            // 60*3 + 100*5 + 90*900 = 81680 minutes = 1361.33 hours = 56.72 days = 1.83 months of 31 days.
            Assert.Contains("Часу витрачено: 81680 хв., 1361.3 год., 56.7 дн., 1.8 мiс.", output);
            Assert.Contains("Топ 10 фiльмiв за кiлькiстю переглядiв:", output);
            // Line endings are normalized so the check holds on both Windows and Unix.
            Assert.Contains("1. Gamma (900)\n2. Alpha (3)\n", output.Replace("\r\n", "\n"));
            // The film whose first name has org 0 still counts toward the total and the time but
            // is left out of the top list.
            Assert.DoesNotContain("Translated", output);
            Assert.DoesNotContain("3. ", output);
        }

        [Fact]
        public void ListsOnlyTenWhenMoreFilmsQualify()
        {
            // View counts run from 1 to 11, so the top ten goes from Film11 down to Film2, and
            // Film1 drops out.
            string output = Run("<library>"
                + string.Concat(Enumerable.Range(1, 11).Select(i => Movie("Film" + i, "1", 100, i)))
                + "</library>");

            Assert.Contains("Всього фiльмiв: 11", output);
            Assert.Contains("1. Film11 (11)", output);
            Assert.Contains("10. Film2 (2)", output);
            Assert.DoesNotContain("11. ", output);
            Assert.DoesNotContain("Film1 (1)", output);
        }

        [Fact]
        public void ReportsMissingFile()
        {
            string output = Run(null);

            Assert.Contains("Файл \"MovieLibrary.xml\" не знайдено", output);
            Assert.DoesNotContain("Всього", output);
        }

        [Fact]
        public void ReportsMalformedXmlWithLineAndPosition()
        {
            string output = Run("<library>\n  <movie></film>\n</library>");

            // Position 12 is where the name film begins in the mismatched end tag, after two
            // spaces and <movie></.
            Assert.Contains("Помилка файлу, рядок 2 позицiя 12.", output);
            Assert.DoesNotContain("Всього", output);
        }
    }
}
