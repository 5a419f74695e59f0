/*
 * Shared file helpers for a document-processing flow: turning a multi-page TIFF into a
 * JPEG-compressed PDF beside it, mapping a file's folder from a source tree into a target tree,
 * reading a page list out of a file name, picking a free numbered file name, probing whether a
 * file can be moved, and pruning old PDF and TIFF files at most once per qualifying hour using a
 * marker file. The class keeps no fields of its own. Most directory-creation and cleanup failures
 * are swallowed, so callers see problems only through return values or the log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;


namespace ValmeRo
{
    partial class CymemexCommonUtils
    {
/// <summary>
/// Returns true only when the TIFF was read and the PDF was written. The PDF goes next to the
/// source with the extension replaced, so scan.tif becomes scan.pdf.
/// </summary>
private bool BOtif2pdf(string srcfilename)
{
    bool btregy = true;
    ImageMagick.MagickImageCollection CpdfImage = null;

    string sdestfilename = Path.ChangeExtension(srcfilename, "pdf");

    // 10%-es memória korlát
    ImageMagick.ResourceLimits.LimitMemory(new ImageMagick.Percentage(10));
    // The memory limit set just above goes through the static ResourceLimits, so it applies to
    // every later Magick.NET operation in the process, not just this conversion.
    try
    {
        CpdfImage = new ImageMagick.MagickImageCollection(srcfilename, ImageMagick.MagickFormat.Tiff);

    }catch
    {
        btregy = false;
    }
    if(btregy)
    {
        // Each frame becomes one PDF page, JPEG-compressed at quality 75.
        for (int i = 0; i < CpdfImage.Count; i++)
        {
            CpdfImage[i].Format = ImageMagick.MagickFormat.Pdf;
            CpdfImage[i].Settings.Compression = ImageMagick.CompressionMethod.JPEG;
            CpdfImage[i].Quality = 75;
        }
        try
        {
            CpdfImage.Write(sdestfilename, ImageMagick.MagickFormat.Pdf);
        }
        catch
        {
            btregy = false;
        }
    }
    // When the read failed, the collection is still null, and the exception from Dispose is
    // absorbed here.
    try
    {
        CpdfImage.Dispose();
    }
    catch (Exception)
    {
    }
    GC.WaitForPendingFinalizers();
    return btregy;
}
/// <summary>
/// Rebases the folder of filen from the forrmappa tree onto celosmappa and creates it if it is
/// missing. Example: filen C:\in\a\x.tif, forrmappa C:\in\ and celosmappa D:\out\ give D:\out\a\.
/// forrmappa must be a prefix of that folder, including its trailing backslash, and a longer
/// forrmappa makes Substring throw. A creation failure is ignored and the path is still returned.
/// </summary>
public static string FolderConversion(string filen, string forrmappa, string celosmappa)
{
    string xell = "";
    xell = Path.GetDirectoryName(filen) + "\\";

    xell = xell.Substring(forrmappa.Length, xell.Length - forrmappa.Length);
    xell = celosmappa + xell;
    if (!Directory.Exists(xell))
    {
        try
        {
            Directory.CreateDirectory(xell);
        }
        catch (Exception)
        {
        }
    };
    return xell;
}
/// <summary>
/// Returns CommonApplicationData plus the subfolder, always ending in a backslash, and creates the
/// subfolder if it is missing. If creation fails, it falls back to CommonApplicationData itself.
/// </summary>
public static string GetServerWorkingFolder(string wishedsubfolder)
{
    string sret = "";

    sret = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                               wishedsubfolder);
    if (!Directory.Exists(sret))
    {
        try
        {
            Directory.CreateDirectory(sret);
        }
        catch (Exception)
        {
            sret = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
    }
    sret += "\\";
    return sret;
}
/// <summary>
/// Treats a file as locked when it cannot be renamed to the same name with a .lck extension; on
/// success the name is moved back at once. A missing file, or an existing .lck file, also makes the
/// move fail and so reports true.
/// </summary>
public static bool IsFileLocked(string patho)
{
    bool br = false;
    string sBackup = Path.ChangeExtension(patho, ".lck");
    try
    {
        File.Move(patho, sBackup);
        br = false;
    }
    catch (Exception)
    {
        br = true;
    }
    if (!br)
    {
        try
        {
            File.Move(sBackup, patho);
        }
        catch (Exception)
        {
        }
    }
    return br;
}
/// <summary>
/// Reads a page list from the part of the file name after its first space and returns zero-based
/// page indexes in ascending order, keeping duplicates. Example: "scan 1-3,5.tif" keeps " 1-3,5",
/// which yields 0, 1, 2 and 4.
/// </summary>
public static List<int> GetPageRanges(string fname)
{
    List<int> bref = new List<int>();

    string sext;
    bool bflaggo = true;

    sext = Path.GetFileNameWithoutExtension(fname);
    sext = sext.Trim();
    sext = sext.Replace(",,,", ",");
    sext = sext.Replace(",,", ",");
    sext = sext.Replace("---", "-");
    sext = sext.Replace("--", "-");
    try
    {
        // With no space, IndexOf gives -1 and Substring throws, so the result is an empty list.
        sext = sext.Substring(sext.IndexOf(' '));
    }
    catch (Exception)
    {
        bflaggo = false;
    }
    if (bflaggo)
    {
        // Only digits, commas and hyphens remain, so a parsed piece is never negative and -1 can
        // safely mark a failed parse.
        sext = RemoveSpecialCharacters(sext);
        string[] sxel = sext.Split(new char[] { ',' });
        foreach (string spage in sxel)
        {
            // A piece with more than one hyphen, such as 1-2-3, matches neither branch and is
            // dropped. An empty piece from a trailing comma fails to parse and is skipped, and so
            // does a number too large for int.
            string[] sxel2 = spage.Split(new char[] { '-' });
            int i1;
            int i2;

            if (sxel2.Length == 2)      // mondjuk 25-36
            {
                try
                {
                    i1 = int.Parse(sxel2[0]);
                }
                catch (Exception)
                {
                    i1 = -1;
                }
                try
                {
                    i2 = int.Parse(sxel2[1]);
                }
                catch (Exception)
                {
                    i2 = -1;
                }
                // A range is used only when start is not above end: "5-5" is page 5 alone, "7-3" is
                // dropped.
                if ((i1 != -1) && (i2 != -1) && (i1 <= i2))              // mindketto const, jol van beirva, az elso nem lehet nagyobb
                {
                    for (int j = i1; j <= i2; j++)
                    {
                        // Page numbers in the name are one-based, so 25-36 adds indexes 24 to 35.
                        bref.Add(j - 1);
                    }
                }
            }
            else                        // egyedul lev szam, pl 105
            {
                if (sxel2.Length == 1)
                {
                    try
                    {
                        i1 = int.Parse(sxel2[0]);
                    }
                    catch (Exception)
                    {
                        i1 = -1;
                    }
                    if (i1 != -1)
                    {
                        bref.Add(i1 - 1);
                    }
                }
            }
        }
    }
    bref.Sort();
    return bref;
}
/// <summary>
/// Keeps only digits, commas and hyphens, in their original order.
/// </summary>
private static string RemoveSpecialCharacters(string str)
{
    StringBuilder sb = new StringBuilder();
    foreach (char c in str)
    {
        if ((c >= '0' && c <= '9') || (c == ',') || (c == '-'))
        {
            sb.Append(c);
        }
    }
    return sb.ToString();
}
/// <summary>
/// Adds a counter in parentheses until the name is free. If a.pdf and a(1).pdf exist, the result is
/// a(2).pdf; a free fullPath is returned unchanged.
/// </summary>
public static string GetNextFileName(string fullPath)
{
    int counter = 1;
    string fileNameNoExt = Path.GetFileNameWithoutExtension(fullPath);
    string extension = Path.GetExtension(fullPath);
    string pathNoFileName = Path.GetDirectoryName(fullPath);
    string result = fullPath;
    while (File.Exists(result))
    {
        string testFileName = string.Format("{0}({1})", fileNameNoExt, counter++);
        result = Path.Combine(pathNoFileName, testFileName + extension);
    }
    return result;
}

/// <summary>
/// Deletes PDF and TIFF files older than xnap days from the folder of fullPath. It runs only when
/// the current hour is a multiple of four and xnap is positive, and only if the _lastdel marker in
/// that folder was written more than two hours ago. So each qualifying hour triggers at most one
/// pass, and a missing marker counts as long ago.
/// </summary>
public static void DeleteHandler(string fullPath, int xnap, NLog.Logger naplo)
{
    DateTime? xre = DateTime.Now;
    DateTime? xvolt;
    xvolt = null;
	DateTime? aktualis;
    aktualis = null;  
    

    int i;
    int z = xre.Value.Hour;
    if (((z % 4 == 0)) && (xnap > 0))
    {
        string path = Path.GetDirectoryName(fullPath);
        string mire = Path.Combine(path, "_lastdel");
        // mi volt utoljara mikor
        if (File.Exists(mire))
        {
            xvolt = File.GetLastWriteTime(mire);
        }
        else
        {
            xvolt = new DateTime(2017, 1, 1);
        }
        // kulonbseg
        if (xre.Value.Subtract(xvolt.Value).TotalHours > 2)
        {
            // Cutoff example: with xnap 7 at 8:15, files last written before 8:15 seven days
            // earlier are deleted.
            aktualis = xre.Value.AddDays(-xnap);
            // pdfek
            string[] files = Directory.GetFiles(path, "*.pdf");                 // pdfek
            for (i = 0; i < files.Length; i++)
            {
                xre = (File.GetLastWriteTime(files[i]));
                if (xre < aktualis)
                {
                    try
                    {
                        File.Delete(files[i]);
                    }
                    catch (Exception hiba)
                    {
                        // A file that cannot be deleted is logged, and the loop goes on with the
                        // rest.
                        naplo.Error("DeleteHandler Delete pdf: Cannot delete: {0} {1} {2}", files[i], hiba.Message, hiba.InnerException);
                    }
                }
            }
            // tifek
            files = Directory.GetFiles(path, "*.tif");                          // tifek
            for (i = 0; i < files.Length; i++)
            {
                xre = (File.GetLastWriteTime(files[i]));
                if (xre < aktualis)
                {
                    try
                    {
                        File.Delete(files[i]);
                    }
                    catch (Exception hiba)
                    {
                        naplo.Error("DeleteHandler Delete tif: Cannot delete: {0} {1} {2}", files[i], hiba.Message, hiba.InnerException);
                    }
                }
            }
            // Deleting and recreating the marker sets its write time to now, which the two-hour
            // check reads on the next call.
            try
            {
                File.Delete(mire);
            }
            catch (Exception)
            {
            }
            try
            {
                File.Create(mire).Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}

    /// <summary>
    /// Waits 1900 ms when okeslic is false and returns at once otherwise.
    /// </summary>
    public static void langsambitte(bool okeslic)
    {
        if (!okeslic)
        {
            System.Threading.Thread.Sleep(1900);
        }
    }
}
}
