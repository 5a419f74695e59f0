// Stand-in for the FineReader OCR engine, which cannot be had here; it is compiled into ValmeRo
// beside FREngine.cs and holds the interop types that file names but lacks, with the members the
// table extractor calls. It recognizes no characters: a page whose image shows a ruled grid (at
// least two dark horizontal and two dark vertical lines, each across most of the page) yields one
// table block with an empty text cell per box of the grid, and no other blocks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Vintasoft.Imaging.Codecs.ImageFiles.Tiff;

namespace FREngine
{
    /// <summary>
    /// The engine's entry point: what the native loader would hand back.
    /// </summary>
    public static class EngineInitializer
    {
        public static IEngine InitializeEngine(string developerSN, string engineFolder)
        {
            // Both arguments are ignored and each call returns a new engine, whereas the real
            // initializer loads the engine from engineFolder and rejects an invalid developer
            // serial number.
            return new Engine();
        }
    }

    internal class Engine : IEngine
    {
        public DocumentProcessingParams CreateDocumentProcessingParams() { return new DocumentProcessingParams(); }
        public CharParams CreateCharParams() { return new CharParams(); }
        public IntsCollection CreateIntsCollection() { return new IntsCollection(); }
        public XLExportParams CreateXLExportParams() { return new XLExportParams(); }
        public FRDocument CreateFRDocument() { return new FRDocument(); }
        /// <summary>
        /// An empty body: no profile's settings are applied, whereas the real engine loads the
        /// named profile.
        /// </summary>
        public void LoadPredefinedProfile(string ProfileName) { }
    }

    public class PageAnalysisParams
    {
        public bool DetectTables { get; set; }
        public bool AggressiveTableDetection { get; set; }
        public bool DetectText { get; set; }
        public bool DetectPictures { get; set; }
        public bool DetectBarcodes { get; set; }
        public bool DetectMultipleBusinessCards { get; set; }
        public bool DetectSeparators { get; set; }
        public bool DetectVectorGraphics { get; set; }
        public bool DetectVerticalEuropeanText { get; set; }
    }

    public class PagePreprocessingParams
    {
        public bool CorrectOrientation { get; set; }
    }

    public class RecognizerParams
    {
        /// <summary>
        /// An empty body: the language is not set, whereas the real engine recognizes in the given
        /// language.
        /// </summary>
        public void SetPredefinedTextLanguage(string language) { }
    }

    public class PageProcessingParams
    {
        public PageAnalysisParams PageAnalysisParams { get; } = new PageAnalysisParams();
        public PagePreprocessingParams PagePreprocessingParams { get; } = new PagePreprocessingParams();
        public RecognizerParams RecognizerParams { get; } = new RecognizerParams();
    }

    public class DocumentProcessingParams
    {
        public PageProcessingParams PageProcessingParams { get; } = new PageProcessingParams();
    }

    public class CharParams
    {
        public bool IsSuspicious { get; internal set; }
    }

    public class IntsCollection : List<int>
    {
    }

    public class XLExportParams
    {
        public XLSXLayoutRetentionModeEnum LayoutRetentionMode { get; set; }
        public bool OnePagePerWorksheet { get; set; }
        public bool RemoveFormatting { get; set; }
        public bool TablesOnly { get; set; }
        public bool WriteRunningTitles { get; set; }
    }

    public class PrepareImageMode
    {
    }

    public class Word
    {
        /// <summary>
        /// Never set, so it is always false here, whereas the real engine reports whether each word
        /// was found in its dictionary.
        /// </summary>
        public bool IsWordFromDictionary { get; internal set; }
    }

    public class Words : List<Word>
    {
    }

    public class Paragraph
    {
        public string Text { get; internal set; } = "";
        public Words Words { get; } = new Words();

        public void GetCharParams(int index, CharParams charParams)
        {
            // Every character is reported as not suspicious, whatever the index, whereas the real
            // engine flags characters it recognized with low confidence.
            charParams.IsSuspicious = false;
        }
    }

    public class Paragraphs : List<Paragraph>
    {
    }

    public class Text
    {
        public Paragraphs Paragraphs { get; } = new Paragraphs();
    }

    public class TextBlock : IBlock
    {
        public Text Text { get; } = new Text();
        public BlockTypeEnum Type { get { return BlockTypeEnum.BT_Text; } }
        public TextBlock GetAsTextBlock() { return this; }
        public TableBlock GetAsTableBlock() { throw new InvalidCastException("Not a table block"); }
    }

    public class TableCell
    {
        public IBlock Block { get; internal set; }
    }

