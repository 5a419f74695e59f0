/*
 * Splits a scanned PDF or TIFF into parts at pages that carry a QR or DataMatrix barcode starting
 * with a configured prefix, and names each part after that barcode value. go renames the source to
 * a working extension and copies it into the waiting folder. It then scans that copy page by page:
 * on PDFs it reads JPEG image objects through ExportImage and ExportJpegImage, and on TIFFs it
 * reads whole page bitmaps, both through oldalolvas. From the hits it builds page ranges, saves
 * each part under a random name in a temp subfolder, and then moves the parts into the OCR input
 * or target folder. The renamed source ends in the processed folder when barcodes were found and
 * in the error folder otherwise. The task control is polled throughout; when it asks to stop, the
 * saved temp parts are deleted and no file is moved.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

using Vintasoft.Barcode;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Advanced;
using System.Text.RegularExpressions;
using NLog;
using ImageMagick;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Codecs.ImageFiles.Tiff;
using System.Management;

namespace ValmeRo
{
/// <summary>
/// Objektum, amely egy kapott PDF dokumentumban végigkeres az oldalakon, hogy talál-e logót
/// Logo megtalálása után külön pdf-ekbe menti a logo közti anyagot, nevük lesz a megtalált logok kódja
/// </summary>
internal class CymemexImageBatchSplitter
{
    /// <summary>
    /// One part of the split. It holds a zero-based inclusive page range, the barcode that opened
    /// it, and its temporary and final paths.
    /// </summary>
    public class Lapok
    {
        /// <summary>
        /// Zero-based index of the page where the barcode was found; the part starts on this page.
        /// </summary>
        public int oldalszamtol { get; set; }
        /// <summary>
        /// Zero-based inclusive last page. It stays -1 until go derives it from the start of the
        /// next part.
        /// </summary>
        public int oldalszamig { get; set; }
        public string vonalkod { get; set; }
        /// <summary>
        /// Random path in the temp subfolder where the part is saved before it is moved.
        /// </summary>
        public string tmpnev { get; set; }

        /// <summary>
        /// Destination built from the barcode value. At move time it may be replaced by the next
        /// free name.
        /// </summary>
        public string igazinev { get; set; }
    }

    // Eredeti változók
    private readonly string _sourcepdffile; // bemenő PDF állomány, ez a watchpath-tól is függ
    private string _targetfolder;           // kimeneti mappa
    private string _errorfolder;            // hibás mappa
    private string _processedfolder;        // feldolgozott mappa
    private string _ocrinput;               // OCR input mappa
    /// <summary>
    /// A barcode value must start with this prefix, after trimming, to open a new part.
    /// </summary>
    private string elo;                     // vonalkód kezdete
    private string _watchpath;              // figyelt mappa

    // Új változók
    private string _varakozokepekmappa;       // WatchFolder-ben levő átadott mappa ahova rakja a köztes fájlokat
    /// <summary>
    /// In go, true sends parts to the OCR input folder and false sends them to the target folder.
    /// </summary>
    private bool _kellocr;                    // Kell e OCR? ha nem akkor mehet egyből oda
    /// <summary>
    /// Passed to langsambitte at every barcode hit and at every page copied into a part.
    /// </summary>
    private bool _licencokes;                 // Ha lejárt (tehát hibásak voltak a kulcsok), akkor false lesz
    /// <summary>
    /// Only matters for TIFF input. True turns pages into a PDF through ImageMagick; false writes a
    /// TIFF with the same pages.
    /// </summary>
    private bool _tif2pdf;                    // Ha tif-ből lesz pdf (igen elfogadható a jelenlegi állapotban). Ha pdf-ből lett tif a külső, akkor ez nem érvényesül
    /// <summary>
    /// Holds the message of the most recent failure to open the work copy.
    /// </summary>
    private string erruz = "";

    // Log objektum
    private readonly NLog.Logger _lokallog;

    //Belépéskor lesz feltöltve a meghívás módja
    // Ezzel lehet ellenőrizni, hogy nem kell e megszakítani az OCR folyamatot
    private CymemexTaskControl _allni;

    private const string msgnonlic = "Made with Cymemex Document and Data Capture software evaluation version. For more information visit www.docvendor.example";

    /// <summary>
    /// Day count passed to ArchiveHandler and DeleteHandler. Zero or less turns archiving off.
    /// </summary>
    private int _filedelnap;

    /// <summary>
    /// Extension the source file carries while it is processed. The renamed file is the one later
    /// moved to the processed or error folder.
    /// </summary>
    private string _tmpext = ".ocuproc";
    /// <summary>
    /// Subfolder of the waiting folder where parts are saved before the final move.
    /// </summary>
    private string _tmpsub = "~~~proctmp~~~";
    //
    // Objektum indításakor ezzel lehet meghívni
    //
    public CymemexImageBatchSplitter(string _filename, string watchpth, string _outfolder, string _errfolder, string _procfolder,
        NLog.Logger logparam,
        CymemexTaskControl _controll,
        string _elotag,
        bool ocrkell, string ocrmappabe, 
        int filedelnap,
        bool licencokes,
        bool tiftopdf,
        string varmap
        )
    {
        // Only stores the settings; no file is touched until ProcessPdf runs.
        _sourcepdffile = _filename;     // PDF dokumentum bemenő állománynévvel
        _watchpath = watchpth;          // Figyelt mappa útvonala
        _targetfolder = _outfolder;     // Kimeneti mappa
        _errorfolder = _errfolder;      // Hibás mappa
        _processedfolder = _procfolder; // Feldolgozott mappa
        _lokallog = logparam;           // Log objektum
        _allni = _controll;             // Vezérlő változó
        elo = _elotag;                  // Logo minta elején található (kötelező)

        // Új változók
        _kellocr = ocrkell;
        _ocrinput = ocrmappabe;
        _filedelnap = filedelnap;
        _licencokes = licencokes;
        _tif2pdf = tiftopdf;
        _varakozokepekmappa = varmap;
    }

    //
    // Fő függvény
    //
    public void ProcessPdf()
    {
        // Any exception escaping go is logged with its message and source and is not rethrown, so
        // the caller sees a normal return.
        try
            {
            go();
            }
        catch (Exception ex)
            {
            _lokallog.Error(ex.Message + " Source: " + ex.Source);

            }

    }

    private void go()
    {
        int i, j, k;

        PdfDocument inputDocument = null;   // input pdf to be processed
        PdfDocument kimenopdf = null;         // Szabványos pdf ahova a legyártott lap kerül
        string kimenetinev = "";             // Output file név
        string fajlnev = "";
        string hova = "";                                                           // Ezek a temp fájlok aminekt emozgatjuk munka/temp ellenőrző vagy közvetlenül, az ocr outputba
        string _processedFullName;
        string _tmpFullName;
        string _workFullName;

        // Parts in page order, one per page whose barcode matched the prefix.
        List<Lapok> reszek;
        TiffFile bementif=null,kimenotif;

        bool oki = true;

        ImageMagick.MagickImageCollection magiccollectio;
        bool pdfbemenet = true;

        if (_lokallog != null)
            {
            _lokallog.Info("Start processing. File: {0}", Path.GetFileName(_sourcepdffile));
            }

        _processedFullName = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _targetfolder);
        _processedFullName = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _ocrinput);
        _processedFullName = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _errorfolder);
        _processedFullName = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _processedfolder);
        _processedFullName = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _varakozokepekmappa);

        // When _filedelnap is above zero, a copy of the untouched source goes to the __archive__
        // folder beside it before the rename.
        ArchiveHandler(_sourcepdffile, _filedelnap, _lokallog);

        // Same folder and name with the working extension, e.g. in\scan01.pdf becomes
        // in\scan01.ocuproc.
        _processedFullName = Path.ChangeExtension(_sourcepdffile, _tmpext);
        try
            {
            // If the rename throws, for example because the file is locked, go logs the error and
            // returns with every file left as it was.
            File.Move(_sourcepdffile,_processedFullName);
            }
        catch (Exception ex)
            {
            _lokallog.Error("Unable to start file processing: " + _sourcepdffile + "  (" + ex.Message + ")");
            oki = false;
            }
        if (!oki) 
            {
                return;
            }

        try
            {
            // Recomputes the renamed path. This is the file moved to the processed or error folder
            // at the end.
            _tmpFullName = Path.ChangeExtension(_sourcepdffile, _tmpext);
            }
        catch (Exception)
            {
            _tmpFullName = "";
            }
        
        // 2020.10.11-től visszatér a baromira jól bevált köztes fájlok gyártásával
        // csak más mappába gyártjuk le (watchpath helyett, amiből jött)
        _workFullName = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _varakozokepekmappa) + Path.GetFileName(_sourcepdffile);
        try
            {
            // Copies the renamed source into the waiting folder under its original name; all
            // reading below works on this copy. A copy failure is only logged, and go carries on
            // with _workFullName.
            File.Copy(_tmpFullName, _workFullName);
            }
        catch (Exception ex)
            {
            _lokallog.Error("Temporary file creation error: " + _workFullName + "  (" + ex.Message + ")");
            }


        erruz = "";

        // The extension is compared without regard to case, so any extension other than ".pdf"
        // takes the TIFF path.
        pdfbemenet = System.IO.Path.GetExtension(_sourcepdffile).ToLower() == ".pdf";    // Itt dől el, hogy iteráljuk a PDF-et vagy a TIFF-et!

        reszek = new List<Lapok>();
        // Bemenő fájl megnyitása
        // A külsõ DLL-bõl meghívja az inputDocument PdfDocument változóba a PDF-et
        inputDocument = null;
        bementif = null;
        if (pdfbemenet)
            {

            try
                {
                inputDocument = null;
                // Import mode lets PdfSharp add this document's pages to another PdfDocument,
                // which the part building below needs. Path.Combine with one element returns it
                // unchanged.
                inputDocument = PdfReader.Open(Path.Combine(new string[] { _workFullName }), PdfDocumentOpenMode.Import);
                }
            catch (Exception ex)
                {
                // A failed open leaves both documents null, which sends the source to the error
                // folder further down.
                erruz = ex.Message;
                inputDocument = null;
                }
            }
        else
            {
            try
                {
                bementif = new TiffFile(_workFullName);
                }
            catch (Exception ex)
                {
                erruz = ex.Message;
                bementif = null;
                }
            }

        if (inputDocument != null || bementif != null )
        {
            int ii = 0;

            if (pdfbemenet)
                {
                try
                    {
                    // If the page count cannot be read, k is 0 and no page is scanned. With no
                    // parts found, the source goes to the error folder as having no matching
                    // barcode.
                    k = inputDocument.PageCount;
                    }
                catch (Exception)
                    {
                    k = 0;
                    if (_lokallog != null)
                        {
                        _lokallog.Error("Unknown pdf format: {0}", _sourcepdffile);
                        }
                    }
                }
            else
                {
                k = bementif.Pages.Count;
                }

            for (int g = 0; g < k; g++)
            {
                if (g != 0) {
                    // A file must start with a barcode page. If page 0 has no hit, the loop ends
                    // before page 1, e.g. a file whose only barcode is on page 2 ends with no
                    // parts.
                    if (g > 0 && reszek.Count == 0) break;	
                }

                if ( pdfbemenet )
                {
                    PdfDictionary pg = inputDocument.Pages[g];
                    // Image XObjects are reached through the page's /Resources dictionary; a page
                    // without one yields no hit.
                    PdfDictionary resources = pg.Elements.GetDictionary("/Resources");

                // Végigmegy az xobject elementek közt
                if (resources != null)
                    {
                    PdfDictionary xObjects = resources.Elements.GetDictionary("/XObject");
                    if (xObjects != null)
                        {
                        // Only image XObjects with a DCT (JPEG) filter are read; the first image
                        // with a matching barcode starts the part, and the page is added once.
                        foreach (PdfItem item in xObjects.Elements.Values)
                            {
                            PdfReference reference = item as PdfReference;
                            if (reference != null)
                                {
                                PdfDictionary xObject = reference.Value as PdfDictionary;
                                if (xObject != null && xObject.Elements.GetString("/Subtype") == "/Image")
                                    {
                                    // Returns the matching barcode value, or an empty string when
                                    // the image is not JPEG-filtered, cannot be decoded or has no
                                    // matching barcode.
                                    fajlnev = ExportImage(xObject, ref ii, elo,_lokallog);
                                    if (fajlnev.Length != 0)
                                        {
                                        CymemexCommonUtils.langsambitte(_licencokes);
                                        // The end page is left at -1 here and is filled in after
                                        // all pages are scanned.
                                        reszek.Add(new Lapok() { oldalszamtol = g, vonalkod = fajlnev, oldalszamig = -1});
                                        break;
                                        }
                                    }
                                }
                            // This check only leaves the XObject loop; the check after the page
                            // leaves the page loop.
                            if((_allni.megkellallni()))
                                {
                                break;
                                }
                            }
                        }
                    }
                resources = null;
                }
                else
                {
                    // TIFF change
                    System.Drawing.Image img = bementif.Pages[g].GetImage().GetAsBitmap();
                    // The whole page bitmap is scanned, so TIFF pages have no JPEG requirement
                    // like PDF images do.
                    fajlnev = oldalolvas(img, elo, _lokallog);
                    if (fajlnev.Length != 0)
                        {
                        CymemexCommonUtils.langsambitte(_licencokes);
                        reszek.Add(new Lapok() { oldalszamtol = g, vonalkod = fajlnev, oldalszamig = -1 });
                        }
                    img.Dispose();
                        // Leaves the page loop at once after a stop request, skipping the later
                        // check.
                        if ((_allni.megkellallni()))
                        {
                            break;
                        }
                }

                if ((_allni.megkellallni()))
                    {
                    break;
                    }

            }

            // Logok megtalálva
            if (!_allni.megkellallni() && reszek.Count > 0)
            {
                // Reached only when no stop was requested and at least one barcode page was found.
                if (_lokallog != null)
                    {
                    _lokallog.Info("Barcodes found. File: {0}  Barcodes: {1} pcs", Path.GetFileName(_sourcepdffile), reszek.Count);
                    }

                // Each part ends one page before the next part starts, and the last part ends at
                // the final page. With k=7 and hits at 0, 3 and 5, the ranges are 0-2, 3-4 and
                // 5-6.
                for (i = 1; i < reszek.Count; i++)
                {
                    reszek[i - 1].oldalszamig = reszek[i].oldalszamtol - 1;
                }
                reszek[reszek.Count - 1].oldalszamig = k - 1;

                for (i = 0; i < reszek.Count; i++)
                {

                    // Output is .tif only for TIFF input with _tif2pdf off; every other case
                    // produces .pdf.
                    string ext2 = ".pdf";
                    if (!pdfbemenet && !_tif2pdf)
                        ext2 = ".tif";

                    if (_kellocr)
                    {
                        // The output name is the barcode value itself; a later part with the same
                        // barcode gets the next free name when it is moved into place.
                        kimenetinev = Path.Combine(CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _ocrinput), reszek[i].vonalkod + ext2);
                    }
                    else
                    {
                        hova = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _targetfolder);
                        kimenetinev = Path.Combine(hova, reszek[i].vonalkod + ext2);
                    }

                    kimenopdf = new PdfDocument();
                    magiccollectio = new ImageMagick.MagickImageCollection();
                    kimenotif = null;
                    if (!pdfbemenet && !_tif2pdf)
                    {
                        kimenotif = new TiffFile();
                        // Page 0's pixel format sets compression for every part: 1-bit images get
                        // CCITT Group 4, others JPEG at quality 75.
                        if (bementif.Pages[0].GetImage().PixelFormat == Vintasoft.Imaging.PixelFormat.Indexed1)
                        {
                            kimenotif.Pages.EncoderSettings.Compression = Vintasoft.Imaging.Codecs.ImageFiles.Tiff.TiffCompression.CcittGroup4;
                        }
                        else
                        {
                            kimenotif.Pages.EncoderSettings.Compression = Vintasoft.Imaging.Codecs.ImageFiles.Tiff.TiffCompression.Jpeg;
                            kimenotif.Pages.EncoderSettings.JpegQuality = 75;
                        }
                    }

                    if (pdfbemenet)
                    {
                        // PdfSharp writes 14 as PDF 1.4. The title keeps the source name, and
                        // keywords and subject carry the barcode.
                        kimenopdf.Version = 14;
                        kimenopdf.Info.Title = Path.GetFileName(_sourcepdffile);
                        kimenopdf.Info.Keywords = reszek[i].vonalkod;
                        kimenopdf.Info.Subject = reszek[i].vonalkod;
                        kimenopdf.Info.Creator = "Cymemex - www.docvendor.example";
                        kimenopdf.Info.Author = "Cymemex " + DateTime.Now.ToString();
                    }

                    // A beolvasott inputDocument PDF-böl kimásoljunk minden oldalt
                    for (j = reszek[i].oldalszamtol; j <= reszek[i].oldalszamig; j++)
                    {
                        // Copies pages oldalszamtol through oldalszamig inclusive.
                        CymemexCommonUtils.langsambitte(_licencokes);
                        if (pdfbemenet)
                            {
                            // Relies on the import-mode open above to copy the page into the new
                            // document.
                            kimenopdf.AddPage(inputDocument.Pages[j]);
                        }
                        else
                        {
                            Bitmap lapkep = bementif.Pages[j].GetImage().GetAsBitmap();

                            if (_tif2pdf)
                            {
                                // Each page bitmap becomes one image in the collection, set to be
                                // written as a PDF page with JPEG compression at quality 75.
                                magiccollectio.Add(new ImageMagick.MagickImage(new ImageMagick.Factories.MagickFactory().Image.Create<byte>(lapkep)));
                                magiccollectio[magiccollectio.Count - 1].Format = ImageMagick.MagickFormat.Pdf;
                                magiccollectio[magiccollectio.Count - 1].Quality = 75;
                                magiccollectio[magiccollectio.Count - 1].Settings.Compression = ImageMagick.CompressionMethod.JPEG;
                            }
                            else
                            {
                                MemoryStream ms = new MemoryStream();
                                // The bitmap is saved to memory as BMP and rewound to position 0
                                // so the VintasoftImage is read from the start.
                                lapkep.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                                ms.Position = 0;
                                kimenotif.Pages.Add(new Vintasoft.Imaging.VintasoftImage(ms, false));
                                ms.Dispose();
                            }
                            lapkep.Dispose();
                        }
                    }

                    // Failure to create the temp subfolder is ignored; the save below then fails
                    // and is logged.
                    hova = Path.Combine(_varakozokepekmappa, this._tmpsub);
                    if (!Directory.Exists(hova))
                    {
                        try
                        {
                            Directory.CreateDirectory(hova);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // A random file name gives each part a unique name without creating a file;
                    // the extension is replaced.
                    hova = Path.Combine(hova, Path.GetRandomFileName());
                    if (!pdfbemenet && !_tif2pdf)
                        {
                        hova = Path.ChangeExtension(hova, ".tif");
                        }
                    else
                        {
                        hova = Path.ChangeExtension(hova, ".pdf");
                        }

                    // Both paths are kept on the part so the final loop can move tmpnev to
                    // igazinev.
                    reszek[i].tmpnev = hova;
                    reszek[i].igazinev = kimenetinev;
                    try
                    {
                        kimenopdf.Options.NoCompression = false;
                        kimenopdf.Options.CompressContentStreams = true;
                    }
                    catch (Exception)
                    {
                    }
                    if (pdfbemenet)
                        {
                        try
                            {
                                // A failed save is only logged. The later move of this part then
                                // fails and is logged too, and the other parts carry on.
                                kimenopdf.Save(hova);
                                }
                        catch (Exception ex)
                            {
                            if (_lokallog != null)
                                {
                                    _lokallog.Error("Temporary saving (PS) error. File: {0} (Message: {1})", hova, ex.ToString());
                                }
                            }
                        }
                    else if (_tif2pdf)
                        {
                        MemoryStream ms = new MemoryStream();
                        // ImageMagick writes all collected pages into one PDF in memory. PdfSharp
                        // reopens it to set the version and metadata before saving.
                        magiccollectio.Write(ms);
                        PdfDocument magickpdf = PdfReader.Open(ms);
                        magickpdf.Version = 14;
                        magickpdf.Info.Title = Path.GetFileName(_sourcepdffile);
                        magickpdf.Info.Keywords = reszek[i].vonalkod;
                        magickpdf.Info.Subject = reszek[i].vonalkod;
                        magickpdf.Info.Creator = "Cymemex - www.docvendor.example";
                        magickpdf.Info.Author = "Cymemex " + DateTime.Now.ToString();
                        try
                            {
                            magickpdf.Save(hova);
                                }
                        catch (Exception ex)
                            {
                            if (_lokallog != null)
                                {
                                    _lokallog.Error("Temporary saving (IM) error. File: {0} (Message: {1})", hova, ex.ToString());
                                }
                            }
                        ms.Dispose();
                        magickpdf.Close();
                        magickpdf.Dispose();
                        }
                    else
                        {
                        // The TIFF is saved only if at least one page was added.
                        if (kimenotif.Pages.Count > 0)
                            {
                            kimenotif.Save(hova);
                            }
                        }
                    if (!pdfbemenet && !_tif2pdf)
                        {
                            try
                                {
                                kimenotif.Dispose();
                                }
                            catch (Exception)
                                {
                                }
                        }

                    kimenopdf.Dispose();
                    magiccollectio.Dispose();
                    // Blocks until pending finalizers have run before the next part is built.
                    GC.WaitForPendingFinalizers();
                    // A stop between parts leaves earlier parts saved as temp files; the cleanup
                    // path below deletes them.
                    if ((_allni.megkellallni()))
                    {
                        break;
                    }
                }
            }
        }

        // Three outcomes follow. Parts found: move them and send the source to the processed
        // folder. Opened but no parts: error folder. Not opened: error folder. On a stop request,
        // only cleanup runs.
        if (!_allni.megkellallni())
            {
            if (inputDocument != null || bementif != null)
                {
                try
                    {
                    // Only one of the two documents was opened; the empty catch absorbs the call
                    // on the other, null one.
                    inputDocument.Dispose();
                    }
                catch (Exception)
                    {
                    }
                try
                    {
                    bementif.Dispose();
                    }
                catch (Exception)
                    {
                    }

                if (reszek.Count > 0)
                    {

                    for (i = 0; i < reszek.Count; i++)
                        {
                        fajlnev = reszek[i].igazinev;
                        // Uses the same folder that built igazinev, so the check below compares
                        // the name against its own base.
                        string celmappa = _kellocr
                            ? CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _ocrinput)
                            : CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _targetfolder);

                        try
                            {
                            // The name comes from barcode text, so a value with ..\ segments could
                            // point outside the folder. Such a part is logged as unsuccessful and
                            // left in the temp folder.
                            if (!MappanBelul(celmappa, fajlnev))
                                {
                                throw new IOException("Destination file name is not inside the destination folder: " + fajlnev);
                                }
                            // An existing file with the same name is replaced, unless an earlier part
                            // of this batch has that name: then the part gets the next free name.
                            if (reszek.FindIndex(x => x.igazinev == reszek[i].igazinev) < i)
                                {
                                fajlnev = CymemexCommonUtils.GetNextFileName(fajlnev);
                                }
                            // File.Delete does nothing if the file is missing. The delete is
                            // needed because File.Move throws when the destination exists.
                            File.Delete(fajlnev);
                            File.Move(reszek[i].tmpnev, fajlnev);
                            // Archives the placed part the same way the source was archived at the
                            // start.
                            ArchiveHandler(fajlnev, _filedelnap, _lokallog);
                            if (_lokallog != null)
                                {
                                _lokallog.Info("Successful save. File: {0}", fajlnev);
                                }
                            }
                        catch (Exception ex)
                            {
                            if (_lokallog != null)
                                {
                                _lokallog.Error("Unsuccessful save. Source file: {0} Destination file: {1} (Message: {2})", reszek[i].tmpnev, fajlnev, ex.ToString());
                                }
                            }

                        }
                    _processedFullName = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _processedfolder);
                    try
                        {
                        // Clears a same-named file in the processed folder so the move below can
                        // succeed; a failure is ignored.
                        File.Delete(Path.Combine(_processedFullName, Path.GetFileName(_sourcepdffile)));
                        }
                    catch (Exception)
                        {
                        }
                    try
                        {
                        // Moves the renamed file under its original name, so the working extension
                        // is dropped, e.g. scan01.ocuproc lands as scan01.pdf.
                        File.Move(_tmpFullName, Path.Combine(_processedFullName, Path.GetFileName(_sourcepdffile)));
                        if (_lokallog != null)
                            {
                            _lokallog.Info("Moving to processed folder. File: {0} Folder: {1}", Path.GetFileName(_sourcepdffile), _processedFullName);
                            }
                        }
                    catch (Exception ex)
                        {
                        if (_lokallog != null)
                            {
                            _lokallog.Error("Moving did not succeed into processed folder. File: {0} Folder: {1} (Message: {2})", _sourcepdffile, _processedFullName, ex.ToString());
                            }
                        }

                    }
                else
                    {
                    // The file opened but no page matched, so the renamed source goes to the error
                    // folder under its original name.
                    _processedFullName = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _errorfolder);
                    try
                        {
                        File.Delete(Path.Combine(_processedFullName, Path.GetFileName(_sourcepdffile)));
                        }
                    catch (Exception)
                        {
                        }
                    try
                        {
                        File.Move(_tmpFullName, Path.Combine(_processedFullName, Path.GetFileName(_sourcepdffile)));
                        if (_lokallog != null)
                            {
                            _lokallog.Error("There is no matching barcode. Moving to exception folder. File: {0} Folder: {1}", Path.GetFileName(_sourcepdffile), _processedFullName);
                            }
                        }
                    catch (Exception ex)
                        {
                        if (_lokallog != null)
                            {
                            _lokallog.Error("There is no matching barcode. Moving did not succeed into exception folder. File: {0} Folder: {1} (Message: {2})", _sourcepdffile, _processedFullName, ex.ToString());
                            }
                        }
                    }
                }
            else
                {
                // Nem sikerült megnyitni
                _processedFullName = CymemexCommonUtils.FolderConversion(_sourcepdffile, _watchpath, _errorfolder);
                try
                {
                    // This is the path for a file that could not be opened; handling matches the
                    // no-barcode branch, with a different log message.
                    File.Delete(Path.Combine(_processedFullName, Path.GetFileName(_sourcepdffile)));
                }
                catch (Exception)
                {
                }
                try
                {
                    File.Move(_tmpFullName, Path.Combine(_processedFullName, Path.GetFileName(_sourcepdffile)));
                    if (_lokallog != null)
                    {
                        _lokallog.Error("Opening unsuccessful. Moving to exception folder. File: {0} Folder: {1}", Path.GetFileName(_sourcepdffile), _processedFullName);
                    }
                }
                catch (Exception ex)
                {
                    if (_lokallog != null)
                    {
                        _lokallog.Error("Opening unsuccessful. Moving did not succeed into exception folder. File: {0} Folder: {1} (Message: {2})", _sourcepdffile, _processedFullName, ex.ToString());
                    }
                }
                }
            }
        else
            {

            // Stop path: the renamed source stays in the watched folder with its working
            // extension.
            if (inputDocument != null || bementif != null)
            {
                try
                {
                    inputDocument.Dispose();
                }
                catch (Exception)
                {
                }
                try
                {
                    bementif.Dispose();
                }
                catch (Exception)
                {
                }
            }

            for (i = 0; i < reszek.Count; i++)
            {
                try
                {
                    // Parts never saved have no temp name; their delete throws and the empty catch
                    // absorbs it.
                    File.Delete(reszek[i].tmpnev);
                }
                catch (Exception)
                {
                }
            }


            }
        // Temp file kukázás
        if (File.Exists(_workFullName))
        {
            // The work copy in the waiting folder is removed on every path that reaches here,
            // including a stop.
            try
            {
                File.Delete(_workFullName);
            }
            catch (Exception)
            {
                if (_lokallog != null)
                {
                    _lokallog.Error("Unable to delete temporary file: {0}", _workFullName);
                }
            }
        }

        if (_lokallog != null)
            {
            _lokallog.Info("Processing finished. File: {0}", _sourcepdffile);
            }
        // Runs DeleteHandler for a fixed file name in both the processed and error folders, with
        // the same day count.
        CymemexCommonUtils.DeleteHandler(Path.Combine(_processedfolder, "8A1A74201D6A.txt"), _filedelnap, _lokallog);
        CymemexCommonUtils.DeleteHandler(Path.Combine(_errorfolder, "8A1A74201D6A.txt"), _filedelnap, _lokallog);
    }

    // https://stackoverflow.com/a/5843618
    private static string ExportImage(PdfDictionary image, ref int count, string _elo, NLog.Logger naplo)
    {
        // Reads the image's /Filter, which may be a single name or an array of names, and passes
        // it to ExportJpegImage only when it includes /DCTDecode.
        string filename = ""; // nehogy ures return value
        string filter = "";
        PdfArray classicFilter = null;

        try
        {
            // Reads /Filter as a single name; an exception leaves an empty string, so the array
            // form is tried next.
            filter = image.Elements.GetName("/Filter");
        }
        catch (Exception)
        {
            filter = "";
        }

        try
        {
            classicFilter = image.Elements.GetArray("/Filter");
        }
        catch (Exception)
        {
            classicFilter = null;
        }

        // With a single-name filter, only /DCTDecode is decoded; Flate, BZip2 and any other filter
        // return an empty string.
        if(filter.Length != 0)
        { 
        switch (filter)
        {
            case "/FlateDecode":
                break;
            case "/BZip2Decode":
                break;
            case "/DCTDecode":
                filename = ExportJpegImage(image, ref count, _elo, naplo);
                break;
         }
        }
        else if (classicFilter != null)
        {
            // In the array form, any element equal to /DCTDecode sends the image to the JPEG path.
            for(int hh=0; hh< classicFilter.Elements.Items.Length; hh++)
            {
                if(classicFilter.Elements.Items.GetValue(hh).ToString().Equals("/DCTDecode"))
                {
                        filename = ExportJpegImage(image, ref count, _elo, naplo);
                        break;
                }
            }
        }

        return filename;
    }


    // /DCTDecode
    // https://stackoverflow.com/a/5843618
    // https://stackoverflow.com/questions/4770884/extracting-contents-from-a-pdf-xobject-dctdecode-pdf-file

    private static string ExportJpegImage(PdfDictionary image, ref int count, string _elo, NLog.Logger naplo)
    {
        // Decodes the image's raw DCT stream bytes with GDI+ and returns oldalolvas's result, or
        // an empty string on failure.
        string filename = ""; // nehogy ures return value

        MemoryStream ms = new MemoryStream();
        Image img = null;
        try
        {
            byte[] stream = image.Stream.Value;
            ms.Write(stream, 0, stream.Length);
            // GDI+ needs its source stream open while the Image is in use, which is why ms is
            // disposed only after img.
            img = Image.FromStream(ms);
        }
        catch (Exception exim)
        {
            // An image that cannot be decoded (corrupt, or its DCT data behind another filter) is
            // logged and treated as no barcode on the page.
            if (naplo != null)
            {
                naplo.Error("Image decode exception: {0} ", exim.Message);
            }
            ms.Dispose();
            return filename;
        }

        filename = oldalolvas(img, _elo, naplo);
        img.Dispose();
        ms.Dispose();

        return filename;
    }

    /// <summary>
    /// Reads QR and DataMatrix codes in every scan direction, including diagonals, expecting up to
    /// five. It returns the first value that starts with the trimmed prefix, or an empty string.
    /// With prefix " ABC " and reads "XYZ1" and "ABC123", it returns "ABC123".
    /// </summary>
    private static string oldalolvas(Image kep, string _elo, NLog.Logger naplo)
    {

        IBarcodeInfo[] retr_val = null;
        int i;
        string vk = "", nyers_vk = "";

        string v_elo = _elo.Trim();

        BarcodeReader olvaso = new BarcodeReader();

        olvaso.Settings.ScanDirection = ScanDirection.LeftToRight | ScanDirection.RightToLeft | ScanDirection.TopToBottom | ScanDirection.BottomToTop | ScanDirection.Angle45and135;
        olvaso.Settings.ScanBarcodeTypes = BarcodeType.QR | BarcodeType.DataMatrix;
        olvaso.Settings.ExpectedBarcodes = 5;

        olvaso.Settings.AutomaticRecognition = true;

        try
        {
            // A reader exception is logged and treated as no barcode on the image.
            retr_val = olvaso.ReadBarcodes(kep);
                }
        catch (Exception exar)
            {
            if (naplo != null)
                {
                    naplo.Error("ReadBarcodes exception: {0} ", exar.Message);
                }
            }

        if (retr_val != null && retr_val.Length != 0)
        {
            for (i = 0; i < retr_val.Length; i++)
            {
                // Has the reader return the value without non-data flags before the prefix test.
                retr_val[i].ShowNonDataFlagsInValue = false;
                nyers_vk = retr_val[i].Value;
                if (nyers_vk.StartsWith(v_elo))
                {
                    vk = nyers_vk;
                    break;
                }
            }
        }

        olvaso.Dispose();

        return vk;
    }

    /// <summary>
    /// Tells whether fajl resolves to a path under the folder mappa; a null or empty folder means
    /// the current directory.
    /// </summary>
    private static bool MappanBelul(string mappa, string fajl)
    {
        string alap = Path.GetFullPath(string.IsNullOrEmpty(mappa) ? "." : mappa);
        if (!alap.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            // The trailing separator stops a sibling with a longer name from matching, e.g. base
            // C:\out does not accept C:\output\a.pdf.
            alap += Path.DirectorySeparatorChar;
        }
        string teljes = Path.GetFullPath(fajl);
        // The comparison ignores case, e.g. C:\OUT\x.pdf counts as inside C:\out.
        return teljes.StartsWith(alap, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// When xnap is above zero, copies fullPath into an __archive__ subfolder next to it under the
    /// next free name, then passes the copy and xnap to DeleteHandler. Zero or a negative value
    /// does nothing.
    /// </summary>
    public static void ArchiveHandler(string fullPath, int xnap, NLog.Logger naplo)
    {
        bool jo = true;

        if (xnap > 0)
        {
            string kezdtelen = Path.GetFileNameWithoutExtension(fullPath);
            string exckezd = Path.GetExtension(fullPath);

            // The folder name is joined with a literal backslash, e.g. C:\in\a.pdf gives
            // C:\in\__archive__.
            string mappa = Path.GetDirectoryName(fullPath) + "\\__archive__";
            if (!Directory.Exists(mappa))
            {
                try
                {
                    Directory.CreateDirectory(mappa);
                }
                catch (Exception ex)
                {
                    naplo.Error("ArchiveHandler CreateDirectory: " + ex.Message + " " + mappa);
                }
            }

            if (Directory.Exists(mappa))
            {
                mappa = Path.Combine(mappa, kezdtelen + exckezd);
                // GetNextFileName supplies the name, so File.Copy gets a target chosen by
                // GetNextFileName rather than overwriting an existing archived copy by default.
                mappa = CymemexCommonUtils.GetNextFileName(mappa);
                try
                {
                    File.Copy(fullPath, mappa);
                }
                catch (Exception ex)
                {
                    jo = false;
                    naplo.Error("ArchiveHandler Copy: " + ex.Message + " " + mappa);
                }

                // DeleteHandler runs only after a successful copy.
                if (jo) { CymemexCommonUtils.DeleteHandler(mappa, xnap, naplo); }
            }
        }
    }
}
}
