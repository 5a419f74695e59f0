/*
 * Declares ComImport interop types for an OCR engine. IEngine creates documents and parameter
 * objects. IFRDocument takes image files, processes all pages or chosen ones, then exports or
 * saves the result. IBlock reports a recognized block's kind and gives typed views of it. The
 * runtime binds each interface by its GUID and dispatches the InternalCall members to the native
 * object, so GUIDs and member order must match the native definitions.
 */
namespace FREngine {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    public enum BlockTypeEnum {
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
    
    
    /// <summary>
    /// Numbered 0 to 15 in sequence, unlike the power-of-two OutputFileFormatEnum: FEF_XLSX is 9
    /// here, while OFF_XLSX is 131072. The two enums cannot be converted by casting.
    /// </summary>
    public enum FileExportFormatEnum {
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
    
    
    /// <summary>
    /// Starts at -1 for an unknown rotation; RT_Clockwise is 1 here but 2 in
    /// ABBYYRecognitionServer.RotationTypeEnum.
    /// </summary>
    public enum RotationTypeEnum {
        RT_UnknownRotation = -1,
        
        RT_NoRotation = 0,
        
        RT_Clockwise = 1,
        
        RT_Counterclockwise = 2,
        
        RT_Upsidedown = 3,
    }
    
    
    public enum XLSXLayoutRetentionModeEnum {
        XLLRM_Default = 0,
        
        XLLRM_ExactDocument = 1,
        
        XLLRM_ExactLines = 2,
    }
    
    
    [Guid("11001003-0000-1056-976E-008048D53AE3")]
    [ComImport()]
    public interface IBlock {
        
        /// <summary>
        /// Tells which typed view fits the block, for example BT_Text = 0 pairs with GetAsTextBlock
        /// and BT_Table = 2 with GetAsTableBlock.
        /// </summary>
        [DispId(3)]
        BlockTypeEnum Type {
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TextBlock GetAsTextBlock();
        
        [DispId(23)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TableBlock GetAsTableBlock();
    }
    
    
    [Guid("11001000-0000-1056-976E-008048D53AE3")]
    [ComImport()]
    public interface IEngine {
        
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        DocumentProcessingParams CreateDocumentProcessingParams();
        
        [DispId(30)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        CharParams CreateCharParams();
        
        [DispId(33)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        IntsCollection CreateIntsCollection();
        
        [DispId(40)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        XLExportParams CreateXLExportParams();
        
        [DispId(52)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        FRDocument CreateFRDocument();
        
        /// <summary>
        /// The profile name is passed as a BSTR; which names are accepted is decided by the native
        /// engine.
        /// </summary>
        [DispId(97)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void LoadPredefinedProfile([In()] [MarshalAs(UnmanagedType.BStr)] string ProfileName);
    }
    
    
    /// <summary>
    /// Inside namespace FREngine this declaration takes precedence over
    /// System.Collections.IEnumerator imported by the using directive. Unqualified IEnumerator in
    /// this namespace therefore means this COM interface.
    /// </summary>
    [Guid("110010FF-0000-1056-976E-008048D53AE3")]
    [ComImport()]
    public interface IEnumerator {
        
        /// <summary>
        /// Marshaled as UnmanagedType.Struct, a VARIANT, so Current arrives as object and the
        /// caller must cast it.
        /// </summary>
        [DispId(1)]
        object Current {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveNext();
    }
    
    
    [Guid("11001080-0000-1056-976E-008048D53AE3")]
    [ComImport()]
    public interface IFRDocument {
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Process([In()] [Optional] [MarshalAs(UnmanagedType.Interface)] DocumentProcessingParams DocumentProcessingParams);
        
        /// <summary>
        /// Like Process but limited to the indices in PageIndices, a collection obtained from
        /// IEngine.CreateIntsCollection; the processing parameters are optional in both methods.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ProcessPages([In()] [MarshalAs(UnmanagedType.Interface)] IntsCollection PageIndices, [In()] [Optional] [MarshalAs(UnmanagedType.Interface)] DocumentProcessingParams DocumentProcessingParams);
        
        /// <summary>
        /// ExportParams is passed as a plain IUnknown, so any COM parameter object fits the
        /// signature, such as one from CreateXLExportParams paired with FEF_XLSX.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Export([In()] [MarshalAs(UnmanagedType.BStr)] string ExportFileName, [In()] FileExportFormatEnum Format, [In()] [MarshalAs(UnmanagedType.IUnknown)] object ExportParams);
        
        /// <summary>
        /// PrepareMode and PageIndices are marked Optional, so callers may leave them out.
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddImageFile([In()] [MarshalAs(UnmanagedType.BStr)] string ImageFileName, [In()] [Optional] [MarshalAs(UnmanagedType.Interface)] PrepareImageMode PrepareMode, [In()] [Optional] [MarshalAs(UnmanagedType.Interface)] IntsCollection PageIndices);
        
        [DispId(20)]
        FRPages Pages {
            [DispId(20)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(27)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Close();
        
        [DispId(29)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SaveToFolder([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
    }
}
