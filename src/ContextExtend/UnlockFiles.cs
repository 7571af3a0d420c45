/*
 * Toggles the read-only attribute of the selected files. Without Shift the item is named "Unlock
 * Files" and takes only read-only files. With Shift it is named "Lock Files" and takes only
 * writable ones. Directories are never taken.
 */
using System.IO;
using System.Windows.Forms;

namespace ContextExtend
{
	public class UnlockFiles : ShellMenuContextItem
	{
		public UnlockFiles()
		{
		}

		public override string name
		{
			get
			{
				if (Control.ModifierKeys == Keys.Shift)
				{
					return "Lock Files";
				}
				else
				{
					return "Unlock Files";
				}
			}
		}

		public override bool Handles(System.IO.DirectoryInfo directoryInfo)
		{
			return false;
		}

		public override bool Handles(System.IO.FileInfo fileInfo)
		{
			if (Control.ModifierKeys == Keys.Shift)
			{
				return ((fileInfo.Attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly);
			}
			else
			{
				return ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
			}
		}

		public override void Run(ref Win32.CMINVOKECOMMANDINFO pici)
		{
			foreach (FileInfo fileInfo in fileList)
			{
				if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					// Subtracting the flag is valid only because the branch has just checked that
					// it is set, so only that one bit is cleared.
					fileInfo.Attributes -= FileAttributes.ReadOnly;
				}
				else
				{
					fileInfo.Attributes |= FileAttributes.ReadOnly;
				}
			}
		}
	}
}
