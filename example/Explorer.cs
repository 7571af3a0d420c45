using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ContextExtend;

namespace Explorer
{
	/// <summary>
	/// Plays Windows Explorer's part for ContextExtend: a window listing the paths given on the
	/// command line. A right-click hands them all to ShellExtension as the selection and shows the
	/// entries it puts in the popup menu; a click on one runs it.
	/// </summary>
	public class ExplorerWindow : Form
	{
		public const int idCmdFirst = 1;
		public const int idCmdLast = 0x7FFF;

		[DllImport("user32")]
		public static extern int GetMenuItemCount(uint hMenu);

		[DllImport("user32")]
		public static extern uint GetMenuItemID(uint hMenu, int nPos);

		[DllImport("user32")]
		public static extern int GetMenuString(uint hMenu, uint uIDItem, StringBuilder lpString, int cchMax, uint flags);

		string[] paths;
		ShellExtension shellExtension = new ShellExtension();

		public ExplorerWindow(string[] paths)
		{
			this.paths = paths;
			Text = "explorer";
			ListBox listBox = new ListBox();
			listBox.Dock = DockStyle.Fill;
			listBox.Items.AddRange(paths);
			listBox.MouseUp += OnMouseUp;
			Controls.Add(listBox);
		}

		void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
			{
				return;
			}
			shellExtension.Initialize(IntPtr.Zero, Marshal.GetIUnknownForObject(new DropFiles(paths)), 0);
			uint menu = (uint)Win32.DllImports.CreatePopupMenu();
			shellExtension.QueryContextMenu(menu, 0, idCmdFirst, idCmdLast, 0);
			new ContextMenu(ReadMenu(menu, shellExtension)).Show((Control)sender, e.Location);
		}

		/// <summary>
		/// The entries of a popup menu, separators too; a click on one calls InvokeCommand with its
		/// id less idCmdFirst.
		/// </summary>
		public static MenuItem[] ReadMenu(uint menu, ShellExtension shellExtension)
		{
			MenuItem[] items = new MenuItem[GetMenuItemCount(menu)];
			for (int position = 0; position < items.Length; position++)
			{
				StringBuilder text = new StringBuilder(256);
				uint offset = GetMenuItemID(menu, position) - idCmdFirst;
				items[position] = new MenuItem(GetMenuString(menu, (uint)position, text, text.Capacity, (uint)Win32.MF.BYPOSITION) > 0 ? text.ToString() : "-");
				items[position].Click += delegate
				{
					Win32.CMINVOKECOMMANDINFO info = new Win32.CMINVOKECOMMANDINFO();
					info.cbSize = (uint)Marshal.SizeOf(info);
					info.lpVerb = offset;
					shellExtension.InvokeCommand(ref info);
				};
			}
			return items;
		}

		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new ExplorerWindow(args));
		}
	}

	/// <summary>
	/// The selection's data object: GetData hands out CF_HDROP as a DROPFILES block in a
	/// GlobalAlloc handle, a 20-byte header followed by the paths, each zero-terminated, and an
	/// empty one.
	/// </summary>
	public class DropFiles : Win32.IDataObject
	{
		const int E_NOTIMPL = unchecked((int)0x80004001);
		const int DV_E_FORMATETC = unchecked((int)0x80040064);
		const int headerSize = 20;

		[DllImport("kernel32")]
		static extern uint GlobalAlloc(uint uFlags, UIntPtr dwBytes);

		[DllImport("kernel32")]
		static extern IntPtr GlobalLock(uint hMem);

		[DllImport("kernel32")]
		static extern bool GlobalUnlock(uint hMem);

		uint hDrop;

		public DropFiles(string[] paths)
		{
			byte[] files = Encoding.UTF8.GetBytes(string.Join("\0", paths) + "\0\0");
			hDrop = GlobalAlloc(0, (UIntPtr)(uint)(headerSize + files.Length));
			IntPtr block = GlobalLock(hDrop);
			// pFiles, the offset of the file list; pt, fNC and fWide stay 0.
			Marshal.WriteInt32(block, headerSize);
			Marshal.Copy(files, 0, block + headerSize, files.Length);
			GlobalUnlock(hDrop);
		}

		public int GetData(ref Win32.FORMATETC format, ref Win32.STGMEDIUM medium)
		{
			if (format.cfFormat != Win32.CLIPFORMAT.CF_HDROP || format.tymed != Win32.TYMED.TYMED_HGLOBAL)
			{
				return DV_E_FORMATETC;
			}
			medium.tymed = (uint)Win32.TYMED.TYMED_HGLOBAL;
			medium.hGlobal = hDrop;
			return 0;
		}

		public void GetDataHere(int a, ref Win32.STGMEDIUM b) { }
		public int QueryGetData(int a) { return E_NOTIMPL; }
		public int GetCanonicalFormatEtc(int a, ref int b) { return E_NOTIMPL; }
		public int SetData(int a, int b, int c) { return E_NOTIMPL; }
		public int EnumFormatEtc(uint a, ref object b) { return E_NOTIMPL; }
		public int DAdvise(int a, uint b, object c, ref uint d) { return E_NOTIMPL; }
		public int DUnadvise(uint a) { return E_NOTIMPL; }
		public int EnumDAdvise(ref object a) { return E_NOTIMPL; }
	}
}
