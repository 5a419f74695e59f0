/*
 * Holds shared constants and codes: string constants used as file-name suffixes, markers and log
 * tags, an error-code enum, and an OEM id enum. Nothing here has logic; each value gets its
 * meaning from the code that reads it.
 */
namespace ValmeRo
{

    /// <summary>
    /// Every member is a const, so its value is copied at compile time into each assembly that
    /// references it; changing one requires rebuilding those assemblies.
    /// </summary>
    public static class ImageCommons
    {
        public const string _irat = "IRAT";
        public const string _blank = "blank";
        /// <summary>
        /// Starts with an underscore, so appending it to a base name b yields b_lock.lock.
        /// </summary>
        public const string _lockfile = "_lock.lock";
        public const string _kotegtipusalapujelzes = "●";
        public const string _kotegtipusalapu = "● Job type based";
        public const string _capturestation = "CaptureStation";
        public const string _nincsszkenner = "<Szkenner nem található>";
        public const string _license = "<LICENSE-KEY>";
        public const string _scanveg = "-scan";
        public const string _wskit = ".ws";
        public const string _okkit = ".ok";
        public const string _ocrkit = ".ocr";
        /// <summary>
        /// The suffixes from _wskit to _tsvkit include the leading dot, so they are appended
        /// directly to a base name: name + _tifkit gives name.tif.
        /// </summary>
        public const string _dtakit = ".dta";
        public const string _tifkit = ".tif";
        public const string _pdfkit = ".pdf";
        public const string _txtkit = ".txt";
        public const string _tsvkit = ".tsv";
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

    /// <summary>
    /// Zero means success and every other code is negative, grouped by size. Neutral is -10, the
    /// next codes step by tens from -90 to -170, and from -5000 each hundred forms a group; for
    /// example -5200, -5210 and -5220 all sit in the OCR file export group.
    /// </summary>
    public enum OcuError : int
    {
        NO_Error = 0,
        Neutral = -10,

        Err_WrongImageFile = -90,
        Err_OcrEngine = -100,
        Err_RawOcrXmlFileIsMissing = -110,
        
        Err_ImageCropError = -120,
        Err_ImageFolderCreationError = -130,
        Err_ImageSaveError = -140,
        Err_XMLSaveError = -150,
        Err_SaveError = -160,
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
        
        Err_AccessRule = -5400
    }

    /// <summary>
    /// OEM_Market has the explicit number 5311, while NO_OEM is 0, the value an unset field of this
    /// enum type holds.
    /// </summary>
    public enum OcuOEMList
    {
        NO_OEM = 0,
        OEM_Market = 5311
        
    }



}
