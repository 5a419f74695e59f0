/*
 * Acceptance tests for the batch-splitting service. Each test builds a ServiceHost with setting
 * overrides and writes sample PDF or TIFF batches into the source folder. It then starts the
 * service, polls with Samples.WaitFor until the expected files appear and stops the service before
 * asserting on the output, processed, exception, verification and OCR folders, the log or private
 * fields. The host's log is passed as the failure message of each wait. Mime.Text decodes mail
 * bodies that SmtpSink captures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;
using ZXing;

namespace Tests
{
    public class ServiceTests
    {
        public ServiceTests()
        {
            // xUnit creates a new instance per test, so this runs before every test.
            Samples.LoadMagick();
        }

        [Fact]
        public void StartLogsItsSettingsAndStopIsLogged()
        {
            using (ServiceHost svc = new ServiceHost())
            {
                svc.Start();
                // Log is read after Start returns, so settings logged during OnStart are already
                // in the files.
                Assert.Contains("Crawler: " + svc.Folder("in"), svc.Log());
                Assert.Contains("CymemexDDCServer - Processing started", svc.Log());
                svc.Stop();
                Assert.Contains("CymemexDDCServer - Processing finished", svc.Log());
            }
        }

        [Fact]
        public void WithoutIniTheStartFailsWithTheErrorLogged()
        {
            using (ServiceHost svc = new ServiceHost())
            {
                File.Delete(svc["TeldaNor.ini"]);
                // The host wrote the .ini in its constructor. Deleting it afterwards makes OnStart
                // throw, and ServiceHost.Call rethrows the original InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => svc.Start());
                Assert.Contains("This software uses .ini file that cannot be found", svc.Log());
            }
        }

        [Fact]
        public void SplitsPdfBatchesByBarcodeIntoTheMirroredSubfolder()
        {
            using (ServiceHost svc = new ServiceHost())
            {
                Directory.CreateDirectory(svc["in/Dept A"]);
                // Pages are DOC001, a page without a code, then DOC002 as a Data Matrix. The page
                // without a code joins the part before it, giving two pages for DOC001 and one for
                // DOC002. The "Dept A" subfolder is expected to be mirrored in out and proc.
                Samples.Pdf(svc["in/Dept A/ScanMixed-1.pdf"], Samples.Page("DOC001"), Samples.Page(), Samples.Page("DOC002", BarcodeFormat.DATA_MATRIX));
                svc.Start();
                // The source moving to proc marks the batch as done.
                Assert.True(Samples.WaitFor(() => File.Exists(svc["proc/Dept A/ScanMixed-1.pdf"])), svc.Log());
                svc.Stop();
                Assert.Equal(2, Samples.PdfPageCount(svc["out/Dept A/DOC001.pdf"]));
                Assert.Equal(1, Samples.PdfPageCount(svc["out/Dept A/DOC002.pdf"]));
                Assert.False(File.Exists(svc["in/Dept A/ScanMixed-1.pdf"]));
            }
        }

        [Fact]
        public void SplitsTiffIntoTiffsAndRoutesFilesWithoutLeadingBarcodeToExceptions()
        {
            using (ServiceHost svc = new ServiceHost())
            {
                Samples.Tiff(svc["in/scan.tif"], Samples.Page("DOC010"), Samples.Page());
                // The only code in nocode.pdf is on its second page. The whole file is expected in
                // err, and no DOC011 part is written.
                Samples.Pdf(svc["in/nocode.pdf"], Samples.Page(), Samples.Page("DOC011"));
                svc.Start();
                Assert.True(Samples.WaitFor(() => File.Exists(svc["proc/scan.tif"]) && File.Exists(svc["err/nocode.pdf"])), svc.Log());
                svc.Stop();
                using (var tif = new Vintasoft.Imaging.Codecs.ImageFiles.Tiff.TiffFile(svc["out/DOC010.tif"]))
                {
                    Assert.Equal(2, tif.Pages.Count);
                }
                Assert.False(File.Exists(svc["out/DOC011.pdf"]));
            }
        }

        [Fact]
        public void TiffPartsBecomePdfsWithTifToPdf()
        {
            // The same TIFF input as the plain split, but the two-page part is expected as a PDF.
            using (ServiceHost svc = new ServiceHost("TifToPdf=True"))
            {
                Samples.Tiff(svc["in/scan.tif"], Samples.Page("DOC012"), Samples.Page());
                svc.Start();
                Assert.True(Samples.WaitFor(() => File.Exists(svc["proc/scan.tif"])), svc.Log());
                svc.Stop();
                Assert.Equal(2, Samples.PdfPageCount(svc["out/DOC012.pdf"]));
            }
        }

        [Fact]
        public void ExtractsTablesOrSendsToVerificationOrExceptions()
        {
            // Six sources are used: two grid pages, a grid and a plain page, two grid pages under
            // a name without page numbers, three plain pages (over the limit of 2), a one-page
            // grid TIFF, and a grid page whose export path is blocked.
            using (ServiceHost svc = new ServiceHost("OEMVersion=5311", "TableExtractionMaxPages=2"))
            {
                Samples.Pdf(svc["in/report 1-2.pdf"], Samples.Page(grid: true), Samples.Page(grid: true));
                Samples.Pdf(svc["in/mixed 1-2.pdf"], Samples.Page(grid: true), Samples.Page());
                Samples.Pdf(svc["in/nolist.pdf"], Samples.Page(grid: true), Samples.Page(grid: true));
                Samples.Pdf(svc["in/big.pdf"], Samples.Page(), Samples.Page(), Samples.Page());
                Samples.Tiff(svc["in/sheet 1.tif"], Samples.Page(grid: true));
                // The export cannot be written: a folder holds its name.
                Samples.Pdf(svc["in/blocked 1.pdf"], Samples.Page(grid: true));
                Directory.CreateDirectory(svc["out/blocked 1.xlsx"]);
                svc.Start();
                // Every one of the six sources leaves the source folder for proc or err, so six
                // files across those two folders means all are handled.
                Assert.True(Samples.WaitFor(() => Directory.GetFiles(svc.Folder("proc")).Length + Directory.GetFiles(svc.Folder("err")).Length == 6), svc.Log());
                svc.Stop();
                using (ZipArchive xlsx = ZipFile.OpenRead(svc["out/report 1-2.xlsx"]))
                {
                    // Counts the cell elements in the first worksheet of the .xlsx, which is a zip
                    // archive.
                    Assert.Equal(18, System.Text.RegularExpressions.Regex.Matches(
                        new StreamReader(xlsx.GetEntry("xl/worksheets/sheet1.xml").Open()).ReadToEnd(), "<c ").Count);
                }
                Assert.Contains("Táblák", File.ReadAllText(svc["out/report 1-2.txt"]));
                // Both mixed and nolist need manual verification and each leave a .cor file in the
                // verification folder.
                Assert.True(File.Exists(svc["man/mixed 1-2.cor"]));
                Assert.True(File.Exists(svc["man/nolist.cor"]));
                Assert.True(File.Exists(svc["err/big.pdf"]));
                Assert.True(File.Exists(svc["err/blocked 1.pdf"]));
                Assert.True(File.Exists(svc["proc/report 1-2.pdf"]));
                Assert.True(File.Exists(svc["proc/sheet 1.tif"]));
            }
        }

        [Fact]
        public void SplitPartsGoThroughTheOcrServerIntoTheOcrFolder()
        {
            // A sending period of 1 and a local server name turn OCR on. The timer is fired by
            // hand below rather than waited for.
            using (ServiceHost svc = new ServiceHost("OCRServerSendingPeriod=1", "OCRServerName=localhost"))
            {
                Samples.Pdf(svc["in/Batch.PDF"], Samples.Page("DOC020"));
                Samples.Tiff(svc["in/scan.tif"], Samples.Page("DOC021"), Samples.Page());
                svc.Start();
                Assert.True(Samples.WaitFor(() => File.Exists(svc["out/DOC020.pdf"]) && File.Exists(svc["out/DOC021.tif"])
                    && File.Exists(svc["proc/scan.tif"])), svc.Log());
                // OCR starts only after the split parts and the processed TIFF exist, so all parts
                // are present when the handler runs.
                svc.Tick("OCRTimer_Elapsed");
                Assert.True(Samples.WaitFor(() => !File.Exists(svc["out/DOC020.pdf"]) && !File.Exists(svc["out/DOC021.tif"])), svc.Log());
                svc.Stop();
                Assert.Equal(1, Samples.PdfPageCount(svc["ocr/DOC020.pdf"]));
                // The two-page TIFF part comes back from OCR as a two-page PDF.
                Assert.Equal(2, Samples.PdfPageCount(svc["ocr/DOC021.pdf"]));
            }
        }

        [Fact]
        public void MailsTheTestMessageAtStartAndReportsOnlyNewExceptionFiles()
        {
            // Usings dispose in reverse order, so the service stops before the sink closes.
            using (SmtpSink smtp = new SmtpSink())
            using (ServiceHost svc = new ServiceHost("SMTPServer=localhost", "SMTPPort=" + smtp.Port, "MailSender=ddc@example.com",
                "MailRecipient=ops@example.com", "MailSendingPeriod=1", "MailSendOnStart=True", "MailAlertOnNewFilesOnly=True"))
            {
                File.WriteAllText(svc["err/old.pdf"], "x");
                // The .sent file marks old.pdf as already reported. new.pdf has no marker, so only
                // it counts as new.
                File.WriteAllText(svc["err/old.sent"], "");
                File.WriteAllText(svc["err/new.pdf"], "x");
                svc.Start();
                // With MailSendOnStart the first message arrives without any timer tick.
                Assert.True(Samples.WaitFor(() => smtp.Messages.Count == 1, 20), svc.Log());
                Assert.Contains("Test message from Cymemex DDC Software", Mime.Text(smtp.Messages[0]));
                svc.Tick("UzenetTimer_Elapsed");
                // The service writes new.sent after reporting new.pdf, so its appearance means the
                // second message was sent.
                Assert.True(Samples.WaitFor(() => File.Exists(svc["err/new.sent"]), 20), svc.Log());
                svc.Stop();
                string report = Mime.Text(smtp.Messages[1]);
                Assert.Contains("new.pdf", report);
                Assert.DoesNotContain("old.pdf", report);
            }
        }

        [Fact]
        public void OutOfRangeOrUnreadableSettingsFallBackToDefaults()
        {
            // Every value is out of range or unreadable, and each assertion below names the
            // fallback. For example, MaxTasks=9 leaves maksztask at 1, FileRetentionDays=-1 gives
            // 7, and a 12-character Prefix gives an empty prefix.
            using (ServiceHost svc = new ServiceHost("MaxTasks=9", "TableExtractionMaxPages=5000", "TableExtractionManualVerificationThreshold=100",
                "FileRetentionDays=-1", "ProcessingStartDelayInSecs=soon", "MailMaxLineNumbers=50", "Prefix=ABCDEFGHIJKL", "OEMVersion=x"))
            {
                svc.Start();
                svc.Stop();
                // Fields are read after OnStart has parsed the .ini.
                Assert.Equal(1, svc.Field<int>("maksztask"));
                Assert.Equal(300, svc.Field<int>("_tableextrmaxpages"));
                Assert.Equal(50, svc.Field<int>("_tableextrmanualthreshold"));
                Assert.Equal(7, svc.Field<int>("_filetorlesnap"));
                Assert.Equal(0, svc.Field<int>("_startdelay"));
                Assert.Equal(100, svc.Field<int>("_uzenmaxsorokalevelben"));
                Assert.Equal("", svc.Field<string>("prefix"));
                Assert.Equal(100, svc.Field<int>("_oem"));
            }
        }

        [Fact]
        public void YoungOrLockedFilesWaitInTheSourceFolder()
        {
            using (ServiceHost svc = new ServiceHost("ProcessingStartDelayInSecs=4"))
            {
                Samples.Pdf(svc["in/young.pdf"], Samples.Page("DOC030"));
                Samples.Pdf(svc["in/locked.pdf"], Samples.Page("DOC031"));
                // locked.pdf is backdated past the 4-second delay, so only its .lck sibling holds
                // it back, while young.pdf is held by its age.
                File.SetLastWriteTime(svc["in/locked.pdf"], DateTime.Now.AddMinutes(-5));
                File.WriteAllText(svc["in/locked.lck"], "");
                svc.Start();
                // At 2.5 s young.pdf is still inside the 4-second delay, and the lock is still
                // present.
                System.Threading.Thread.Sleep(2500);
                Assert.True(File.Exists(svc["in/young.pdf"]));
                Assert.True(File.Exists(svc["in/locked.pdf"]));
                File.Delete(svc["in/locked.lck"]);
                // Once the .lck is gone and young.pdf has aged past the delay, both are split.
                Assert.True(Samples.WaitFor(() => File.Exists(svc["out/DOC030.pdf"]) && File.Exists(svc["out/DOC031.pdf"])), svc.Log());
                svc.Stop();
            }
        }
    }

    internal static class Mime
    {
        /// <summary>
        /// The message with its base64 body lines decoded.
        /// </summary>
        public static string Text(string message)
        {
            // Normalizes line endings and splits once at the first blank line, separating the
            // headers from the body.
            string[] parts = message.Replace("\r\n", "\n").Split(new[] { "\n\n" }, 2, StringSplitOptions.None);
            try
            {
                // Body lines are joined before decoding because base64 mail bodies are wrapped.
                // The headers are kept in front of the decoded UTF-8 text.
                return parts[0] + "\n" + System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(parts[1].Replace("\n", "")));
            }
            catch (System.FormatException)
            {
                // A body that is not base64 is returned as the whole message unchanged.
                return message;
            }
        }
    }
}
