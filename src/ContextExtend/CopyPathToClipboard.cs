/*
 * Copies the full paths of the selected files, then of the selected directories, to the clipboard
 * as text, one path per line. ShellExtension.QueryContextMenu fills fileList and directoryList
 * before Run is called.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ContextExtend
{
	public class CopyPathToClipboard : ShellMenuContextItem
	{
		public CopyPathToClipboard()
		{
		}

		public override string name
		{
			get
			{
				return "Copy Full Path to Clipboard";
			}
		}

		public override void Run(ref Win32.CMINVOKECOMMANDINFO pici)
		{
			StringBuilder data;

			data = new StringBuilder();
			// The test is an exact match, so Shift alone keeps the current clipboard text as the
			// first line(s), while Shift+Ctrl does not.
			if (Control.ModifierKeys == Keys.Shift)
			{
				data.Append(Clipboard.GetDataObject().GetData(DataFormats.Text));
			}

			foreach (System.IO.FileInfo fileInfo in fileList)
			{
				// A CRLF goes only between entries. For example, paths a and b with no prefix give
				// "a\r\nb".
				if (data.Length != 0)
				{
					data.AppendFormat("\r\n{0}", fileInfo.FullName);
				}
				else
				{
					data.Append(fileInfo.FullName);
				}
			}
			foreach (System.IO.DirectoryInfo directoryInfo in directoryList)
			{
				if (data.Length != 0)
				{
					data.AppendFormat("\r\n{0}", directoryInfo.FullName);
				}
				else
				{
					data.Append(directoryInfo.FullName);
				}
			}
			Clipboard.SetDataObject(data.ToString());
		}
	}
}
