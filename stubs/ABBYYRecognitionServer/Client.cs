// Stand-in for the Recognition Server client, which cannot be had here; it is compiled into
// TeldaNor.exe beside ABBYYRecognitionServer.cs and holds the types that file and the service name
// but lack. The client takes the server address and connects nowhere: it does each job in-process
// and writes one PDF per input file into each output format's OutputLocation (a PDF copied, a
// TIFF's pages placed as images into a new PDF). It recognizes no text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Vintasoft.Imaging.Codecs.ImageFiles.Tiff;

namespace ABBYYRecognitionServer
{
    public delegate void JobCompleteEventHandler(string jobId, XmlResult result);

    public interface IOutputFormatSettings
    {
        OutputFileFormatEnum FileFormat { get; }
        string OutputLocation { get; set; }
    }

    public class PDFExportSettings : IOutputFormatSettings
    {
        public OutputFileFormatEnum FileFormat { get { return OutputFileFormatEnum.OFF_PDF; } }
        public string OutputLocation { get; set; }
        public PDFVersionEnum PDFVersion { get; set; }
        public OutputPublishingMethodEnum PublishingMethod { get; set; }
        public string Producer { get; set; }
        public string Author { get; set; }
    }

    public class StringsCollection : IEnumerable
    {
        private readonly List<string> items = new List<string>();
        public int Count { get { return items.Count; } }
        public string Item(int index) { return items[index]; }
        public void Add(string value) { items.Add(value); }
        public void RemoveAll() { items.Clear(); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class InputFile
    {
        public string FileName { get; internal set; }
    }

    internal class InputFiles : IInputFiles
    {
        internal readonly List<InputFile> items = new List<InputFile>();
        public int Count { get { return items.Count; } }
        public InputFile Item(int index) { return items[index]; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    internal class OutputFormatSettingsCollection : IOutputFormatSettingsCollection
    {
        internal readonly List<IOutputFormatSettings> items = new List<IOutputFormatSettings>();
        public void Add(IOutputFormatSettings value) { items.Add(value); }
        public void RemoveAll() { items.Clear(); }
    }

    internal class PreprocessingParams : IPreprocessingParams
    {
        public bool Deskew { get; set; }
        public RotationTypeEnum RotationType { get; set; }
    }

    internal class RecognitionParams : IRecognitionParams
    {
        public StringsCollection Languages { get; } = new StringsCollection();
        public bool LookForBarcodes { get; set; }
        public int TextTypes { get; set; }
        public RecognitionQualitySettingEnum RecognitionQuality { get; set; }
        public RecognitionModeEnum RecognitionMode { get; set; }
        public VerificationModeEnum VerificationMode { get; set; }
    }

    internal class ExportParams : IExportParams
    {
        public IOutputFormatSettingsCollection OutputFormats { get; } = new OutputFormatSettingsCollection();
        public DocumentSeparationMethodEnum SeparationMethod { get; set; }
    }

    public class XmlTicket : IXmlTicket
    {
        private readonly InputFiles inputFiles = new InputFiles();

        public void AddImage(string file, string pwd = "")
        {
            inputFiles.items.Add(new InputFile { FileName = file });
        }

        public IInputFiles InputFiles { get { return inputFiles; } }
        public IPreprocessingParams PreprocessingParams { get; } = new PreprocessingParams();
        public IRecognitionParams RecognitionParams { get; } = new RecognitionParams();
        public IExportParams ExportParams { get; } = new ExportParams();
    }

    public class XmlResult
    {
        public StringsCollection Errors { get; } = new StringsCollection();
        public StringsCollection Warnings { get; } = new StringsCollection();
        public IInputFiles InputFiles { get; internal set; }
    }

    public class Client
    {
        public string ServerAddress { get; set; }

        public event JobCompleteEventHandler OnJobComplete;

        /// <summary>
        /// The workflow name is ignored and the ticket starts empty, whereas the real client
        /// creates the ticket with the settings of that server workflow.
        /// </summary>
        public XmlTicket CreateXmlTicket(string workflowName)
        {
            return new XmlTicket();
        }

        public IOutputFormatSettings CreateOutputFormatSettings(OutputFileFormatEnum format)
        {
            // Any format other than PDF throws here, whereas the real client creates settings for
            // its other output formats as well.
            if (format != OutputFileFormatEnum.OFF_PDF)
            {
                throw new NotSupportedException("Output format " + format);
            }
            return new PDFExportSettings();
        }

        /// <summary>
        /// Returns the job id at once; OnJobComplete follows from another thread.
        /// </summary>
        public string ProcessXmlTicketAsync(XmlTicket ticket, string workflowName)
        {
            string jobId = Guid.NewGuid().ToString();
            // Nothing is sent to ServerAddress and workflowName is ignored; the ticket's
            // preprocessing, recognition and separation settings are never read, unlike on a real
            // server, which processes the job with them.
            Task.Run(() =>
            {
                XmlResult result = new XmlResult { InputFiles = ticket.InputFiles };
                foreach (InputFile input in ((InputFiles)ticket.InputFiles).items)
                {
                    foreach (IOutputFormatSettings output in ((OutputFormatSettingsCollection)ticket.ExportParams.OutputFormats).items)
                    {
                        try
                        {
                            WritePdf(input.FileName, Path.Combine(output.OutputLocation, Path.GetFileNameWithoutExtension(input.FileName) + ".pdf"));
                        }
                        catch (Exception e)
                        {
                            result.Errors.Add(input.FileName + ": " + e.Message);
                        }
                    }
                }
                OnJobComplete?.Invoke(jobId, result);
            });
            return jobId;
        }

        private static void WritePdf(string source, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (Path.GetExtension(source).ToLower() == ".pdf")
            {
                File.Copy(source, target, true);
                return;
            }
            using (PdfDocument pdf = new PdfDocument())
            using (TiffFile tif = new TiffFile(source))
            {
                foreach (TiffPage page in tif.Pages)
                {
                    using (Bitmap bmp = page.GetImage().GetAsBitmap())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        bmp.Save(ms, ImageFormat.Png);
                        ms.Position = 0;
                        XImage image = XImage.FromStream(ms);
                        PdfPage pdfPage = pdf.AddPage();
                        pdfPage.Width = XUnit.FromPoint(image.PointWidth);
                        pdfPage.Height = XUnit.FromPoint(image.PointHeight);
                        using (XGraphics gfx = XGraphics.FromPdfPage(pdfPage))
                        {
                            gfx.DrawImage(image, 0, 0, image.PointWidth, image.PointHeight);
                        }
                    }
                }
                pdf.Save(target);
            }
        }
    }
}
