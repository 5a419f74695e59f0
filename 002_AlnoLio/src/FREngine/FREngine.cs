/*
 * Declares COM interop interfaces and enums for an OCR engine, so .NET code can call a native
 * component without any managed implementation. Each interface is marked ComImport and bound to a
 * GUID, and every member is an InternalCall routed to the COM object through its DispId. IEngine
 * works as a factory for the parameter objects, integer collections and documents that the
 * IFRDocument members take as arguments. The enums supply the integer codes those calls pass and
 * return.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FREngine
{
	[TypeLibType(4160)]
	[Guid("110010FF-0000-1056-976E-008048D53AE3")]
	[ComImport]
	[CompilerGenerated]
	public interface IEnumerator
	{
		/// <summary>
		/// Current is marshalled as a VARIANT (UnmanagedType.Struct), so it comes back as a plain
		/// object that the caller has to cast.
		/// </summary>
		[DispId(1)]
		object Current
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		bool MoveNext();
	}

	/// <summary>
	/// Type reports the block's kind, which lets a caller pick the matching GetAs method before
	/// converting the block.
	/// </summary>
	[Guid("11001003-0000-1056-976E-008048D53AE3")]
	[ComImport]
	[TypeLibType(4160)]
	[CompilerGenerated]
	public interface IBlock
	{
		[DispId(3)]
		BlockTypeEnum Type
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(20)]
		[return: MarshalAs(UnmanagedType.Interface)]
		TextBlock GetAsTextBlock();

		[DispId(23)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		TableBlock GetAsTableBlock();
	}

	[Guid("11001080-0000-1056-976E-008048D53AE3")]
	[TypeLibType(4160)]
	[CompilerGenerated]
	[ComImport]
	public interface IFRDocument
	{
		/// <summary>
		/// The parameter object is Optional, so Process can be called with no argument.
		/// </summary>
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Process([MarshalAs(UnmanagedType.Interface)] [Optional] [In] DocumentProcessingParams DocumentProcessingParams);

		/// <summary>
		/// PageIndices is an IntsCollection, which IEngine.CreateIntsCollection can build, and it
		/// limits processing to those pages.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void ProcessPages([In] [MarshalAs(UnmanagedType.Interface)] IntsCollection PageIndices, [In] [MarshalAs(UnmanagedType.Interface)] [Optional] DocumentProcessingParams DocumentProcessingParams);

		/// <summary>
		/// ExportParams is marshalled as IUnknown and typed as object, so any params object can be
		/// passed, such as one from CreateXLExportParams for spreadsheet formats.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		void Export([MarshalAs(UnmanagedType.BStr)] [In] string ExportFileName, [In] FileExportFormatEnum Format, [MarshalAs(UnmanagedType.IUnknown)] [In] object ExportParams);

		/// <summary>
		/// PrepareMode and PageIndices are both Optional, so a whole image file can be added by
		/// name alone.
		/// </summary>
		[DispId(14)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddImageFile([In] [MarshalAs(UnmanagedType.BStr)] string ImageFileName, [In] [MarshalAs(UnmanagedType.Interface)] [Optional] PrepareImageMode PrepareMode, [MarshalAs(UnmanagedType.Interface)] [Optional] [In] IntsCollection PageIndices);

		[DispId(20)]
		FRPages Pages
		{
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
		void SaveToFolder([MarshalAs(UnmanagedType.BStr)] [In] string Path);
	}

	/// <summary>
	/// Builds the parameter objects and documents that the other interfaces take as arguments.
	/// </summary>
	[Guid("11001000-0000-1056-976E-008048D53AE3")]
	[TypeLibType(4160)]
	[CompilerGenerated]
	[ComImport]
	public interface IEngine
	{
		[DispId(10)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		DocumentProcessingParams CreateDocumentProcessingParams();

		[DispId(30)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CharParams CreateCharParams();

		[DispId(33)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		IntsCollection CreateIntsCollection();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(40)]
		[return: MarshalAs(UnmanagedType.Interface)]
		XLExportParams CreateXLExportParams();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(52)]
		[return: MarshalAs(UnmanagedType.Interface)]
		FRDocument CreateFRDocument();

		/// <summary>
		/// The profile name is passed as a BSTR.
		/// </summary>
		[DispId(97)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void LoadPredefinedProfile([In] [MarshalAs(UnmanagedType.BStr)] string ProfileName);
	}

	/// <summary>
	/// The members have no explicit values, so they count up from zero: BT_Text is 0, BT_Table is 2
	/// and BT_AutoAnalysis is 9.
	/// </summary>
	[TypeLibType(4128)]
	public enum BlockTypeEnum
	{
		BT_Text,
		BT_RasterPicture,
		BT_Table,
		BT_Barcode,
		BT_Checkmark,
		BT_CheckmarkGroup,
		BT_VectorPicture,
		BT_Separator,
		BT_SeparatorGroup,
		BT_AutoAnalysis
	}

	/// <summary>
	/// The values are implicit and count from zero, so FEF_PDF is 4 and FEF_XLSX is 9.
	/// </summary>
	[TypeLibType(4128)]
	public enum FileExportFormatEnum
	{
		FEF_RTF,
		FEF_HTMLVersion10Defaults,
		FEF_HTMLUnicodeDefaults,
		FEF_XLS,
		FEF_PDF,
		FEF_TextVersion10Defaults,
		FEF_TextUnicodeDefaults,
		FEF_XML,
		FEF_DOCX,
		FEF_XLSX,
		FEF_PPTX,
		FEF_ALTO,
		FEF_EPUB,
		FEF_FB2,
		FEF_ODT,
		FEF_XPS
	}

	[TypeLibType(4128)]
	public enum RotationTypeEnum
	{
		/// <summary>
		/// Only the first member has an explicit value, so RT_NoRotation is 0, RT_Clockwise is 1
		/// and RT_Upsidedown is 3.
		/// </summary>
		RT_UnknownRotation = -1,
		RT_NoRotation,
		RT_Clockwise,
		RT_Counterclockwise,
		RT_Upsidedown
	}

	[TypeLibType(4128)]
	public enum XLSXLayoutRetentionModeEnum
	{
		XLLRM_Default,
		XLLRM_ExactDocument,
		XLLRM_ExactLines
	}
}
