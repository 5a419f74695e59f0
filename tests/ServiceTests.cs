using System;
using System.IO;
using System.Linq;
using Xunit;
using ZXing;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void SplitsPdfBatchesByBarcodeIntoTheMirroredSubfolder()
        {
            using (ServiceHost svc = new ServiceHost())
            {
                Directory.CreateDirectory(svc["in/sub"]);
                Samples.Pdf(svc["in/sub/batch.pdf"], Samples.Page("DOC001"), Samples.Page(), Samples.Page("DOC002", BarcodeFormat.DATA_MATRIX));
                svc.Start();
                Assert.True(Samples.WaitFor(() => File.Exists(svc["proc/sub/batch.pdf"])), svc.Log());
                svc.Stop();
                Assert.Equal(2, Samples.PdfPageCount(svc["out/sub/DOC001.pdf"]));
                Assert.Equal(1, Samples.PdfPageCount(svc["out/sub/DOC002.pdf"]));
                Assert.False(File.Exists(svc["in/sub/batch.pdf"]));
            }
        }
    }
}
