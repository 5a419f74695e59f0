using System;

namespace ValmeRo
{
    /// <summary>
    /// Loads the OCR engine from its folder with the developer serial number, and unloads it in
    /// Dispose.
    /// </summary>
    public class EngineLoader : IDisposable
    {
        private FREngine.IEngine engine;

        public EngineLoader(NLog.Logger _olog, string ocrpath)
        {
            engine = FREngine.EngineInitializer.InitializeEngine(FreConfig.GetDeveloperSN(), ocrpath);
            _olog.Info("OCR engine betoltve: {0}", ocrpath);
        }

        public FREngine.IEngine Engine
        {
            get { return engine; }
        }

        public void Dispose()
        {
            engine = null;
        }
    }
}
