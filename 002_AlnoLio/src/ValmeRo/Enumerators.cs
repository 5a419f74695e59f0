/*
 * Holds constants and codes shared across ValmeRo: marker and label strings, file extensions, mode
 * names and log event tags in ImageCommons, plus result codes in OcuError and OEM identifiers in
 * OcuOEMList.
 */
namespace ValmeRo
{
    public static class ImageCommons
    {
        public const string _irat = "IRAT";
        public const string _blank = "blank";
        public const string _lockfile = "_lock.lock";
        public const string _kotegtipusalapujelzes = "●";
        /// <summary>
        /// This label starts with the marker character in _kotegtipusalapujelzes, so a test for
        /// that prefix also matches the label.
        /// </summary>
        public const string _kotegtipusalapu = "● Job type based";
        public const string _capturestation = "CaptureStation";
        public const string _nincsszkenner = "<Szkenner nem található>";
        public const string _license = "YOUR-LICENSE-KEY";

        public const string _scanveg = "-scan";

        //Közös fájlkiterjesztések
        public const string _wskit = ".ws";
        /// <summary>
        /// Each extension includes its leading dot, so it can be appended straight to a base name:
        /// "page" plus _tifkit gives "page.tif".
        /// </summary>
        public const string _okkit = ".ok";
        public const string _ocrkit = ".ocr";
        public const string _dtakit = ".dta";
        public const string _tifkit = ".tif";
        public const string _pdfkit = ".pdf";
        public const string _txtkit = ".txt";
        public const string _tsvkit = ".tsv";

        //Lehetséges ügyintéző példa mód string
        public const string _KOZULET = "KOZULET";
        public const string _MAGAN = "MAGAN";

        /// <summary>
        /// Tags that name the stage a log entry belongs to.
        /// </summary>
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
    /// Zero means success and every other code is negative. Codes from -100 to -170 go down in
    /// steps of 10, and the -5000 range runs from -5000 to -5400.
    /// </summary>
    public enum OcuError
    {
        NO_Error = 0,
        Neutral = -10,


        //DOCUMENT  Hibák
        Err_WrongImageFile = -90,

        //OCU Exportálási hibák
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

    public enum OcuOEMList
    {
        /// <summary>
        /// NO_OEM is 0, and OEM_Market has the explicit value 5311.
        /// </summary>
        NO_OEM = 0,
        OEM_Market = 5311
    }
}
