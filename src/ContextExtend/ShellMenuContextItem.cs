using System.IO;
using System.Collections;

namespace ContextExtend
{
	/// <summary>
	/// Base for one context-menu entry. The shell extension fills fileList and directoryList with
	/// the selected items this entry Handles, then calls Run when the entry is chosen.
	/// </summary>
	public abstract class ShellMenuContextItem
	{
		/// <summary>
		/// The name of the item to add to the context menu
		/// </summary>
		public abstract string name {get;}

		public virtual string description
		{
			get
			{
				return "";
			}
		}

		public virtual string tooltip
		{
			get
			{
				return "";
			}
		}

		public abstract void Run(ref Win32.CMINVOKECOMMANDINFO pici); 

		/// <summary>
		/// Cleared and refilled on every menu query. It holds FileInfo objects, and directoryList
		/// holds DirectoryInfo objects.
		/// </summary>
		public ArrayList fileList = new ArrayList();
		public ArrayList directoryList = new ArrayList();

		/// <summary>
		/// Whether or not the ShellMenuContextItem can handle a given FileInfo
		/// </summary>
		public virtual bool Handles(System.IO.FileInfo fileInfo)
		{
			return true;
		}

		/// <summary>
		/// Whether or not the ShellMenuContextItem can handle a given DirectoryInfo
		/// </summary>
		public virtual bool Handles(System.IO.DirectoryInfo directoryInfo)
		{
			return true;
		}
	}
}