    public class TableCells : List<TableCell>
    {
    }

    public class TableBlock : IBlock
    {
        internal int Rows, Columns;
        public TableCells Cells { get; } = new TableCells();
        public BlockTypeEnum Type { get { return BlockTypeEnum.BT_Table; } }
        public TextBlock GetAsTextBlock() { throw new InvalidCastException("Not a text block"); }
        public TableBlock GetAsTableBlock() { return this; }
    }

    public class LayoutBlocks : List<IBlock>
    {
    }

    public class Layout
    {
        public LayoutBlocks Blocks { get; } = new LayoutBlocks();
    }

    public class ImageDocument
    {
        internal Bitmap Image;

        public void Transform(RotationTypeEnum rotation, bool mirrorHorizontally, bool mirrorVertically)
        {
            if (rotation == RotationTypeEnum.RT_Upsidedown)
            {
                Bitmap turned = new Bitmap(Image.Width, Image.Height, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(turned))
                {
                    g.TranslateTransform(Image.Width, Image.Height);
                    g.RotateTransform(180);
                    g.DrawImage(Image, 0, 0, Image.Width, Image.Height);
                }
                Image.Dispose();
                Image = turned;
            }
        }
    }

    public class FRPage
    {
        public Layout Layout { get; internal set; } = new Layout();
        public ImageDocument ImageDocument { get; } = new ImageDocument();

        /// <summary>
        /// Lays the page out anew: one table block when its image shows a ruled grid.
        /// </summary>
        internal void Analyze()
        {
            Layout = new Layout();
            Bitmap img = ImageDocument.Image;
            int w = img.Width, h = img.Height;
            int[] rowDark = new int[h], colDark = new int[w];
            BitmapData data = img.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            byte[] line = new byte[data.Stride];
            for (int y = 0; y < h; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, line, 0, data.Stride);
                for (int x = 0; x < w; x++)
                {
                    if (line[x * 3] + line[x * 3 + 1] + line[x * 3 + 2] < 3 * 128)
                    {
                        rowDark[y]++;
                        colDark[x]++;
                    }
                }
            }
            img.UnlockBits(data);
            int horizontal = CountLines(rowDark, w), vertical = CountLines(colDark, h);
            if (horizontal >= 2 && vertical >= 2)
            {
                TableBlock table = new TableBlock { Rows = horizontal - 1, Columns = vertical - 1 };
                for (int i = 0; i < table.Rows * table.Columns; i++)
                {
                    table.Cells.Add(new TableCell { Block = new TextBlock() });
                }
                Layout.Blocks.Add(table);
            }
        }

