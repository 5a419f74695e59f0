/*
 * xUnit tests for page-range parsing from file names, output-folder mirroring, the image batch
 * splitter and the table extractor, all run against temporary folders. The constructor loads
 * Magick, so it runs before every test. Folders builds the in/out/err/proc/man/wait tree whose
 * paths the splitter and extractor take as separate arguments. Split runs the splitter on one
 * source PDF and returns the output file names sorted, so tests can compare whole arrays.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using ValmeRo;
using Xunit;

namespace Tests
{
    public class ValmeRoTests
    {
        public ValmeRoTests()
        {
            Samples.LoadMagick();
        }

        [Fact]
        public void PageRangesAreZeroBasedAndSorted()
        {
            // One-based numbers in the name come back zero-based and ascending, so "7,1-3" gives
            // 0,1,2,6. A reversed range such as 7-3, or a name with no numbers, gives an empty
            // list.
            Assert.Equal(new List<int> { 0, 1, 2, 6 }, CymemexCommonUtils.GetPageRanges("scan 7,1-3.pdf"));
            Assert.Equal(new List<int> { 4 }, CymemexCommonUtils.GetPageRanges("scan 5-5.pdf"));
            Assert.Empty(CymemexCommonUtils.GetPageRanges("scan 7-3.pdf"));
            Assert.Empty(CymemexCommonUtils.GetPageRanges("scan.pdf"));
        }

        [Fact]
        public void FolderConversionMirrorsTheSubfolder()
        {
            string root = Samples.TempFolder("fc");
            string target = CymemexCommonUtils.FolderConversion(root + "/in/a/b/x.pdf", root + "/in/", root + "/out/");
            // The mirrored path is the source's folder relative to the input root ("a/b") under
            // the output root, with a trailing backslash, and the folder is created.
            Assert.Equal(root + "/out/a/b\\", target);
            Assert.True(Directory.Exists(root + "/out/a/b"));
        }

        private static string Folders(string name)
        {
            string root = Samples.TempFolder(name);
            foreach (string f in new[] { "in", "out", "err", "proc", "man", "wait" })
            {
                Directory.CreateDirectory(Path.Combine(root, f));
            }
            return root;
        }

        private static string[] Split(string root, string src)
        {
            new CymemexImageBatchSplitter(src, root + "/in/", root + "/out/", root + "/err/", root + "/proc/",
                LogManager.GetLogger("test"), new CymemexTaskControl(), "DOC", false, root + "/out/", 0, false, false, root + "/wait/").ProcessPdf();
            // Sorting makes the result independent of directory enumeration order.
            return Directory.GetFiles(Path.Combine(root, "out")).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void APageWithTwoMatchingBarcodeImagesStartsOnePart()
        {
            string root = Folders("split");
            string src = Path.Combine(root, "in", "twice.pdf");
            // Two matching barcode images on one page must start only one part, so both pages land
            // in DOC040.pdf.
            Samples.Pdf(src, 2, Samples.Page("DOC040"), Samples.Page());
            Assert.Equal(new[] { "DOC040.pdf" }, Split(root, src));
            Assert.Equal(2, Samples.PdfPageCount(Path.Combine(root, "out", "DOC040.pdf")));
        }

        [Fact]
        public void PartsWithTheSameBarcodeAreBothKept()
        {
            string root = Folders("split");
            string src = Path.Combine(root, "in", "same.pdf");
            Samples.Pdf(src, Samples.Page("DOC050"), Samples.Page(), Samples.Page("DOC050"));
            // A repeated barcode keeps both parts, and the second gets a "(1)" suffix. The first
            // part holds its barcode page plus the blank page after it.
            Assert.Equal(new[] { "DOC050(1).pdf", "DOC050.pdf" }, Split(root, src));
            Assert.Equal(2, Samples.PdfPageCount(Path.Combine(root, "out", "DOC050.pdf")));
        }

        [Fact]
        public void AnImageThatCannotBeDecodedSendsTheBatchToExceptions()
        {
            string root = Folders("split");
            string src = Path.Combine(root, "in", "bad.pdf");
            Samples.Pdf(src, Samples.Page("DOC060"));
            byte[] pdf = File.ReadAllBytes(src);
            // Finds the first JPEG start marker (FF D8 FF). The range stops two bytes short so i +
            // 2 stays in bounds.
            int jpeg = Enumerable.Range(0, pdf.Length - 2).First(i => pdf[i] == 0xFF && pdf[i + 1] == 0xD8 && pdf[i + 2] == 0xFF);
            pdf[jpeg] = pdf[jpeg + 1] = 0;
            File.WriteAllBytes(src, pdf);
            // One undecodable image produces no output at all. The source moves to err and in is
            // left empty.
            Assert.Empty(Split(root, src));
            Assert.True(File.Exists(Path.Combine(root, "err", "bad.pdf")));
            Assert.Empty(Directory.GetFiles(Path.Combine(root, "in")));
        }

        [Fact]
        public void TableExtractionLeavesAnotherRunsWaitingCopyAlone()
        {
            string root = Folders("table");
            string src = Path.Combine(root, "in", "sheet 1.pdf");
            Samples.Pdf(src, Samples.Page(grid: true));
            // A same-named file in wait stands for another run's copy. The test expects its
            // content unchanged, while the source still reaches proc and its xlsx reaches out.
            File.WriteAllText(Path.Combine(root, "wait", "sheet 1.pdf"), "another run");
            new ValmeRo.TableExtractor.CymemexTableExtractor().ProcessTableExtract(src, root + "/in/", root + "/out/", root + "/err/", root + "/proc/",
                root + "/man/", 50, 300, LogManager.GetLogger("test"), new CymemexTaskControl(), "", 0, root + "/wait/");
            Assert.True(File.Exists(Path.Combine(root, "proc", "sheet 1.pdf")));
            Assert.True(File.Exists(Path.Combine(root, "out", "sheet 1.xlsx")));
            Assert.Equal("another run", File.ReadAllText(Path.Combine(root, "wait", "sheet 1.pdf")));
        }
    }
}
