/*
 * Runs the built printer as a separate Mono process and checks its effects from outside. One check
 * reads a PDF that the print queue drops into the user's PDF folder, using pdfinfo and pdftotext.
 * The other finds and dismisses an OK message box with xdotool, then reads the line the printer
 * appends to its log file. Files and windows are polled with sleeps and a bounded number of tries,
 * because each result appears only some time after the process starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Ticket.Tests
{
    /// <summary>
    /// Runs the built Impresion.exe under Mono, as its users start it; needs a display (xvfb-run)
    /// and the CUPS queue PDF.
    /// </summary>
    public class PrinterTests
    {
        /// <summary>
        /// Five levels up from the test output folder, then into the printer's Debug build output.
        /// </summary>
        private static readonly string ExeDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/Impresion/bin/Debug/net48"));
        private static readonly string Log = Path.Combine(ExeDir, "gir002001r.txt");

        private static Process StartPrinter(params string[] args)
        {
            var arguments = new[] { Path.Combine(ExeDir, "Impresion.exe") }.Concat(args);
            // Making the temp folder the working directory lets the bare file name from
            // WriteTicket resolve there.
            return Process.Start(new ProcessStartInfo("mono", arguments) { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() });
        }

        private static string Run(string file, params string[] args)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Reading all output before WaitForExit keeps a full output pipe from blocking
                // both the child and the wait.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Writes 100 rows: a first row, then a row for each i from 2 to 100 chosen by i % 5, so
        /// row 75 (75 % 5 = 0) is a long description row.
        /// </summary>
        private static string WriteTicket()
        {
            var rows = new List<string> { "Primera página" };
            for (int i = 2; i <= 100; i++)
            {
                switch (i % 5)
                {
                    case 0: rows.Add($"Descripción {i} del artículo con un nombre largo"); break;
                    case 1: rows.Add("--"); break;
                    case 2: rows.Add($"$ Total {i}"); break;
                    case 3: rows.Add($"*{i}*"); break;
                    default: rows.Add($"Artículo {i}"); break;
                }
            }
            // Passed as users do, relative to the printer's working directory.
            File.WriteAllLines(Path.Combine(Path.GetTempPath(), "ticket-prueba.txt"), rows, Encoding.Latin1);
            return "ticket-prueba.txt";
        }

        /// <summary>
        /// Limits pdftotext to one page printed to standard output, and returns that page's first
        /// non-blank trimmed line.
        /// </summary>
        private static string FirstRow(string pdf, int page)
        {
            return Run("pdftotext", "-f", page.ToString(), "-l", page.ToString(), pdf, "-")
                .Split('\n').Select(l => l.Trim()).First(l => l.Length > 0);
        }

        [Fact]
        public void PrintsTicketOverTwoPagesToQueue()
        {
            string ticket = WriteTicket();
            string pdfDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            Directory.CreateDirectory(pdfDir);
            // Snapshot of the files already there, so the new PDF is the one missing from this
            // list.
            var before = Directory.GetFiles(pdfDir);

            using (var printer = StartPrinter(ticket, "PDF"))
                Assert.True(printer.WaitForExit(60000));

            string pdf = null, info = "";
            // Polls once a second, up to 60 tries, until a new file exists and pdfinfo reports its
            // page count.
            for (int i = 0; i < 60 && !info.Contains("Pages:"); i++)
            {
                Thread.Sleep(1000);
                pdf = Directory.GetFiles(pdfDir).Except(before).FirstOrDefault();
                if (pdf != null)
                    info = Run("pdfinfo", pdf);
            }
            Assert.Matches(@"Pages:\s+2\n", info);
            Assert.Equal("Primera pagina", FirstRow(pdf, 1));
            // These expectations mean page one holds rows 1 to 74, and the text read back has no
            // accents and ends after "con".
            Assert.Equal("Descripcion 75 del articulo con", FirstRow(pdf, 2));
        }

        private static void AssertShowsAndLogs(string message, params string[] args)
        {
            File.Delete(Log);
            using (var printer = StartPrinter(args))
            {
                try
                {
                    string box = "";
                    // Up to 120 tries half a second apart, until xdotool finds a visible window
                    // named exactly OK.
                    for (int i = 0; i < 120 && box.Length == 0; i++)
                    {
                        Thread.Sleep(500);
                        box = Run("xdotool", "search", "--onlyvisible", "--name", "^OK$").Trim();
                    }
                    Assert.NotEqual("", box);
                    Run("xdotool", "key", "--window", box.Split('\n')[0], "Return");

                    string logged = "";
                    // Waits up to 30 seconds for the log to end with a colon followed by the
                    // message.
                    for (int i = 0; i < 60 && !logged.EndsWith(":" + message); i++)
                    {
                        Thread.Sleep(500);
                        logged = File.Exists(Log) ? File.ReadAllText(Log) : "";
                    }
                    Assert.EndsWith(":" + message, logged);
                }
                finally
                {
                    printer.Kill();
                }
            }
        }

        [Fact]
        public void ShowsAndLogsWrongArguments()
        {
            string ticket = WriteTicket();
            // A single argument gives the count error; an empty second argument gives the printer
            // error.
            AssertShowsAndLogs("El número de parámetros esta incorrecto", ticket);
            AssertShowsAndLogs("Impresora no valida", ticket, "");

            // The log writes a message as it is, braces included.
            string log = Path.Combine(Path.GetTempPath(), "log-prueba.txt");
            new Archivo().CreaLog(log, "Error {0}");
            Assert.EndsWith(":Error {0}", File.ReadAllText(log));
        }
    }
}
