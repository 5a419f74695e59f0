/*
 * Runs table extraction on one input file taken from a watched folder tree. ProcessTableExtract
 * loads the OCR engine, renames the source to the temporary extension and then calls
 * TableExtractionFromImageProcess. That method runs table-only page analysis on a copy placed in
 * the waiting folder and builds per-page symbol statistics. From those statistics it either
 * exports an XLSX with a statistics text file to the target folder, or zips the engine document
 * into the manual folder, and it finally moves the renamed source to the processed or error
 * folder. The statistics counters are instance fields that clearStatistics resets per page, the
 * recursive calculateStatistics* methods fill and gethibaertek reads. Because ProcessTableExtract
 * sets the extension, logger, threshold, page limit, waiting folder and the static engine loader,
 * it has to run before any other method here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Principal;
using NLog;

namespace ValmeRo.TableExtractor
{
    class CymemexTableExtractor
    {
        private Logger _lokallog = null;
        /// <summary>
        /// Static, so it is shared by every instance, and each ProcessTableExtract call overwrites
        /// it. calculateStatisticsForChar reads it to create CharParams, so a run that is still
        /// walking statistics depends on the engine loaded by the latest call.
        /// </summary>
        private static EngineLoader _engineLoader = null;
        private CymemexTaskControl _allni = null;
        /// <summary>
        /// Temporary extension for the renamed source. It is set on each ProcessTableExtract call
        /// and used to find the renamed file again.
        /// </summary>
        private String _tmpext = null;
        private String _tempmappa = null;
        private String _varakozokepekmappa = null;
        /// <summary>
        /// Kept as a field so the cleanup and the outer catch can close the engine document
        /// whatever step failed.
        /// </summary>
        private FREngine.FRDocument document = null;
        /// <summary>
        /// Percentage limit compared with gethibaertek per listed page: a page at or above it sends
        /// the whole file to the manual folder.
        /// </summary>
        private int _manualthreshold = 0;
		/// <summary>
		/// Page limit applied only when no page list is parsed. The initializer value is always
		/// overwritten by ProcessTableExtract.
		/// </summary>
		private int _maxpages = 500;

        private OCRCommon ocrparams;

        /// <summary>
        /// Per-page counters, reset by clearStatistics before each page and filled by the
        /// calculateStatistics* walk. tablak counts table blocks, including tables nested in cells.
        /// </summary>
        private int suspiciousSymbolsCount = 0;
        private int unrecognizedSymbolsCount = 0;
        private int allSymbolsCount = 0;
        int allWordsCount = 0;
        int notDictionaryWordsCount = 0;
        int tablak = 0;


        public CymemexTableExtractor()
        {
        }

        /// <summary>
        /// Returns OcuError.Neutral if the rename fails, Err_OcrEngine if the engine did not load,
        /// and otherwise the result of the processing step. The engine is loaded for each call and
        /// unloaded before returning, whatever the outcome.
        /// </summary>
        public OcuError ProcessTableExtract(string _pdffile, string watchpath, string celmappa, string errormappa, string processedmappa, string manualmappa, int manualthreshold, int maxpages,Logger logparam, CymemexTaskControl stopkontroll, string enginepath, int delnap, string varmappa)
        {
            bool processokay = true;
            OcuError lasterr = OcuError.Neutral;
            // Set on each call: TableExtractionFromImageProcess derives the renamed path with this
            // same extension.
            _tmpext = ".ocuproc";
            _lokallog = logparam;
            _allni = stopkontroll;

            _manualthreshold = manualthreshold;
            _maxpages = maxpages;


            ocrparams = new OCRCommon();

            ocrparams.engineLoader = null;

            // If the engine or its profile fails to load, _engineLoader is null: the source is not
            // renamed, stays in the source folder to be taken again, and an engine error is
            // returned.
            ocrparams.loadEngine(_lokallog, enginepath);
            if (!ocrparams.EngineExists())
            {
                _lokallog.Error("OCR modul betoltese sikertelen!");
            }
            else
            {
                ocrparams.setupFREngine(_lokallog);
                if (!ocrparams.EngineExists())
                {
                    _lokallog.Error("OCR profil betoltese sikertelen!");
                }
            }
            // Copied into the static field, which the per-character statistics code uses later to
            // create CharParams objects.
            _engineLoader = ocrparams.engineLoader;
            if (_engineLoader == null)
            {
                processokay = false;
                lasterr = OcuError.Err_OcrEngine;
            }

            _varakozokepekmappa = varmappa;

            if (_lokallog != null)
                _lokallog.Info("Start processing. File: {0}", Path.GetFileName(_pdffile));

            _allni.megkellallni();

            // For example, C:\watch\a\b.pdf becomes C:\watch\a\b.ocuproc.
            string fname = Path.ChangeExtension(_pdffile, _tmpext);
            try
            {
                if (processokay)
                {
                    // The processing step reads the renamed file. If the rename fails, the file
                    // keeps its name and processokay stops the processing call, so lasterr stays
                    // Neutral.
                    File.Move(_pdffile, fname);
                }
            }
            catch (Exception ex)
            {
                _lokallog.Error("Forraskep processing miatti atnevezese sikertelen: " + _pdffile + "  (" + ex.Message + ")");
                processokay = false;
            }

            if (processokay)
            {
                // Passes the original path, not the renamed one. The callee uses it for folder
                // mapping and page ranges, and derives the renamed path itself.
                lasterr = TableExtractionFromImageProcess(_pdffile, watchpath, celmappa, errormappa, processedmappa, manualmappa, _engineLoader, delnap);
            }

            if (_lokallog != null)
                _lokallog.Info("Table extraction finished. File: {0}", Path.GetFileName(_pdffile));


            // Runs on every path, including engine and rename failures.
            ocrparams.unloadEngine();
            ocrparams = null;

            return lasterr;
        }

        /// <summary>
        /// Returns NO_Error when the renamed input is missing, and otherwise the first error code
        /// set, which later steps can overwrite. The steps run in this order: create the target and
        /// manual folders, create the engine document and analysis parameters, copy the input to
        /// the waiting folder, read the page list, add and process the pages, build statistics,
        /// export or save for manual work, close the document, move the renamed source, and delete
        /// the waiting copy. Any exception not caught inside ends in Err_OcrEngine, and the source
        /// is then left in place.
        /// </summary>
        OcuError TableExtractionFromImageProcess(string imagePath, string watchpathroot, string celmapparoot, string errormapparoot, string processedmapparoot, string manualmapparoot, EngineLoader engineLoader, int tornapok)
        {
            OcuError hiba = OcuError.NO_Error;
            string bemenetifajl;
            string celutvonal;
            List<int> lista = new List<int>();
            List<string> hibastatisztika = new List<string>();
            FREngine.IntsCollection includedPages = null;
            Boolean kulddaopdf = false;

            // Maps the input's location under the watch root onto the target root. A failed
            // directory creation is ignored here and shows up later as an export error.
            celutvonal = CymemexCommonUtils.FolderConversion(imagePath, watchpathroot, celmapparoot);
            if (!Directory.Exists(celutvonal))
            {
                try
                {
                    Directory.CreateDirectory(celutvonal);
                }
                catch (Exception ex)
                {
                }
            }
            celutvonal = CymemexCommonUtils.FolderConversion(imagePath, watchpathroot, manualmapparoot);
            if (!Directory.Exists(celutvonal))
            {
                try
                {
                    Directory.CreateDirectory(celutvonal);
                }
                catch (Exception ex)
                {
                }
            }

            try
            {
                // The renamed path, the same one ProcessTableExtract moved the file to. An
                // exception from the path call leaves an empty string, and the method then returns
                // early.
                bemenetifajl = Path.ChangeExtension(imagePath, _tmpext);
            }
            catch (Exception e)
            {
                bemenetifajl = "";
            }

            //Ha nincs bemeneti fájl, kiugrunk

            if ((string.IsNullOrEmpty(bemenetifajl)) || (engineLoader == null))
            {
                // A missing input returns NO_Error; ProcessTableExtract does not call this without
                // an engine.
                return hiba;
            }

            // A missing renamed file also returns NO_Error with no work done.
            if (!File.Exists(bemenetifajl))
            {
                return hiba;
            }

            try
            {
                // Stored in the field so the cleanup code further down can close it.
                document = engineLoader.Engine.CreateFRDocument();
            }
            catch (Exception e)
            {
                hiba = OcuError.Err_OcrEngine;
                _lokallog.Error("OCR engine createdocument sikertelen: {0}", imagePath);
            }

            if (hiba != OcuError.NO_Error)
            {
                return hiba;
            }

            try
            {
                FREngine.DocumentProcessingParams documentProcessingParams = null;
                try
                {
                    documentProcessingParams = engineLoader.Engine.CreateDocumentProcessingParams();
                }
                catch (Exception ex)
                {
                    _lokallog.Error("OCR DocumentProcessingParams hiba: {0}", ex.Message);
                    hiba = OcuError.Err_CreateDocumentProcessingParams;
                    documentProcessingParams = null;
                }
                if (hiba == OcuError.NO_Error)
                {
                    // Page analysis looks for tables only, aggressively. Text, pictures, barcodes,
                    // business cards, separators, vector graphics and vertical text detection are
                    // turned off.
                    documentProcessingParams.PageProcessingParams.PageAnalysisParams.DetectTables = true;
                    documentProcessingParams.PageProcessingParams.PageAnalysisParams.AggressiveTableDetection = true;
                    documentProcessingParams.PageProcessingParams.PageAnalysisParams.DetectText = false;
                    documentProcessingParams.PageProcessingParams.PageAnalysisParams.DetectPictures = false;
                    documentProcessingParams.PageProcessingParams.PageAnalysisParams.DetectBarcodes = false;
                    documentProcessingParams.PageProcessingParams.PageAnalysisParams.DetectMultipleBusinessCards = false;
                    documentProcessingParams.PageProcessingParams.PageAnalysisParams.DetectSeparators = false;
                    documentProcessingParams.PageProcessingParams.PageAnalysisParams.DetectVectorGraphics = false;
                    documentProcessingParams.PageProcessingParams.PageAnalysisParams.DetectVerticalEuropeanText = false;

                    // Asks the engine to fix page orientation during preprocessing, before
                    // analysis.
                    documentProcessingParams.PageProcessingParams.PagePreprocessingParams.CorrectOrientation = true;

                    // specify OCR language
                    documentProcessingParams.PageProcessingParams.RecognizerParams.SetPredefinedTextLanguage("Hungarian");

                    //Átmeneti képfájl létrehozása a varakozokepekbe

                    string fname = CymemexCommonUtils.FolderConversion(imagePath, watchpathroot, _varakozokepekmappa) + Path.GetFileName(imagePath);
                    // A copy with the same name still in the waiting folder belongs to another
                    // run: this one takes the next free name, and only its own copy is deleted.
                    fname = CymemexCommonUtils.GetNextFileName(fname);
                    // The engine opens this copy, not the renamed source, which is left free to be
                    // moved to the processed or error folder afterwards.
                    try
                    {
                        File.Copy(bemenetifajl, fname);

                    }
                    catch (Exception ex)
                    {
                        _lokallog.Error("Atmeneti kepfajl létrehozása sikertelen: " + fname + "  (" + ex.Message + ")");
                        hiba = OcuError.Err_ImageSaveError;
                    }

                    // When the copy fails, everything below is skipped, including the move to the
                    // error folder, so the renamed source stays in the watch folder.
                    if (hiba == OcuError.NO_Error)
                    {
                        //Oldalszámok kiolvasása
                        lista = CymemexCommonUtils.GetPageRanges(imagePath);
                        if (lista.Count > 0)
                        {
                            includedPages = engineLoader.Engine.CreateIntsCollection();
                            foreach (int i in lista)
                            {
                                includedPages.Add(i);
                            }
                        }
                        else
                        {
                            _lokallog.Error("Nem ertelmezheto oldalszamok: {0}", imagePath);
                        }

                        try
                        {
                            document.AddImageFile(fname, null, null);
                        }
                        catch (Exception ex)
                        {
                            _lokallog.Error("PDF file hozzadas kivetel hiba: {0}", ex.Message);
                            hiba = OcuError.Err_AddImageFile;
                        }

                        try
                        {
                            if (includedPages != null)
                            {
                                try
                                {
                                    document.ProcessPages(includedPages, documentProcessingParams);
                                }
                                catch (Exception e)
                                {
                                    hiba = OcuError.Err_ProcessingPages;
                                    _lokallog.Error(e.Message);
                                }
                            }
                            else
                            {
                                // The page limit only applies when no page list was parsed; a
                                // document of exactly _maxpages pages is still processed.
                                if (document.Pages.Count <= _maxpages)
                                {
                                    try
                                    {
                                        document.Process(documentProcessingParams);
                                    }
                                    catch (Exception e)
                                    {
                                        hiba = OcuError.Err_ProcessingPages;
                                        _lokallog.Error(e.Message);
                                    }
                                }
                                else
                                {
                                    _lokallog.Error("Tul sok oldal, nem feldolgozott file: " + imagePath);
                                    hiba = OcuError.Err_UnreadFileTooManyPages;
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            _lokallog.Error("OCR engine processing sikertelen: {0}", e.Message);
                            hiba = OcuError.Err_ProcessingPages;
                        }

                        // Statistics are only built after successful processing. The first line
                        // holds a timestamp in the current culture format and the second the
                        // column header.
                        if (hiba == OcuError.NO_Error)
                        {
                            kulddaopdf = false;

                            hibastatisztika.Clear();
                            hibastatisztika.Add(System.DateTime.Now.ToString());
                            hibastatisztika.Add("Oldalszám".PadRight(10) + "Táblák".PadRight(10) + "Összes".PadRight(10) + "Gyanús".PadRight(10) + "Nem felism".PadRight(15) + "Bizonytalan%");

                            // With a page list, the file goes to manual work if any listed page
                            // has no table block or if its percentage reaches the threshold. For
                            // example, with a threshold of 5, a page with 200 symbols, 8
                            // suspicious and 2 unrecognized gives 10/200*100 = 5.00, which is at
                            // least 5, so the file is sent to manual.
                            if (lista.Count > 0)
                            {
                                foreach (int oldalszam in lista)
                                {
                                    clearStatistics();
                                    // Indexes the processed document by the listed page number
                                    // itself.
                                    calculateStatisticsForLayout(document.Pages[oldalszam].Layout);
                                    Single hibaertek = gethibaertek();
                                    string statisztikasor = (oldalszam + 1).ToString().PadRight(10) +
                                        tablak.ToString().PadRight(10) +
                                        allSymbolsCount.ToString().PadRight(10) +
                                        suspiciousSymbolsCount.ToString().PadRight(10) +
                                        unrecognizedSymbolsCount.ToString().PadRight(15) +
                                        hibaertek.ToString("0.00");
                                    hibastatisztika.Add(statisztikasor);
                                    if (tablak == 0)
                                    {
                                        kulddaopdf = true;
                                    }
                                    if (_manualthreshold <= hibaertek)
                                    {
                                        kulddaopdf = true;
                                    }
                                }

                            }
                            else
                            {
                                // Without a page list, the file always goes to manual. Rows are
                                // still written for every page, although they end up in no output
                                // on this path.
                                kulddaopdf = true;
                                for (int i = 0; i < document.Pages.Count; i++)
                                {
                                    clearStatistics();
                                    calculateStatisticsForLayout(document.Pages[i].Layout);
                                    Single hibaertek = gethibaertek();
                                    string statisztikasor = (i + 1).ToString().PadRight(10) +
                                        tablak.ToString().PadRight(10) +
                                        allSymbolsCount.ToString().PadRight(10) +
                                        suspiciousSymbolsCount.ToString().PadRight(10) +
                                        unrecognizedSymbolsCount.ToString().PadRight(15) +
                                        hibaertek.ToString("0.00");
                                    hibastatisztika.Add(statisztikasor);
                                }

                            }

                        }

                        if (hiba == OcuError.NO_Error)
                        {
                            if (!kulddaopdf)
                            {
                                // The target file keeps the input's base name under the mapped
                                // target folder: b.pdf becomes b.xlsx.
                                celutvonal = CymemexCommonUtils.FolderConversion(imagePath, watchpathroot, celmapparoot) + Path.GetFileName(imagePath);
                                celutvonal = Path.ChangeExtension(celutvonal, ".xlsx");

                                FREngine.XLExportParams XLParams = engineLoader.Engine.CreateXLExportParams();

                                XLParams.LayoutRetentionMode = FREngine.XLSXLayoutRetentionModeEnum.XLLRM_Default;
                                // All pages go into one worksheet. Only tables are written,
                                // without formatting or running titles.
                                XLParams.OnePagePerWorksheet = false;
                                XLParams.RemoveFormatting = true;
                                XLParams.TablesOnly = true;
                                XLParams.WriteRunningTitles = false;

                                try
                                {
                                    _lokallog.Info("XLSX export: {0}", celutvonal);
                                    document.Export(celutvonal, FREngine.FileExportFormatEnum.FEF_XLSX, XLParams);
                                    // Gives Everyone modify rights on the export. The boolean
                                    // result is not checked here.
                                    DoAccesRuleFile(celutvonal);
                                }
                                catch (Exception e)
                                {
                                    hiba = OcuError.Err_XLXSExport;
                                    _lokallog.Error("XLSX export hiba: {0}", e.Message);
                                }



                                if (hiba == OcuError.NO_Error)
                                {
                                    // The statistics go next to the XLSX as b.txt. AppendAllLines
                                    // adds to an existing file, so a repeated run with the same
                                    // name adds another block of rows.
                                    celutvonal = Path.ChangeExtension(celutvonal, ".txt");
                                    try
                                    {
                                        File.AppendAllLines(celutvonal, hibastatisztika);
                                        DoAccesRuleFile(celutvonal);
                                    }
                                    catch (Exception e)
                                    {
                                        hiba = OcuError.Err_StatisticSave;
                                        _lokallog.Error("Statisztika mentes hiba: {0}", e.Message);
                                    }
                                }


                            }
                            else
                            {

                                // The engine document is saved as a folder named like the input
                                // with a .tmp extension under the mapped manual folder. It is then
                                // zipped into a .cor file beside that folder.
                                celutvonal = CymemexCommonUtils.FolderConversion(imagePath, watchpathroot, manualmapparoot) + Path.GetFileName(imagePath);
                                celutvonal = Path.ChangeExtension(celutvonal, ".tmp");
                                try
                                {
                                    foreach (FREngine.FRPage oldal in document.Pages)
                                    {
                                        // The two 180-degree turns together leave each page image
                                        // in the orientation it already had.
                                        oldal.ImageDocument.Transform(FREngine.RotationTypeEnum.RT_Upsidedown, false, false);
                                        oldal.ImageDocument.Transform(FREngine.RotationTypeEnum.RT_Upsidedown, false, false);
                                    }
                                    document.SaveToFolder(celutvonal);
                                }
                                catch (Exception e)
                                {
                                    hiba = OcuError.Err_OCRFileExport;
                                    _lokallog.Error("OCR documentummappa mentes hiba: {0}", e.Message);
                                }

                                if (hiba == OcuError.NO_Error)
                                {
                                    // Fails the run with Err_AccessRule if setting rights on a
                                    // top-level file in the saved folder throws.
                                    if (!DoAccesRuleAllFilesInFolder(celutvonal))
                                    {
                                        hiba = OcuError.Err_AccessRule;
                                        _lokallog.Error("OCR documentummappa access rule beallitas hiba {0}", celutvonal);

                                    }
                                }



                                if (hiba == OcuError.NO_Error)
                                {
                                    try
                                    {
                                        // The old .cor is deleted first because
                                        // CreateFromDirectory throws if the destination exists.
                                        // File.Delete does nothing when the file is absent.
                                        File.Delete(Path.ChangeExtension(celutvonal, ".cor"));
                                        ZipFile.CreateFromDirectory(celutvonal, Path.ChangeExtension(celutvonal, ".cor"));
                                        DoAccesRuleFile(Path.ChangeExtension(celutvonal, ".cor"));
                                    }
                                    catch (Exception e)
                                    {
                                        hiba = OcuError.Err_OCRZipFileExport;
                                        _lokallog.Error("OCR dokumentummappa zip mentes hiba: {0}", e.Message);
                                    }


                                    try
                                    {
                                        // Removes the .tmp folder even when zipping failed. A
                                        // delete failure then replaces the zip error code.
                                        Directory.Delete(celutvonal, true);
                                    }
                                    catch (Exception e)
                                    {
                                        hiba = OcuError.Err_OCRFileFolderDelete;
                                        _lokallog.Error("OCR documentummappa torles hiba: {0}", e.Message);
                                    }
                                }
                            }

                            try
                            {
                                // Closed before the source is moved. A close failure is ignored,
                                // and the later close is skipped once the field is null.
                                document.Close();
                                document = null;
                            }
                            catch (Exception e)
                            {
                            }


                            if (hiba == OcuError.NO_Error)
                            {
                                // Built from the renamed path with the original extension
                                // restored, so b.ocuproc becomes processed\...\b.pdf.
                                celutvonal = CymemexCommonUtils.FolderConversion(bemenetifajl, watchpathroot, processedmapparoot) + Path.GetFileName(bemenetifajl);
                                celutvonal = Path.ChangeExtension(celutvonal, Path.GetExtension(imagePath));
                                try
                                {
                                    // The existing processed copy is removed first, because
                                    // File.Move throws when the destination exists.
                                    File.Delete(celutvonal);
                                    File.Move(bemenetifajl, celutvonal);
                                    DoAccesRuleFile(celutvonal);
                                    // Stamps the moved file with the current time before
                                    // DeleteHandler receives it along with the day count passed in
                                    // as delnap.
                                    File.SetLastWriteTime(celutvonal, DateTime.Now);
                                    CymemexCommonUtils.DeleteHandler(celutvonal, tornapok, _lokallog);
                                }
                                catch (Exception ex)
                                {
                                    hiba = OcuError.Err_MoveError;
                                    _lokallog.Error("Fajl .ocuproc mozgatas processed mappaba hiba: {0}", ex.Message);
                                }
                            }
                        }
                        if (hiba != OcuError.NO_Error)
                        {
                            // On any failure, also one of the export, zip, folder delete or processed
                            // move, the renamed source goes to the error folder under its own name,
                            // replacing any file already there. No access rule is set on it.
                            celutvonal = CymemexCommonUtils.FolderConversion(bemenetifajl, watchpathroot, errormapparoot) + Path.GetFileName(bemenetifajl);
                            celutvonal = Path.ChangeExtension(celutvonal, Path.GetExtension(imagePath));
                            try
                            {
                                _lokallog.Error("Fajl exception mappaba hiba: {0}", celutvonal);
                                File.Delete(celutvonal);
                                File.Move(bemenetifajl, celutvonal);

                            }
                            catch (Exception ex)
                            {
                                hiba = OcuError.Err_MoveError;
                                _lokallog.Error("Fajl .ocuproc mozgatas exception mappaba hiba: {0}", ex.Message);
                            }
                        }
                    }

                    // Covers paths where processing stopped before the close above, and tolerates
                    // a document that was never created.
                    try
                    {
                        if (document != null)
                            document.Close();
                        document = null;
                    }
                    catch (Exception e)
                    {
                    }

                    //Atmeneti fajl torlese
                    try
                    {
                        // Deletes only this run's copy in the waiting folder. A failure here is
                        // logged and leaves the error code unchanged.
                        File.Delete(fname);
                    }
                    catch (Exception ex)
                    {
                        _lokallog.Error("Fajltorles sikertelen." + ex.Message + "(" + fname + ")");
                    }
                }
            }
            catch (Exception e)
            {
                // Catches anything thrown outside the inner handlers, for example from reading
                // page ranges or creating the export parameters. The source then stays renamed in
                // the watch folder.
                hiba = OcuError.Err_OcrEngine;
                _lokallog.Error("OCR engine processing sikertelen: {0}", e.Message);
                try
                {
                    if (document != null)
                        document.Close();
                }
                catch (Exception)
                {
                }
            }


            document = null;
            // Forces a collection and waits for finalizers, so engine objects reachable only
            // through the dropped references are finalized before the method returns.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            includedPages = null;
            lista = null;
            return hiba;
        }

        /// <summary>
        /// Computes (suspicious + unrecognized) / all symbols * 100, and 0 when a page has no
        /// non-space symbols. For example, 3 suspicious and 1 unrecognized in 80 symbols gives
        /// 4/80*100 = 5.0. The result can go above 100, because a character can count both as
        /// suspicious and as unrecognized, and a space counts in the numerator but not in the
        /// total.
        /// </summary>
        Single gethibaertek()
        {
            Single retvalu = (suspiciousSymbolsCount + unrecognizedSymbolsCount);
            if (allSymbolsCount > 0)
            {
                retvalu /= allSymbolsCount;
            }
            else
            {
                retvalu = 0;
            }
            retvalu *= 100;

            return retvalu;
        }

        /// <summary>
        /// Has to be called before each page, otherwise the counters of earlier pages add into the
        /// next row and its percentage.
        /// </summary>
        void clearStatistics()
        {
            suspiciousSymbolsCount = unrecognizedSymbolsCount = allSymbolsCount = allWordsCount = notDictionaryWordsCount = tablak = 0;
        }

        /// <summary>
        /// Starting point of the recursive walk over one page layout: each top-level block is
        /// handed to calculateStatisticsForBlock.
        /// </summary>
        void calculateStatisticsForLayout(FREngine.Layout layout)
        {
            FREngine.LayoutBlocks blocks = layout.Blocks;
            for (int i = 0; i < blocks.Count; ++i)
                calculateStatisticsForBlock(blocks[i]);
        }

        /// <summary>
        /// Only text and table blocks contribute, and other block types are skipped. A table adds
        /// one to tablak and recurses into its cells, so tables nested inside cells are counted as
        /// well.
        /// </summary>
        void calculateStatisticsForBlock(FREngine.IBlock block)
        {
            switch (block.Type)
            {
                case FREngine.BlockTypeEnum.BT_Text:
                    calculateStatisticsForTextBlock(block.GetAsTextBlock());
                    break;
                case FREngine.BlockTypeEnum.BT_Table:
                    tablak++;
                    calculateStatisticsForTableBlock(block.GetAsTableBlock());
                    break;
            }
        }

        void calculateStatisticsForTextBlock(FREngine.TextBlock textBlockProperties)
        {
            calculateStatisticsForText(textBlockProperties.Text);
        }

        /// <summary>
        /// Each cell holds its own block, which goes back through calculateStatisticsForBlock, so
        /// cell text is counted like any text block.
        /// </summary>
        void calculateStatisticsForTableBlock(FREngine.TableBlock tableBlockProperties)
        {
            for (int i = 0; i < tableBlockProperties.Cells.Count; ++i)
            {
                calculateStatisticsForBlock(tableBlockProperties.Cells[i].Block);
            }
        }


        void calculateStatisticsForText(FREngine.Text text)
        {
            //Text recognition statistic should bew calculated only for paragraphs
            //because only paragraphs contain information about suspicious chars
            FREngine.Paragraphs paragraphs = text.Paragraphs;
            for (int i = 0; i < paragraphs.Count; ++i)
                calculateStatisticsForParagraph(paragraphs[i]);
        }

        void calculateStatisticsForParagraph(FREngine.Paragraph paragraph)
        {
            calculateCharStatisticsForParagraph(paragraph);
            calculateWordStatisticsForParagraph(paragraph);
        }

        /// <summary>
        /// Visits every character position of the paragraph text, spaces included.
        /// </summary>
        void calculateCharStatisticsForParagraph(FREngine.Paragraph paragraph)
        {
            for (int i = 0; i < paragraph.Text.Length; ++i)
                calculateStatisticsForChar(paragraph, i);
        }

        /// <summary>
        /// Creates a new CharParams through the static engine loader for each character, so the
        /// engine loaded by ProcessTableExtract must still be present. A space can still count as
        /// suspicious or unrecognized, but is left out of the total.
        /// </summary>
        void calculateStatisticsForChar(FREngine.Paragraph paragraph, int charIndex)
        {
            FREngine.CharParams charProperties = _engineLoader.Engine.CreateCharParams();
            paragraph.GetCharParams(charIndex, charProperties);

            if (charProperties.IsSuspicious)
                ++suspiciousSymbolsCount;

            if (isUnrecognizedSymbol(paragraph.Text[charIndex]))
                ++unrecognizedSymbolsCount;

            if (paragraph.Text[charIndex] != ' ')
                ++allSymbolsCount;
        }

        /// <summary>
        /// Accumulates word totals and non-dictionary words. gethibaertek does not use these
        /// counts.
        /// </summary>
        void calculateWordStatisticsForParagraph(FREngine.Paragraph paragraph)
        {
            allWordsCount += paragraph.Words.Count;
            for (int i = 0; i < paragraph.Words.Count; ++i)
            {
                if (!paragraph.Words[i].IsWordFromDictionary)
                    ++notDictionaryWordsCount;
            }
        }

        /// <summary>
        /// Only the '^' character is treated as an unrecognized symbol.
        /// </summary>
        bool isUnrecognizedSymbol(char symbol)
        {
            return symbol == '^';
        }


        /// <summary>
        /// Directory.GetFiles lists only the top-level files, so files in subfolders get no rule.
        /// The loop stops at the first exception and returns false.
        /// </summary>
        bool DoAccesRuleAllFilesInFolder(string targetDirectory)
        {
            bool retval = true;
            // Process the list of files found in the directory.
            string[] fileEntries = Directory.GetFiles(targetDirectory);
            foreach (string fileName in fileEntries)
            {
                try
                {
                    DoAccesRuleFile(fileName);
                }
                catch (Exception e)
                {
                    retval = false;
                    break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Adds an Allow rule with Modify rights for the Everyone well-known SID to the file's
        /// access list and writes the list back. Any exception, such as a missing file or lack of
        /// rights, makes it return false instead of throwing.
        /// </summary>
        bool DoAccesRuleFile(string xfileName)
        {
            bool retval = true;
                try
                {
                var fSecurity = File.GetAccessControl(xfileName);

                // Add the FileSystemAccessRule to the security settings.
                fSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Modify, AccessControlType.Allow));

                // Set the new access settings.
                File.SetAccessControl(xfileName, fSecurity);
                }
                catch (Exception e)
                {
                    retval = false;
                }
            return retval;
        }


    }
}
