using System;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Vintasoft.Imaging;
using Vintasoft.Barcode;
using Vintasoft.Twain;
using System.Management;

namespace ValmeRo
{
public class CymemexSysControl
{
    /// <summary>
    /// Unmanaged loading method
    /// </summary>
    /// <param name="dllToLoad"></param>
    /// <returns></returns>
    [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
    public static extern IntPtr LoadLibrary(string dllToLoad);

    private static Dictionary<string, Assembly> dic;
    private static Dictionary<string, string> dicfile;

    public const string sInputFolder = "SourceFolder";
    public const string sOutputFolder = "DestinationFolder";
    public const string sErrorFolder = "ExceptionFolder";
    public const string sProcessedFolder = "ProcessedFolder";
    public const string sOCROutputFolder = "OCRTargetFolder";
    public const string sVerificationFolder = "VerificationFolder";

    /// <summary>
    /// Appends a trailing separator unless one is already there. If the path contains the alternate
    /// separator, that separator is appended. Whitespace-only input is returned unchanged.
    /// </summary>
    public static string PathAddBackslash(string path)
    {
        if (path.Trim().Length > 0)
        {
            string sb, sw;
            char c;
            c = Path.DirectorySeparatorChar;
            sb = c.ToString();
            c = Path.AltDirectorySeparatorChar;
            sw = c.ToString();

            path = path.TrimEnd();

            // If the path already has a separator of the same type on the end,
            // then don't change it

            if (path.EndsWith(sb) || path.EndsWith(sw))
            {
                return path;
            }

            // If the path uses alternating separators, handle that

            int ialt = path.IndexOf(sw, System.StringComparison.Ordinal);   // respects Unicode characters
            if (ialt >= 0)
            {
                return path + sw;
            }
            else
            {
                return path + sb;                                         // respects Unicode characters
            }
        }
        return path;
    }

    /// <summary>
    /// ProductType 1 means a workstation. Any other value, such as a server or domain controller,
    /// counts as server. When the query returns no rows, the result is false.
    /// </summary>
    public static bool IsServerVersion()
    {
        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
        {
            foreach (ManagementObject os in searcher.Get())
            {
                //https://msdn.microsoft.com/en-us/library/windows/desktop/aa394239(v=vs.85).aspx
                return (uint)os.GetPropertyValue("ProductType") != 1;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the folder to use for told under szulo. An empty vmi builds a default path:
    /// Documents for a workstation, Public Documents for server or for a szulo containing
    /// "Service". The folder is created if it is missing. An empty string is returned when creation
    /// fails.
    /// </summary>
    public static string SubFolderMaker(string vmi ,string szulo , string told)
    {
        string sreturn;
        string xpathp = vmi.Trim();
        if (xpathp.Length==0)       // rendes, nincs eloirva pathban nehol // olyan nincs, hogy "" , ez mindig tartalmaz valamit
        {
            if (!IsServerVersion())
            {
                if (!szulo.Contains("Service"))
                {
                    xpathp = Path.Combine(
                         Environment.GetFolderPath(Environment.SpecialFolder.Personal), szulo);
                }
                else
                {
                    xpathp = Path.Combine(
                         Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), szulo);
                }
            }
            else
            {
                xpathp = Path.Combine(
                     Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), szulo);
            }
            xpathp = Path.Combine(xpathp , told);
            xpathp = CymemexSysControl.PathAddBackslash(xpathp);
        }
        if (xpathp.Length != 0)
        {
            sreturn = xpathp;
            // ha mar tartalmaz valami pathot a modul
            if (!Directory.Exists(xpathp))
            {
                try
                {
                    Directory.CreateDirectory(xpathp);
                }
                catch (Exception)
                {
                    sreturn = "";
                }
            }
        }
        else
        {
            sreturn = "";
        }
        return sreturn;
    }

    /// <summary>
    ///  x64 or x86
    /// </summary>
    /// <returns></returns>
    public static bool Is64bitOS()
    {
        bool bx = false;
        try
        {
            bx = Environment.Is64BitOperatingSystem;
            //https://msdn.microsoft.com/en-us/library/system.environment.is64bitoperatingsystem%28v=vs.110%29.aspx
        }
        catch
        {
        }
        return bx;
    }
    /// <summary>
    /// This method to make a prewarm regarding the license regular check. 
    /// This will show or hide the watermark on the image, or the barcode. License checking for QR code is not implemented.
    /// L.: https://www.vintasoft.com/vsimaging-dotnet-onlinehelp/Imaging/Licensing.html
    /// </summary>
    public static bool WarmUpLicences()
    {
        bool breturn = true;
        if (IsServerVersion())
        {
            // Register Imaging .NET license for the current AppDomain
            ImagingGlobalSettings.RegisterImaging("Jane Doe (Servers)",
                "jane.doe@company.example",
                "<IMAGING_SERVER_LICENSE_KEY>");

            // Register Barcode .NET license for the current AppDomain
            BarcodeGlobalSettings.RegisterBarcodeReader("Jane Doe (Servers)",
                "jane.doe@company.example",
                "<BARCODE_SERVER_LICENSE_KEY>");
            return breturn;
        }

        //IMAGING
        ImagingGlobalSettings.RegisterImaging("Jane Doe",
            "jane.doe@company.example", "<IMAGING_LICENSE_KEY>");
        BarcodeGlobalSettings.RegisterBarcodeReader("Jane Doe",
            "jane.doe@company.example", "<BARCODE_LICENSE_KEY>");

        //TWAIN
        TwainGlobalSettings.Register("Jane Doe",
            "jane.doe@company.example", "<TWAIN_LICENSE_KEY>");

        return breturn;
    }
    /// <summary>
    /// Needed for barcode generation
    /// </summary>
    /// <param name="nameassembly"></param>
    public static void LoadDllsforBarcodePrinting(string nameassembly)
    {
        ManagedDllLoad(nameassembly + ".BarcodeStandard.dll", "BarcodeStandard.dll", false);
        ManagedDllLoad(nameassembly + ".netstandard.dll", "netstandard.dll", false);
        ManagedDllLoad(nameassembly + ".System.Drawing.Common.dll", "System.Drawing.Common.dll", false);
    }
    /// <summary>
    /// Embedded resource names are the assembly's default namespace plus the file name. The three
    /// VintaSoft libraries are written to disk and loaded from file. The other libraries are loaded
    /// from bytes only. The native Magick library matches the bitness of the process.
    /// </summary>
    public static void LoadDlls(string nameassembly)
    {
        ManagedDllLoad(nameassembly + ".Vintasoft.Imaging.dll", "Vintasoft.Imaging.dll", true);
        ManagedDllLoad(nameassembly + ".Vintasoft.Barcode.dll", "Vintasoft.Barcode.dll", true);
        ManagedDllLoad(nameassembly + ".Vintasoft.Twain.dll", "Vintasoft.Twain.dll", true);


        ManagedDllLoad(nameassembly + ".CommonDialogs.dll", "CommonDialogs.dll", false);
        ManagedDllLoad(nameassembly + ".NLog.dll", "NLog.dll", false);
        ManagedDllLoad(nameassembly + ".PdfSharp.dll", "PdfSharp.dll", false);
        ManagedDllLoad(nameassembly + ".Magick.NET.Core.dll", "Magick.NET.Core.dll", false);
        ManagedDllLoad(nameassembly + ".Magick.NET.SystemDrawing.dll", "Magick.NET.SystemDrawing.dll", false);
        ManagedDllLoad(nameassembly + ".Magick.NET-Q8-AnyCPU.dll", "Magick.NET-Q8-AnyCPU.dll", false);

        if (Environment.Is64BitProcess)
        {
            UnmanagedDllLoad(nameassembly + ".Magick.Native-Q8-x64.dll", "Magick.Native-Q8-x64.dll");
        }
        else
        {
            UnmanagedDllLoad(nameassembly + ".Magick.Native-Q8-x86.dll", "Magick.Native-Q8-x86.dll");
        }
    }

    /// <summary>
    /// Deletes only the files written by ManagedDllLoad. Files still in use stay, because errors
    /// are ignored.
    /// </summary>
    public static void DeleteFileDlls()
    {
        if (dicfile != null)
        {
            int i;
            string[] entries = new string[dicfile.Count];
            dicfile.Values.CopyTo(entries, 0);
            for (i = 0; i < entries.Length; i++)
            {
                try
                {
                    File.SetAttributes(entries[i], FileAttributes.Normal);
                    File.Delete(entries[i]);
                }
                catch (Exception)
                {
                }
            }
        }
    }
    
    /// <summary>
    /// Writes an embedded native DLL into an "mssrv" folder, which is per-user temp on a
    /// workstation and ProgramData on a server. LoadLibrary then loads it. When the copy fails,
    /// nothing is loaded, so a file left there by another account is never loaded instead; a
    /// failed copy or load is written to the event log.
    /// </summary>
    private static void UnmanagedDllLoad(string embeddedResource, string umfileName)
    {
        string tpath;
        EventLog eveloger = new EventLog();
        try
        {
            // The event source is the first dot-separated part of the resource name.
            eveloger.Source = embeddedResource.Split('.')[0];       // 0 == pl DDCMonitor
        }
        catch (Exception)
        {
            eveloger.Source = "CymemexDocumentandDataCapture";
        }
        eveloger.Log = "Application";


        if (!CymemexSysControl.IsServerVersion())
        {
            tpath = Path.GetTempPath() + @"\mssrv\";
        }
        else
        {
            tpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\mssrv\";
        }
        // ha nem letezik akkor at kell tenni az egeszet az ideigleresre
        if (!Directory.Exists(tpath))
        {
            Directory.CreateDirectory(tpath);
        }
        // a vegso meghajtonap atvivendo file
        string path_fixcsatl = System.IO.Path.Combine(tpath, umfileName);
        // load as file

        // the special about this we (for some reason) need to make it the local temp of the user
        // else win10 und UAC security problem

        using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedResource))
        {
            try
            {
                using (Stream fileStream = File.Create(path_fixcsatl))
                {
                    // Copy the assembly to the temporary file
                    Byte[] buffer = new Byte[4096];

                    while (true)
                    {
                        int read = manifestResourceStream.Read(buffer, 0, 4096);
                        if (read < 1)
                            break;

                        fileStream.Write(buffer, 0, read);
                    }

                }     
            }
            catch
            {
                try
                {
                    eveloger.WriteEntry("Delete this folder: " + tpath, EventLogEntryType.Error);
                }
                catch (Exception)
                {
                }
                eveloger.Dispose();
                return;
            }
        }
        try
        {
            if (LoadLibrary(path_fixcsatl) == IntPtr.Zero)
            {
                eveloger.WriteEntry("Cannot load: " + path_fixcsatl, EventLogEntryType.Error);
            }
        }
        catch (Exception)
        {
        }
        eveloger.Dispose();
    }

