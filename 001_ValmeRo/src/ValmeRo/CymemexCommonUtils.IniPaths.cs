/*
 * Computes two .ini paths named after the executable: one in the parent of the per-user local
 * application data folder, and one next to the executable itself.
 */
using System;
using System.IO;

namespace ValmeRo
{
internal partial class CymemexCommonUtils
{


    public static String getlokaluserappdataini()
    {
        return Path.Combine(Directory.GetParent(System.Windows.Forms.Application.LocalUserAppDataPath).FullName, Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath) + ".ini");
    }

    public static String getoriginalini()
    {
        return Path.Combine( Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) , Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath) + ".ini");
    }
}
}
