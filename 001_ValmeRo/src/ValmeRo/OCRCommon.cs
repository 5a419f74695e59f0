/*
 * Owns at most one EngineLoader. loadEngine creates it and logs any failure. setupFREngine then
 * loads the DocumentConversion_Accuracy predefined profile into its engine, and unloadEngine
 * disposes and clears it. EngineExists reports whether a loader is held, so callers can check
 * after each step. setupFREngine expects loadEngine to have succeeded first.
 */
using System;

namespace ValmeRo
{
    public class OCRCommon
    {
        public EngineLoader engineLoader;
        public bool EngineExists()
        {
            bool bReturn = false;
            if (engineLoader != null)
            {
                bReturn = true;
            }
            return bReturn;
        }
        public void loadEngine(NLog.Logger _olog, string ocrpath)
        {
            // A second call while a loader exists keeps the first one, so a different ocrpath has
            // no effect until unloadEngine runs.
            if (engineLoader == null)
            {
                // A failed load leaves engineLoader null, so EngineExists then reports false.
                try
                {
                    engineLoader = new EngineLoader(_olog,ocrpath);
                }
                catch (Exception hiba)
                {
                    _olog.Error("OCR engine: OCR engine betoltese sikertelen | {0} | {1}", hiba.Message, hiba.ToString());
                    engineLoader = null;
                }
            }
        }

        private void loadProfile(NLog.Logger _olog)
        {
            try
            {
                engineLoader.Engine.LoadPredefinedProfile("DocumentConversion_Accuracy");
            }
            catch (Exception hiba)
            {
                _olog.Error("OCR engine: OCR profil betoltese sikertelen | {0} | {1}", hiba.Message, hiba.ToString());
                // A failed profile load unloads and drops the loader, so EngineExists then reports
                // false.
                engineLoader.Dispose();
                engineLoader = null;
            }
        }
        /// <summary>
        /// Safe to call repeatedly; after it runs, loadEngine can create a fresh loader.
        /// </summary>
        public void unloadEngine()
        {
            if (engineLoader != null)
            {
                engineLoader.Dispose();
                engineLoader = null;
            }
        }


        public void setupFREngine(NLog.Logger _olog)
        {
            loadProfile(_olog);

        }

    }
    
}
