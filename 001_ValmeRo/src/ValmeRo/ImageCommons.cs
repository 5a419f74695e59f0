/*
 * Holds the shared vocabulary of the processing code: an OEM id list, numeric result codes, and
 * constant strings. The constants cover file extensions, marker names and log event tags.
 * Everything is a compile-time value, so call sites get copies and changing one needs a rebuild of
 * every project that uses it.
 */
namespace ValmeRo
{
    /// <summary>
    /// Members carry explicit numeric ids, so the number itself, 5311 for OEM_Market, is what is
    /// stored or compared.
    /// </summary>
    public enum OcuOEMList
    {
        NO_OEM = 0, //"Nincs OEM",                
        OEM_Market = 5311,//"Market"
    }
    /// <summary>
    /// Zero means success and every other code is negative. Neutral (-10) marks a plain log entry
    /// and is not a failure. Codes from -5000 down cover engine, export and statistics stages, in
    /// steps of 10 within one stage and 100 between stages.
    /// </summary>
    public enum OcuError
    {
        NO_Error = 0,               //Nincs hiba
        Neutral = -10,              //Semleges bejegyzés napló
        Err_WrongImageFile = -90,
        Err_OcrEngine = -100,       //OCRMotor olvasási kód
        Err_RawOcrXmlFileIsMissing = -110,   //Nincs OCR XML OCR hiba
        Err_ImageCropError = -120,         //Képdarabolási hiba
        Err_ImageFolderCreationError = -130,  //Mappa létrehozási hiba
        Err_ImageSaveError = -140,     //Kép mentési hiba
        Err_XMLSaveError = -150,       //Virtuális szken XML létrehozási mentési hiba
        Err_SaveError = -160,      //Mentési hiba
        Err_MoveError = -170,
        Err_UnreadFileTooManyPages = -5000,
        Err_UnreadFile = -5010,
        Err_CreateDocumentProcessingParams = -5020,
        Err_AddImageFile = -5030,
        Err_ProcessingPages = -5040,
        Err_XLXSExport = -5100,
        Err_OCRFileExport = -5200,
        Err_OCRZipFileExport = -5210,
        Err_OCRFileFolderDelete = -5220,
        Err_StatisticSave = -5300,
        Err_AccessRule = -5400,
    }
    public static class ImageCommons
    {
        public const string _irat = "IRAT";
        public const string _blank = "blank";
        public const string _lockfile = "_lock.lock";
        /// <summary>
        /// _kotegtipusalapu begins with this marker, so a prefix test for the marker also matches
        /// that label.
        /// </summary>
        public const string _kotegtipusalapujelzes = "●";
        public const string _kotegtipusalapu = "● Job type based";
        public const string _capturestation = "CaptureStation";
        public const string _nincsszkenner = "<Szkenner nem található>";

        public const string _license = "00000000-0000-0000-0000-000000000000"; //Licensz kód
        public const string _scanveg = "-scan";

        /// <summary>
        /// Each extension keeps its leading dot, so it can be appended directly to a base name or
        /// compared with the result of Path.GetExtension.
        /// </summary>
        public const string _wskit = ".ws";
        public const string _okkit = ".ok";
        public const string _ocrkit = ".ocr";
        public const string _dtakit = ".dta";
        public const string _tifkit = ".tif";
        public const string _pdfkit = ".pdf";

        public const string _txtkit = ".txt";
        public const string _tsvkit = ".tsv";

        /// <summary>
        /// These are fixed text tags written to logs; changing one breaks the matching of any
        /// entries already logged with the old text.
        /// </summary>
        public const string _KOZULET = "KOZULET";
        public const string _MAGAN = "MAGAN";
        public const string _LOGKOTEGLETREHOZ = "KOTEG-LETREHOZ";
        public const string _LOGKOTEGMEGNYIT = "KOTEG-MEGNYIT";
        public const string _LOGKOTEGTOROL = "KOTEG-TOROL";
        public const string _LOGSZKENOLDAL = "SZKENNERSZKEN-OLDAL";
        public const string _LOGVIRTSZKENOLDAL = "VIRTUALSZKEN-OLDAL";
        public const string _LOGFELISMERESVKOLDAL = "FELISMERES-VONALKOD-URESOLDAL-OLDAL";
        public const string _LOGFELDOLGOZAS = "FELDOLGOZAS-OCR-OLDAL";
        public const string _LOGVERIFYSTARTOLDAL = "ERVENYESITES-OLDAL-BETOLT";
        public const string _LOGVERIFYMENTOLDAL = "ERVENYESITES-OLDAL-MENT";
        public const string _LOGUPLOADOLDAL = "ATADAS-OLDAL";
    }
}
