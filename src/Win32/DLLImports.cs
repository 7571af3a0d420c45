/*
 * P/Invoke declarations for shell32 and user32, with handles typed as 32-bit uint or int.
 * ShellExtension calls DragQueryFile and InsertMenu.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Win32
{

	public class DllImports
	{
		/// <summary>
		/// With iFile 0xFFFFFFFF this returns the number of dropped paths. Otherwise it copies path
		/// iFile into buffer and returns its length, or 0 on failure.
		/// </summary>
		[DllImport("shell32")]
		public static extern uint DragQueryFile(
					uint hDrop,
					uint iFile,
					StringBuilder buffer,
					int cch);

		[DllImport("user32")]
		public static extern int InsertMenuItem(
			uint hmenu,
			uint uposition,
			uint uflags,
			ref MENUITEMINFO mii);


		/// <summary>
		/// Whether wPosition means a position or a command id depends on the MF bits in wFlags.
		/// Callers pass BYPOSITION.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool InsertMenu(
			uint hMenu,
			uint wPosition,
			uint wFlags,
			uint wIDNewItem,
			string lpNewItem
			);


		[DllImport("user32")]
		public static extern int CreateMenu();

		[DllImport("user32")]
		public static extern int CreatePopupMenu();

		[DllImport("user32")]
		public static extern int SetMenuItemBitmaps(
			uint hMenu,
			int nPosition,
			int wFlags,
			uint hBitmapUnchecked,
			uint hBitmapChecked
			);

		[DllImport("user32")]
		public static extern IntPtr GetCursor();

		[DllImport("user32")]
		public static extern IntPtr SetCursor(IntPtr hCursor);
	}
}
