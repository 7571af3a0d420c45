using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace ContextExtend
{
	// Interfaces-------------------------------------
	[ComImport, Guid("000214e4-0000-0000-c000-000000000046"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IContextMenu
	{
		[PreserveSig]
		int QueryContextMenu(uint hmenu, uint iMenu, int idCmdFirst, int idCmdLast, uint uFlags);                                          

		[PreserveSig]
		void InvokeCommand(ref Win32.CMINVOKECOMMANDINFO pici);

		[PreserveSig]
		int GetCommandString(UIntPtr idCmd, uint uType, UIntPtr pwReserved, StringBuilder pszName, ushort cchMax);
	}

	[ComImport,
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
	Guid("000214e8-0000-0000-c000-000000000046")]
	public interface IShellExtInit
	{
		[PreserveSig]
		int Initialize(IntPtr pidlFolder, IntPtr lpdobj, uint hKeyProgID);
	}

	//---------------------------------------------

	// unique identifier for this class
	[Guid("C6DAC063-E136-4a3d-B237-E40759123084"), ComVisible(true)]
	public class ShellExtension : IContextMenu, IShellExtInit
	{	
		Win32.IDataObject dataObject;
		uint hDrop;
		/// <summary>
		/// Must match the Guid attribute on this class; it is written to the registry as the
		/// handler's class id.
		/// </summary>
		static String clsid = "{C6DAC063-E136-4a3d-B237-E40759123084}";

		/// <summary>
		/// Order matters: an entry's array index is its command offset from idCmdFirst, and
		/// InvokeCommand indexes this array by that offset.
		/// </summary>
		ShellMenuContextItem[] m_shellMenuContextItems = new ShellMenuContextItem[]
			{new CopyPathToClipboard(), new UnlockFiles() };

		public ShellExtension()
		{
		}

		/// <summary>
		/// Registers under both * (all files) and Folder so the menu appears for files and
		/// directories. The Approved entry lets the shell load it where only approved extensions
		/// run. Errors are shown, not rethrown.
		/// </summary>
		[ComRegisterFunction] // Called when class is registered by regasm
			public static void RegisterServer(Type t)
		{
			try
			{
				RegistryKey regKey = Registry.ClassesRoot;
				RegistryKey regSubKey;

				// Register the menu handler in HKCR\*\shellex\ContextMenuHandlers
				regSubKey = regKey.CreateSubKey(@"*\shellex\ContextMenuHandlers\ContextExtend");
				regSubKey.SetValue("", clsid);
				regSubKey.Close();

				// Register the menu handler in HKCR\Folder\shellex\ContextMenuHandlers
				regSubKey = regKey.CreateSubKey(@"Folder\shellex\ContextMenuHandlers\ContextExtend");
				regSubKey.SetValue("", clsid);
				regSubKey.Close();

				regKey = Registry.LocalMachine;
				regSubKey = regKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved", true);
				regSubKey.SetValue(clsid, "ContextExtend");
				regSubKey.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		public int QueryContextMenu(uint hmenu, uint iMenu, int idCmdFirst, int idCmdLast, uint uFlags)
		{
			int firstIndex = m_shellMenuContextItems.GetLength(0);
			int lastIndex = -1;

			try 
			{
				// Query the number of files being worked on
				uint fileCount = Win32.DllImports.DragQueryFile(hDrop, UInt32.MaxValue, null, 0);
				// A count of UInt32.MaxValue is treated as failure, and nothing is added to the
				// menu.
				if (fileCount == UInt32.MaxValue)
				{
					return 0;
				}

				// Seperator between context menu items and whatever else is before them
				Win32.DllImports.InsertMenu(hmenu, iMenu++, (uint)Win32.MF.SEPARATOR | (uint)Win32.MF.BYPOSITION, 0, null);

				// Clear the file and directory lists
				int index;
				// The lists persist between right-clicks, so entries from the previous selection
				// must be dropped first.
				for (index = 0; index < m_shellMenuContextItems.GetLength(0); index++)
				{
					m_shellMenuContextItems[index].fileList.Clear();
					m_shellMenuContextItems[index].directoryList.Clear();
				}

				// Go through all the items being worked on and add them to the correct shell item lists
				for (uint fileIndex = 0; fileIndex < fileCount; fileIndex++)
				{
					StringBuilder sb = new StringBuilder(1024);
					// Get the file name
					if (Win32.DllImports.DragQueryFile(hDrop, fileIndex, sb, sb.Capacity + 1) > 0)
					{
						// Add it to the correct list
						if (System.IO.Directory.Exists(sb.ToString()))
						{
							System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(sb.ToString());
							for (int shellMenuContextItemIndex = 0; shellMenuContextItemIndex < m_shellMenuContextItems.GetLength(0); shellMenuContextItemIndex++)
							{
								if (m_shellMenuContextItems[shellMenuContextItemIndex].Handles(directoryInfo))
								{
									m_shellMenuContextItems[shellMenuContextItemIndex].directoryList.Add(directoryInfo);
								}
							}
						}
						else if (System.IO.File.Exists(sb.ToString()))
						{							
							System.IO.FileInfo fileInfo = new System.IO.FileInfo(sb.ToString());
							for (int shellMenuContextItemIndex = 0; shellMenuContextItemIndex < m_shellMenuContextItems.GetLength(0); shellMenuContextItemIndex++)
							{
								if (m_shellMenuContextItems[shellMenuContextItemIndex].Handles(fileInfo))
								{
									m_shellMenuContextItems[shellMenuContextItemIndex].fileList.Add(fileInfo);
								}
							}
						}
					}
				}

				// Go through all the possible functions and see if they have anything to work on
				for (index = 0; index < m_shellMenuContextItems.GetLength(0); index++)
				{
					// Only entries with at least one matching item get a menu line, with command
					// id idCmdFirst plus the array index.
					if (m_shellMenuContextItems[index].fileList.Count>0 || m_shellMenuContextItems[index].directoryList.Count>0)
					{
						if (index < firstIndex)
						{
							firstIndex = index;
						}

						if (index > lastIndex)
						{
							lastIndex = index;
						}

						Win32.DllImports.InsertMenu(hmenu, iMenu++, 
							(uint)Win32.MF.BYPOSITION | (uint)Win32.MF.STRING, 
							(uint)idCmdFirst + (uint)index, 
							m_shellMenuContextItems[index].name);
					}
				}

				// Seperator between context menu items and whatever else follows them
				Win32.DllImports.InsertMenu(hmenu, iMenu++, (uint)Win32.MF.SEPARATOR | (uint)Win32.MF.BYPOSITION, 0, null);

			} 
			catch (Exception ex)
			{
				MessageBox.Show("Error in QueryContextMenu:" + ex.Message, ex.StackTrace);
			}
			// Returns the span of offsets used. For example, with both entries shown this is 1 - 0
			// + 1 = 2.
			return lastIndex - firstIndex + 1;
		}

		public void InvokeCommand(ref Win32.CMINVOKECOMMANDINFO pici)
		{
			try 
			{
				// lpVerb is the selected command; with its high word set it is the address of a verb
				// string, which names none of these commands
				if ((pici.lpVerb >> 16) == 0)
				{
					m_shellMenuContextItems[pici.lpVerb & 0xFFFF].Run(ref pici);
				}
			} 
			catch 
			{
			}
		}

		public int GetCommandString(UIntPtr idCmd, uint uType, UIntPtr pwReserved, StringBuilder pszName, ushort cchMax)
		{                            
			// Small hack to prevent it from appearing when you right click on the desktop or on drives
			pszName = new StringBuilder("Et ta soeur".Substring(1, cchMax-1));                            

			switch (uType)
			{
				case (uint)Win32.GCS.VERBA:
					//Deal in the language of the computer
					pszName = new StringBuilder("ContextExtend".Substring(1, cchMax - 1));
					break;
				case (uint)Win32.GCS.HELPTEXTA:
					//Deal in the language of the user
					pszName = new StringBuilder("ContextExtend".Substring(1,cchMax-1));
					break;
				default:
					break;
			}
			return (int)0;
		}

		/// <summary>
		/// Keeps the CF_HDROP handle from the selection's data object for QueryContextMenu. Always
		/// returns 0, even when no handle was obtained.
		/// </summary>
		public int Initialize(IntPtr pidlFolder, IntPtr lpdobj, uint hKeyProgID)
		{
			try 
			{
				// initialize() gives us a pointer to our shell file or directory
				dataObject = null;
				if (lpdobj!=IntPtr.Zero)
				{
					// Pick up a data object
					dataObject = (Win32.IDataObject)Marshal.GetObjectForIUnknown(lpdobj);

					// Setup a format
					Win32.FORMATETC format = new Win32.FORMATETC();
					format.cfFormat = Win32.CLIPFORMAT.CF_HDROP;
					format.ptd = 0;                                                        // Context
					format.dwAspect = Win32.DVASPECT.DVASPECT_CONTENT;                     // What Aspect
					format.lindex = -1;                                          // All aspects
					format.tymed = Win32.TYMED.TYMED_HGLOBAL;                    // Medium type

					// and the medium
					Win32.STGMEDIUM medium = new Win32.STGMEDIUM();

					// Get and return the result
					dataObject.GetData(ref format, ref medium);
					hDrop = medium.hGlobal;		
				}
			} 
			catch(Exception)
			{
			}
			return 0;
		}

		private void DisplayErrorMessage(String strMethodName, Exception e)
		{
			MessageBox.Show("Error in " + strMethodName + ":" + e.Message, e.StackTrace);
		}
	}
}
