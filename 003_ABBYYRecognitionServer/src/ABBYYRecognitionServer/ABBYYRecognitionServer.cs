/*
 * Declares .NET interop types for driving a recognition server's COM job description. The enums
 * carry numbers that cross the COM boundary as plain integers. The ComImport interfaces are bound
 * by the runtime through their GUIDs. IXmlTicket is the entry point: AddImage queues files, and
 * its getters return the InputFiles, PreprocessingParams, RecognitionParams and ExportParams
 * interfaces, which are set through their own properties. No member has a managed body; each
 * InternalCall member is dispatched by the runtime to the native object.
 */
namespace ABBYYRecognitionServer {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Enum values pass through interop as their integer value, so each number must equal what the
    /// native component expects; renumbering a member changes what the server receives.
    /// </summary>
    public enum DocumentSeparationMethodEnum {
        DSM_OneFilePerImage = 0,
        
        DSM_ByNumberOfPages = 1,
        
        DSM_ByBlankPages = 2,
        
        DSM_BySubfolder = 3,
        
        DSM_ByBarcode = 4,
        
        DSM_MergeIntoSingleFile = 5,
    }
    
    
    /// <summary>
    /// Each value is a distinct power of two, from 1 up to 2097152 (2^21), with 2 and 8 unused. The
    /// enum has no Flags attribute, so a value built with | is not a named member.
    /// </summary>
    public enum OutputFileFormatEnum {
        OFF_MSWord = 1,
        
        OFF_MSExcel = 4,
        
        OFF_RTF = 16,
        
        OFF_XML = 32,
        
        OFF_PDF = 64,
        
        OFF_PDFA = 128,
        
        OFF_Text = 256,
        
        OFF_CSV = 512,
        
        OFF_HTML = 1024,
        
        OFF_NoConversion = 2048,
        
        OFF_TIFF = 4096,
        
        OFF_JPG = 8192,
        
        OFF_J2K = 16384,
        
        OFF_InternalFormat = 32768,
        
        OFF_DOCX = 65536,
        
        OFF_XLSX = 131072,
        
        OFF_JBIG2 = 262144,
        
        OFF_ALTO = 524288,
        
        OFF_EPUB = 1048576,
        
        OFF_PNG = 2097152,
    }
    
    
    public enum OutputPublishingMethodEnum {
        OPM_SharedFolder = 0,
        
        OPM_ReadOnlyFolder = 1,
        
        OPM_SharePoint = 2,
        
        OPM_Mail = 3,
        
        OPM_Smtp = 4,
    }
    
    
    /// <summary>
    /// Members count up from PVN_Auto = 0, so PVN_Version17 is 5, not 17; compare by member name
    /// rather than reading a version from the number.
    /// </summary>
    public enum PDFVersionEnum {
        PVN_Auto = 0,
        
        PVN_Version13 = 1,
        
        PVN_Version14 = 2,
        
        PVN_Version15 = 3,
        
        PVN_Version16 = 4,
        
        PVN_Version17 = 5,
    }
    
    
    public enum RecognitionModeEnum {
        RM_FullPage = 0,
        
        RM_BarcodesOnly = 1,
    }
    
    
    public enum RecognitionQualitySettingEnum {
        RQS_Thorough = 0,
        
        RQS_Balanced = 1,
        
        RQS_Fast = 2,
    }
    
    
    /// <summary>
    /// Same member names as FREngine.RotationTypeEnum but different numbers: RT_Clockwise is 2 here
    /// and 1 there, and RT_Automatic exists only here. Casting the integer from one enum to the
    /// other gives the wrong member, so map by name.
    /// </summary>
    public enum RotationTypeEnum {
        RT_NoRotation = 0,
        
        RT_Automatic = 1,
        
        RT_Clockwise = 2,
        
        RT_Counterclockwise = 3,
        
        RT_Upsidedown = 4,
    }
    
    
    public enum VerificationModeEnum {
        DVM_DoNotVerify = 0,
        
        DVM_VerifyIfThresholdExceeded = 1,
        
        DVM_VerifyAlways = 2,
    }
    
    
    /// <summary>
    /// The Guid must equal the native interface ID, because the runtime uses it when a COM object
    /// is cast to this type. Members are mapped to native slots in declaration order, so they must
    /// not be reordered.
    /// </summary>
    [Guid("0191595D-3ED7-4A07-AA4E-B6F40CCD3A0B")]
    [ComImport()]
    public interface IExportParams {
        
        /// <summary>
        /// Read-only: the format list is not replaced but changed in place through its Add and
        /// RemoveAll methods.
        /// </summary>
        [DispId(8)]
        IOutputFormatSettingsCollection OutputFormats {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(9)]
        DocumentSeparationMethodEnum SeparationMethod {
            [DispId(9)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(9)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }
    
    
    [Guid("27771BBD-FA00-4A8D-A8C4-22940D299CF6")]
    [ComImport()]
    public interface IInputFiles : IEnumerable {
        
        [DispId(1)]
        int Count {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Returns the InputFile at the given position; the valid index range is set by the native
        /// side, with Count giving the number of entries.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        InputFile Item([In()] int index);
    }
    
    
    [Guid("214408AE-F7FD-4511-8AC6-39EDAAAFDA9E")]
    [ComImport()]
    public interface IOutputFormatSettingsCollection {
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In()] [MarshalAs(UnmanagedType.Interface)] IOutputFormatSettings value);
        
        /// <summary>
        /// Empties the format list, so Add calls made after it build the set from nothing.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveAll();
    }
    
    
    [Guid("B3275546-4244-46AE-821C-5967202E525A")]
    [ComImport()]
    public interface IPreprocessingParams {
        
        [DispId(1)]
        bool Deskew {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
        
        [DispId(6)]
        RotationTypeEnum RotationType {
            [DispId(6)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(6)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }
    
    
    [Guid("C962BC28-CA22-4593-A011-83FF3FDAA4AC")]
    [ComImport()]
    public interface IRecognitionParams {
        
        [DispId(1)]
        StringsCollection Languages {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(2)]
        bool LookForBarcodes {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
        
        /// <summary>
        /// Declared as int rather than an enum, so the managed side accepts any integer; only the
        /// native side decides which values are valid.
        /// </summary>
        [DispId(3)]
        int TextTypes {
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
        
        [DispId(4)]
        RecognitionQualitySettingEnum RecognitionQuality {
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
        
        [DispId(5)]
        RecognitionModeEnum RecognitionMode {
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
        
        [DispId(7)]
        VerificationModeEnum VerificationMode {
            [DispId(7)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(7)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }
    
    
    [Guid("E38C1F67-D47E-4F9F-82BF-3D377227152D")]
    [ComImport()]
    public interface IXmlTicket {
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddImage([In()] [MarshalAs(UnmanagedType.BStr)] string file, [In()] [MarshalAs(UnmanagedType.BStr)] string pwd = "");
        
        /// <summary>
        /// The ticket has no setters for processing options; values such as Deskew or
        /// RecognitionQuality are set on the object these getters return.
        /// </summary>
        [DispId(5)]
        IInputFiles InputFiles {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(7)]
        IPreprocessingParams PreprocessingParams {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(8)]
        IRecognitionParams RecognitionParams {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(9)]
        IExportParams ExportParams {
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}