        /// <summary>
        /// Runs of neighbouring pixel rows (or columns) that are dark across most of the page.
        /// </summary>
        private static int CountLines(int[] dark, int length)
        {
            int lines = 0;
            bool inLine = false;
            foreach (int d in dark)
            {
                bool isLine = d * 2 > length;
                if (isLine && !inLine)
                {
                    lines++;
                }
                inLine = isLine;
            }
            return lines;
        }
    }

    public class FRPages : IEnumerable
    {
        internal readonly List<FRPage> items = new List<FRPage>();
        public int Count { get { return items.Count; } }
        public FRPage this[int index] { get { return items[index]; } }
        public System.Collections.IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class FRDocument : IFRDocument
    {
        public FRPages Pages { get; } = new FRPages();

        /// <summary>
        /// A PDF gives each page's first JPEG image (a blank page where it has none); a TIFF gives
        /// its pages.
        /// </summary>
        public void AddImageFile(string ImageFileName, PrepareImageMode PrepareMode, IntsCollection PageIndices)
        {
            // PrepareMode and PageIndices are ignored, so every page of the file is added; the
            // real engine adds only the listed pages when indices are given.
            List<Bitmap> images = new List<Bitmap>();
            if (Path.GetExtension(ImageFileName).ToLower() == ".pdf")
            {
                PdfDocument pdf = PdfReader.Open(ImageFileName, PdfDocumentOpenMode.Import);
                foreach (PdfPage page in pdf.Pages)
                {
                    images.Add(FirstJpeg(page) ?? new Bitmap(850, 1100));
                }
                pdf.Dispose();
            }
            else
            {
                using (TiffFile tif = new TiffFile(ImageFileName))
                {
                    foreach (TiffPage page in tif.Pages)
                    {
                        images.Add(page.GetImage().GetAsBitmap());
                    }
                }
            }
            foreach (Bitmap bmp in images)
            {
                FRPage page = new FRPage();
                page.ImageDocument.Image = bmp;
                Pages.items.Add(page);
            }
        }

        private static Bitmap FirstJpeg(PdfPage page)
        {
            PdfDictionary xObjects = page.Elements.GetDictionary("/Resources")?.Elements.GetDictionary("/XObject");
            if (xObjects == null)
            {
                return null;
            }
            foreach (PdfItem item in xObjects.Elements.Values)
            {
                PdfDictionary image = (item as PdfReference)?.Value as PdfDictionary;
                if (image != null && image.Elements.GetString("/Subtype") == "/Image"
                    && image.Elements["/Filter"] != null && image.Elements["/Filter"].ToString().Contains("/DCTDecode"))
                {
                    using (MemoryStream ms = new MemoryStream(image.Stream.Value))
                    using (Image img = Image.FromStream(ms))
                    {
                        Bitmap bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            g.DrawImage(img, 0, 0, img.Width, img.Height);
                        }
                        return bmp;
                    }
                }
            }
            return null;
        }

        public void Process(DocumentProcessingParams DocumentProcessingParams)
        {
            // The processing parameters are ignored: orientation correction, language and the
            // text, picture and barcode detection flags have no effect, and each page is only
            // searched for a ruled grid.
            foreach (FRPage page in Pages.items)
            {
                page.Analyze();
            }
        }

        public void ProcessPages(IntsCollection PageIndices, DocumentProcessingParams DocumentProcessingParams)
        {
            foreach (int index in PageIndices)
            {
                if (index < 0 || index >= Pages.Count)
                {
                    throw new ArgumentOutOfRangeException("PageIndices", "No page " + (index + 1) + " in the document");
                }
                Pages[index].Analyze();
            }
        }

        /// <summary>
        /// FEF_XLSX: a workbook with one worksheet holding every table's cells, a table below the
        /// one before it.
        /// </summary>
        public void Export(string ExportFileName, FileExportFormatEnum Format, object ExportParams)
        {
            if (Format != FileExportFormatEnum.FEF_XLSX)
            {
                // Only XLSX is accepted here, and ExportParams is never read, so layout retention,
                // one page per worksheet, formatting removal and running titles have no effect,
                // unlike in the real engine.
                throw new NotSupportedException("Export format " + Format);
            }
            StringBuilder rows = new StringBuilder();
            int rowNumber = 0;
            foreach (FRPage page in Pages.items)
            {
                foreach (TableBlock table in page.Layout.Blocks.OfType<TableBlock>())
                {
                    for (int r = 0; r < table.Rows; r++)
                    {
                        rowNumber++;
                        rows.Append("<row r=\"" + rowNumber + "\">");
                        for (int c = 0; c < table.Columns; c++)
                        {
                            string text = string.Concat(table.Cells[r * table.Columns + c].Block.GetAsTextBlock().Text.Paragraphs.Select(p => p.Text));
                            rows.Append("<c r=\"" + ColumnName(c) + rowNumber + "\" t=\"inlineStr\"><is><t>" + SecurityElement.Escape(text) + "</t></is></c>");
                        }
                        rows.Append("</row>");
                    }
                    rowNumber++;
                }
            }
            File.Delete(ExportFileName);
            using (ZipArchive zip = ZipFile.Open(ExportFileName, ZipArchiveMode.Create))
            {
                AddPart(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                    + "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                AddPart(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                AddPart(zip, "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                    + "<sheets><sheet name=\"Tables\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                AddPart(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                AddPart(zip, "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>"
                    + rows + "</sheetData></worksheet>");
            }
        }

        private static string ColumnName(int index)
        {
            string name = "";
            for (index++; index > 0; index = (index - 1) / 26)
            {
                name = (char)('A' + (index - 1) % 26) + name;
            }
            return name;
        }

        private static void AddPart(ZipArchive zip, string name, string xml)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
            {
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
            }
        }

        /// <summary>
        /// Creates the folder and writes each page image into it.
        /// </summary>
        public void SaveToFolder(string Path)
        {
            Directory.CreateDirectory(Path);
            for (int i = 0; i < Pages.Count; i++)
            {
                using (FileStream fs = File.Create(System.IO.Path.Combine(Path, "Page" + (i + 1).ToString("D4") + ".png")))
                {
                    Pages[i].ImageDocument.Image.Save(fs, ImageFormat.Png);
                }
            }
        }

        public void Close()
        {
            foreach (FRPage page in Pages.items)
            {
                page.ImageDocument.Image.Dispose();
            }
            Pages.items.Clear();
        }
    }
}