    /// <summary>
    /// Loads an embedded managed assembly and caches it by full name for Get. The method throws if
    /// the resource is missing. When filealapu is true, the file is rewritten only if its SHA-1
    /// differs from the embedded bytes, so an unchanged file already on disk is reused.
    /// </summary>
    private static void ManagedDllLoad(string embeddedResource, string fileName, bool filealapu)
    {
        string tpath;
        EventLog eveloger = new EventLog();
        try
        {
            eveloger.Source = embeddedResource.Split('.')[0];       // 0 == pl DDCMonitor
        }
        catch (Exception)
        {
            eveloger.Source = "CymemexDocumentandDataCapture";
        }
        eveloger.Log = "Application";

        if (dic == null)
        {
            dic = new Dictionary<string, Assembly>();
        }
        if (dicfile == null)
        {
            dicfile = new Dictionary<string, string>();
        }

        /// Get DLL (as array of bytes) from the resources
        byte[] dll = null;
        Assembly ass = null;
        Assembly thisExe = null;

        if (CymemexSysControl.IsServerVersion())
        {
            // On a server the resources are read from the assembly holding
            // CymemexImageBatchSplitter, not from the executing assembly.
            thisExe = System.Reflection.Assembly.GetAssembly(typeof(CymemexImageBatchSplitter));
        }
        else
        {
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
        }

        using (Stream stream = thisExe.GetManifestResourceStream(embeddedResource))
        {
            if (stream == null)
            {
                throw new Exception(embeddedResource + " DLL couldn't find as embedded resource");
            }
            dll = new byte[(int)stream.Length];
            stream.Read(dll, 0, (int)stream.Length);
            if (!filealapu)
            {
                try
                {
                    ass = Assembly.Load(dll);
                    // Add throws on a repeated full name, and the catch swallows it, so the first
                    // loaded copy stays cached.
                    dic.Add(ass.FullName, ass);
                }
                catch (Exception)
                {
                }
            }
        }

        /// Check if exists already
        if (filealapu)
        {
            bool bazonos = false;
            string celfajl = "";
            using (SHA1CryptoServiceProvider SHA1 = new SHA1CryptoServiceProvider())
            {
                //https://www.computerhope.com/folder.htm
                //https://en.wikipedia.org/wiki/Shadow_copy
                // For Windows 8 and later the "%LocalAppData%\Microsoft\Windows\SettingSync" was banned too :)

                // https://msdn.microsoft.com/en-us/library/windows/desktop/bb762584(v=vs.85).aspx
                // For example, on 32-bit versions of Windows, the known folder FOLDERID_ProgramData has the value "C:\ProgramData" in all installations.





                tpath = null;
                string beagyazotthash = BitConverter.ToString(SHA1.ComputeHash(dll)).Replace("-", string.Empty);
                if (!CymemexSysControl.IsServerVersion())
                {
                    tpath = Path.GetTempPath() + @"\mssrv\";
                }
                else
                {
                    tpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\mssrv\";
                }
                // ha nem letezik akkor at kell tenni az egeszet az ideigleresre
                if (!Directory.Exists(tpath))
                {
                    try
                    {
                        Directory.CreateDirectory(tpath);
                    }
                    catch (Exception)
                    {
                        tpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    }
                }
                // a vegso meghajtonap atvivendo file
                celfajl = tpath + @"\" + fileName;

                if (File.Exists(celfajl))
                {
                    byte[] fajlbajtok = File.ReadAllBytes(celfajl);
                    string fajlhash = BitConverter.ToString(SHA1.ComputeHash(fajlbajtok)).Replace("-", string.Empty);
                    if (beagyazotthash == fajlhash)
                    {   // van es ugyanaz
                        bazonos = true;
                    }
                    else
                    {   // van de nem azonos
                        bazonos = false;
                    }
                }
                else
                {
                    bazonos = false;
                }
            }
            // kell az ujjat irni fel
            if (!bazonos)
            {
                try
                {
                    File.Delete(celfajl);
                }
                catch (Exception)
                {
                }
                try
                {

                    File.WriteAllBytes(celfajl, dll);
                }
                catch (Exception)
                {
                    try
                    {
                        // If writing the event with the derived source fails, the write is retried
                        // under the "Application" source.
                        eveloger.WriteEntry("Delete this folder: " + tpath, EventLogEntryType.Error);
                    }
                    catch (Exception)
                    {
                        eveloger.Source = "Application";
                        eveloger.WriteEntry("Delete this folder: " + tpath, EventLogEntryType.Error);
                    }
                }
                // ha nem tudta irni akkor raerakerdezunk, mert onelkul nem fog menni
                // nem lehet irni?
            }
            if (File.Exists(celfajl))
            {
                // van file csak betolteskor, ha volt kihagyos, leiratasoknal hianyzott resz, akkor nem tolti be
                ass = Assembly.LoadFile(celfajl);
                // Unlike the byte load, this Add has no catch. Loading the same file-based DLL
                // twice throws here.
                dic.Add(ass.FullName, ass);
                dicfile.Add(ass.FullName, celfajl);
                File.SetAttributes(celfajl, File.GetAttributes(celfajl) | FileAttributes.Hidden);
            }
        }
        eveloger.Dispose();
    }
    /// <summary>
    /// Looks up an assembly cached by ManagedDllLoad. Returns null when the name is unknown or
    /// nothing has been loaded.
    /// </summary>
    public static Assembly Get(string assemblyFullName)
        {
            if (dic == null || dic.Count == 0)
            {
                return null;
            }
            if (dic.ContainsKey(assemblyFullName))
            {
                return dic[assemblyFullName];
            }
            return null;
        }
    }
}
