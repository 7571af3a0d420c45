/*
 * Managed copies of the Win32 menu constants and structures, plus the COM IDataObject interface.
 * These are enough to pull the CF_HDROP list of selected paths from Explorer's data object and to
 * build menu items. Pointer-sized fields are declared as 32-bit integers, so these layouts assume
 * 32-bit pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Win32
{
	#region Enums
	/// <summary>
	/// These are bit flags that are ORed together, and several names share a value. INSERT,
	/// BYCOMMAND, ENABLED and STRING are all 0, so ORing them adds nothing. For example,
	/// BYPOSITION|STRING is 0x400 and SEPARATOR|BYPOSITION is 0xC00.
	/// </summary>
	public enum MF : uint
	{
		INSERT      = 0x00000000,
		CHANGE      = 0x00000080,
		APPEND      = 0x00000100,
		DELETE      = 0x00000200,
		REMOVE      = 0x00001000,

		BYCOMMAND   = 0x00000000,
		BYPOSITION  = 0x00000400,

		SEPARATOR   = 0x00000800,

		ENABLED     = 0x00000000,
		GRAYED      = 0x00000001,
		DISABLED    = 0x00000002,

		UNCHECKED   = 0x00000000,
		CHECKED     = 0x00000008,
		USECHECKBITMAPS = 0x00000200,

		STRING      = 0x00000000,
		BITMAP      = 0x00000004,
		OWNERDRAW   = 0x00000100,

		POPUP       = 0x00000010,
		MENUBARBREAK= 0x00000020,
		MENUBREAK   = 0x00000040,

		UNHILITE    = 0x00000000,
		HILITE      = 0x00000080,

		DEFAULT     = 0x00001000,
		SYSMENU     = 0x00002000,
		HELP        = 0x00004000,
		RIGHTJUSTIFY= 0x00004000,

		MOUSESELECT = 0x00008000
	}

	public enum MIIM : uint
	{
		STATE      = 0x00000001,
		ID         = 0x00000002,
		SUBMENU    = 0x00000004,
		CHECKMARKS = 0x00000008,
		TYPE       = 0x00000010,
		DATA       = 0x00000020,
		STRING     = 0x00000040,
		BITMAP     = 0x00000080,
		FTYPE      = 0x00000100
	} 

	/// <summary>
	/// The A and W forms differ by the UNICODE bit: VERBA 0 | 4 gives VERBW 4, and HELPTEXTA 1 | 4
	/// gives HELPTEXTW 5.
	/// </summary>
	public enum GCS : uint
	{
		VERBA   = 0x00000000,      // canonical verb
		HELPTEXTA = 0x00000001,      // help text (for status bar)
		VALIDATEA = 0x00000002,      // validate command exists
		VERBW   = 0x00000004,      // canonical verb (unicode)
		HELPTEXTW = 0x00000005,      // help text (unicode version)
		VALIDATEW = 0x00000006,      // validate command exists (unicode)
		UNICODE  = 0x00000004,

		VERB = 0x00000000,
		HELPTEXT = 0x00000001,
		VALIDATE = 0x00000002
	}

	#endregion Enums

	#region Structs

	/// <summary>
	/// Its fields are read in declared order, and fMask takes MIIM bits to say which of them are
	/// valid.
	/// </summary>
	public struct MENUITEMINFO
	{
		public uint cbSize;
		public uint fMask;
		public uint fType;
		public uint fState;
		public int wID;
		public int hSubMenu;
		public int hbmpChecked;
		public int hbmpUnchecked;
		public int dwItemData;
		public string dwTypeData; 
		public uint cch;
		public int hbmpItem;
	}

	/// <summary>
	/// Sequential layout maps the fields by order onto the native struct. InvokeCommand reads
	/// lpVerb as a command offset in its low word when the high word is zero.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct CMINVOKECOMMANDINFO
	{
		/// DWORD->unsigned int
		public uint cbSize;

		/// DWORD->unsigned int
		public uint fMask;

		/// HWND->HWND__*
		public int hwnd;

		/// LPCSTR->char*
		public uint lpVerb;

		/// LPCSTR->TCHAR*
		public uint lpParameters;

		/// LPCSTR->TCHAR*
		public uint lpDirectory;

		/// int
		private int nShow;

		/// DWORD->unsigned int
		public uint dwHotKey;

		/// HICON->HICON__*
		public int hIcon;
	}

	#endregion Structs

	#region COM Structs

	/// <summary>
	/// Initialize fills this to request CF_HDROP in an HGLOBAL, where an lindex of -1 means all of
	/// the data.
	/// </summary>
	public struct FORMATETC 
	{ 
		public CLIPFORMAT cfFormat; 
		public uint    ptd; 
		public DVASPECT dwAspect; 
		public int   lindex; 
		public TYMED tymed; 
	} 

	/// <summary>
	/// After GetData, hGlobal holds the drop handle that DragQueryFile reads.
	/// </summary>
	public struct STGMEDIUM 
	{ 
		public uint  tymed;
		public uint  hGlobal;
		public uint pUnkForRelease; 
	} 

	#endregion 

	#region COM Enums

	public enum DVASPECT : uint
	{
		DVASPECT_CONTENT = 1,
		DVASPECT_THUMBNAIL = 2,
		DVASPECT_ICON = 4,
		DVASPECT_DOCPRINT = 8,
	}

	/// <summary>
	/// Values are single bits, so several media can be ORed together in one request.
	/// </summary>
	public enum TYMED : uint
	{
		TYMED_HGLOBAL = 1,
		TYMED_FILE = 2,
		TYMED_ISTREAM = 4,
		TYMED_ISTORAGE = 8,
		TYMED_GDI = 16,
		TYMED_MFPICT = 32,
		TYMED_ENHMF = 64,
		TYMED_NULL = 0,
	}

	/// <summary>
	/// Members without a value count up from CF_TEXT = 1, so CF_HDROP is 15 and CF_DSPTEXT is 0x81.
	/// Inserting a member before CF_HDROP would change the value it sends.
	/// </summary>
	public enum CLIPFORMAT : uint 
	{ 

		CF_TEXT  =  1, 
		CF_BITMAP,
		CF_METAFILEPICT, 
		CF_SYLK, 
		CF_DIF, 
		CF_TIFF, 
		CF_OEMTEXT, 
		CF_DIB, 
		CF_PALETTE, 
		CF_PENDATA, 
		CF_RIFF, 
		CF_WAVE, 
		CF_UNICODETEXT, 
		CF_ENHMETAFILE, 
		CF_HDROP, 
		CF_LOCALE, 
		CF_MAX, 
		CF_OWNERDISPLAY   =  0x80, 
		CF_DSPTEXT, 
		CF_DSPBITMAP, 
		CF_DSPMETAFILEPICT, 
		CF_DSPENHMETAFILE =  0x8E, 
		CF_PRIVATEFIRST   =  0x200, 
		CF_PRIVATELAST    =  0x2FF, 
		CF_GDIOBJFIRST    =  0x300, 
		CF_GDIOBJLAST     =  0x3FF 
	} 

	#endregion COM Enums

	#region COM Interfaces

	/// <summary>
	/// COM calls these methods by slot, so their order has to match the native interface. Only
	/// GetData is called here, but the others must stay, in this order, for GetData to keep its
	/// slot.
	/// </summary>
	[ComImport, Guid("0000010e-0000-0000-C000-000000000046"), 
	 InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	 public interface IDataObject
	{
		// IDataObject itself
		[PreserveSig] 
		int GetData(ref FORMATETC format, ref STGMEDIUM medium); 
		[PreserveSig] 
		void GetDataHere(int a, ref STGMEDIUM b); 
		[PreserveSig] 

		int QueryGetData(int a); 
		[PreserveSig] 
		int GetCanonicalFormatEtc(int a, ref int b); 
		[PreserveSig] 
		int SetData(int a, int b, int c); 
		[PreserveSig] 
		int EnumFormatEtc(uint a, ref System.Object b); 
		[PreserveSig] 
		int DAdvise(int a, uint b, System.Object c, ref uint d); 
		[PreserveSig] 
		int DUnadvise(uint a); 
		[PreserveSig] 
		int EnumDAdvise(ref System.Object a);
	} 

	#endregion COM Interfaces 
}
