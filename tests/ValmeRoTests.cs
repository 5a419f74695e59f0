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
            Assert.Equal(root + "/out/a/b\\", target);
            Assert.True(Directory.Exists(root + "/out/a/b"));
        }

        [Fact]
        public void APageWithTwoMatchingBarcodeImagesStartsOnePart()
        {
            string root = Samples.TempFolder("split");
            foreach (string f in new[] { "in", "out", "err", "proc", "wait" })
            {
                Directory.CreateDirectory(Path.Combine(root, f));
            }
            string src = Path.Combine(root, "in", "twice.pdf");
            Samples.Pdf(src, 2, Samples.Page("DOC040"), Samples.Page());
            new CymemexImageBatchSplitter(src, root + "/in/", root + "/out/", root + "/err/", root + "/proc/",
                LogManager.GetLogger("test"), new CymemexTaskControl(), "DOC", false, root + "/out/", 0, false, false, root + "/wait/").ProcessPdf();
            Assert.Equal(new[] { "DOC040.pdf" }, Directory.GetFiles(Path.Combine(root, "out")).Select(Path.GetFileName).ToArray());
            Assert.Equal(2, Samples.PdfPageCount(Path.Combine(root, "out", "DOC040.pdf")));
        }
    }
}
