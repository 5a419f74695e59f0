/*
 * Declares, as embedded COM interop types, the part of an engine type library that the program
 * calls. Each member's DispId and marshaling attributes must match the engine's own definitions,
 * because calls are dispatched through COM by those ids. An IEngine creates an FRDocument plus the
 * parameter and collection objects that document methods take. Images then go into the document,
 * are processed, and are exported or saved before Close. Blocks report a BlockTypeEnum value,
 * which tells the caller which GetAs conversion matches them.
 */
namespace FREngine
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Acts as the factory for every other engine object used here; parameter objects and
  /// IntsCollection instances come from this interface rather than from constructors.
  /// </summary>
  [Guid("11001000-0000-1056-976E-008048D53AE3")]
  [TypeIdentifier]
  [ComImport]
  public interface IEngine
  {
    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    DocumentProcessingParams CreateDocumentProcessingParams();

    [DispId(30)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    CharParams CreateCharParams();

    [DispId(33)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IntsCollection CreateIntsCollection();

    [DispId(40)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    XLExportParams CreateXLExportParams();

    [DispId(52)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    FRDocument CreateFRDocument();

    /// <summary>
    /// The profile name crosses to the engine as a BSTR and replaces its current settings with the
    /// named preset, so call it before creating documents that should use it.
    /// </summary>
    [DispId(97)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void LoadPredefinedProfile([In] [MarshalAs(UnmanagedType.BStr)] string ProfileName);
  }

  /// <summary>
  /// Read Type first and call only the matching conversion: for example, a block whose Type is
  /// BT_Table (2) pairs with GetAsTableBlock.
  /// </summary>
  [ComImport]
  [Guid("11001003-0000-1056-976E-008048D53AE3")]
  [TypeIdentifier]
  public interface IBlock
  {
    [DispId(3)]
    BlockTypeEnum Type { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(20)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    TextBlock GetAsTextBlock();

    [DispId(23)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    TableBlock GetAsTableBlock();
  }

  /// <summary>
  /// Follows the COM enumerator pattern: MoveNext must return true before Current is read, and
  /// Current comes back as a VARIANT unpacked into object.
  /// </summary>
  [ComImport]
  [Guid("110010FF-0000-1056-976E-008048D53AE3")]
  [TypeIdentifier]
  public interface IEnumerator
  {
    [DispId(1)]
    object Current { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveNext();
  }

  [ComImport]
  [Guid("11001080-0000-1056-976E-008048D53AE3")]
  [TypeIdentifier]
  public interface IFRDocument
  {
    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Process([In] [Optional] [MarshalAs(UnmanagedType.Interface)] DocumentProcessingParams DocumentProcessingParams);

    /// <summary>
    /// PageIndices is an IntsCollection from IEngine.CreateIntsCollection; leaving the optional
    /// params out lets the engine use its defaults.
    /// </summary>
    [DispId(3)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void ProcessPages([In] [MarshalAs(UnmanagedType.Interface)] IntsCollection PageIndices, [In] [Optional] [MarshalAs(UnmanagedType.Interface)] DocumentProcessingParams DocumentProcessingParams);

    /// <summary>
    /// ExportParams is marshaled as a plain IUnknown, so any params object, such as XLExportParams
    /// for spreadsheet formats, can be passed in.
    /// </summary>
    [DispId(12)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Export([In] [MarshalAs(UnmanagedType.BStr)] string ExportFileName, [In] FileExportFormatEnum Format, [In] [MarshalAs(UnmanagedType.IUnknown)] object ExportParams);

    [DispId(14)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void AddImageFile([In] [MarshalAs(UnmanagedType.BStr)] string ImageFileName, [In] [Optional] [MarshalAs(UnmanagedType.Interface)] PrepareImageMode PrepareMode, [In] [Optional] [MarshalAs(UnmanagedType.Interface)] IntsCollection PageIndices);

    [DispId(20)]
    FRPages Pages { [DispId(20), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(27)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Close();

    [DispId(29)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SaveToFolder([In] [MarshalAs(UnmanagedType.BStr)] string Path);
  }

  /// <summary>
  /// The TypeIdentifier scope GUID and name tie each enum to the engine's type, and its numbers are
  /// sent as they are, so a value may not be renumbered.
  /// </summary>
  [TypeIdentifier("11000000-0000-1056-976E-008048D53AE3", "FREngine.BlockTypeEnum")]
  public enum BlockTypeEnum
  {
    BT_Text = 0,
    BT_RasterPicture = 1,
    BT_Table = 2,
    BT_Barcode = 3,
    BT_Checkmark = 4,
    BT_CheckmarkGroup = 5,
    BT_VectorPicture = 6,
    BT_Separator = 7,
    BT_SeparatorGroup = 8,
    BT_AutoAnalysis = 9,
  }

  [TypeIdentifier("11000000-0000-1056-976E-008048D53AE3", "FREngine.FileExportFormatEnum")]
  public enum FileExportFormatEnum
  {
    FEF_RTF = 0,
    FEF_HTMLVersion10Defaults = 1,
    FEF_HTMLUnicodeDefaults = 2,
    FEF_XLS = 3,
    FEF_PDF = 4,
    FEF_TextVersion10Defaults = 5,
    FEF_TextUnicodeDefaults = 6,
    FEF_XML = 7,
    FEF_DOCX = 8,
    FEF_XLSX = 9,
    FEF_PPTX = 10,
    FEF_ALTO = 11,
    FEF_EPUB = 12,
    FEF_FB2 = 13,
    FEF_ODT = 14,
    FEF_XPS = 15,
  }

  [TypeIdentifier("11000000-0000-1056-976E-008048D53AE3", "FREngine.RotationTypeEnum")]
  public enum RotationTypeEnum
  {
    /// <summary>
    /// Negative, unlike the other rotation values, so a check for "no rotation" must compare with
    /// RT_NoRotation (0), not test for a value below zero.
    /// </summary>
    RT_UnknownRotation = -1,
    RT_NoRotation = 0,
    RT_Clockwise = 1,
    RT_Counterclockwise = 2,
    RT_Upsidedown = 3,
  }

  [TypeIdentifier("11000000-0000-1056-976E-008048D53AE3", "FREngine.XLSXLayoutRetentionModeEnum")]
  public enum XLSXLayoutRetentionModeEnum
  {
    XLLRM_Default = 0,
    XLLRM_ExactDocument = 1,
    XLLRM_ExactLines = 2,
  }
}
