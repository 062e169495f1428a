/*
 * Runs Form1's TEST button under xUnit, using environment variables to send the printer output to
 * a temp file and to force a status, then checks the exact bytes written or the message boxes
 * raised. The constructor gives each test a fresh file path, and Dispose deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace TestTSPL.Tests
{
    /// <summary>
    /// Presses TEST on Form1 as Program creates it, against the stand-in printer: the file that
    /// TSPL_USB names, and the status that TSPL_STATUS makes it report.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps one test from reading another's output file.
        /// </summary>
        readonly string label = Path.Combine(Path.GetTempPath(), "TestTSPL-" + Guid.NewGuid() + ".prn");

        public Form1Tests()
        {
            Environment.SetEnvironmentVariable("TSPL_USB", label);
            // Environment variables are process-wide, so this clears any status left by an earlier
            // theory case.
            Environment.SetEnvironmentVariable("TSPL_STATUS", null);
        }

        public void Dispose()
        {
            File.Delete(label);
        }

        /// <summary>Shows Form1, presses its button and returns the captions of the message boxes shown.</summary>
        static string[] PressTest()
        {
            var captions = new List<string>();
            using (var form = new Form1())
            using (var timer = new Timer { Interval = 200 })
            {
                // Any open form other than Form1 counts as a message box: its caption is recorded
                // and the box is closed so that the blocking click can return.
                timer.Tick += (sender, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                    {
                        captions.Add(box.Text);
                        box.Close();
                    }
                };
                form.Show();
                timer.Start();
                // Single() fails the test unless Form1 has exactly one button.
                form.Controls.OfType<Button>().Single().PerformClick();
            }
            return captions.ToArray();
        }

        [Fact]
        public void PrintsTheWholeLabel()
        {
            Assert.Empty(PressTest());

            var gbk = new byte[] { 0xD6, 0xD0, 0xB9, 0xFA };
            // The bitmap is 4 bytes wide by 32 rows, all 0xFF, so 128 data bytes follow the
            // header.
            var bitmap = "BITMAP 240,160,4,32,0," + new string('\xFF', 4 * 32);
            var expected = string.Join("\r\n", new[]
            {
                "CLS",
                "SIZE 80 mm,60 mm",
                "SPEED 2",
                "DENSITY 6",
                "GAP 1 mm,0 mm",
                "BARCODE 8,0,\"128\",50,1,0,2,2,\"128\"",
                "BARCODE 8,80,\"EAN14\",50,1,0,2,2,\"01234567890238\"",
                "BARCODE 8,160,\"EAN13\",50,1,0,2,2,\"012345678902\"",
                "BARCODE 8,240,\"UPCA\",50,1,0,2,2,\"01234567811\"",
                "BARCODE 8,300,\"UPCE\",50,1,0,2,2,\"012345\"",
                "QRCODE 8,330,H,3,A,0,M1,S7,\"\"1000000001\"\"",
                "QRCODE 120,330,H,3,A,0,M1,S7,\"\"11111111\"\"",
                "TEXT 200,200,\"TSS24.BF2\",0,1,1,\"" + Encoding.GetEncoding(28591).GetString(gbk) + "  NO.1\"",
                bitmap,
                "PRINT 1,1",
                ""
            });
            // Code page 28591 maps each byte to one char, so this compares the raw file bytes
            // exactly.
            Assert.Equal(expected, Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(label)));
        }

        [Theory]
        [InlineData("4")]
        [InlineData("0x41")]
        [InlineData("0x45")]
        public void StatusStopsTheJobWithAMessage(string status)
        {
            Environment.SetEnvironmentVariable("TSPL_STATUS", status);

            Assert.Equal(new[] { "TestTSPL" }, PressTest());
            // FileInfo.Length needs the file to exist, so this asserts it was created but nothing
            // was written.
            Assert.Equal(0, new FileInfo(label).Length);
        }

        [Fact]
        public void UnsetPortGivesOpenPortError()
        {
            Environment.SetEnvironmentVariable("TSPL_USB", null);

            Assert.Equal(new[] { "TestTSPL" }, PressTest());
            // With no port name the file is never created.
            Assert.False(File.Exists(label));
        }
    }
}
