/*
 * Tests ShellExtension's menu and its two commands on a new temp folder that holds one read-only
 * and one writable empty file. xUnit makes a new instance for each test, so the constructor
 * creates these files for each test and Dispose deletes the folder with its contents. RightClick
 * repeats the example window's right-click steps and keeps the menu handle and QueryContextMenu's
 * return value in fields for the asserts.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ContextExtend;
using Explorer;
using Xunit;

/// <summary>
/// Drives ShellExtension as the example, Explorer's part, does: the selection as its data object,
/// the popup menu read back, an entry's click.
/// </summary>
public class ShellExtensionTests : IDisposable
{
	string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	string readOnlyFile, writableFile;
	ShellExtension shellExtension = new ShellExtension();
	uint menu;
	int result;

	public ShellExtensionTests()
	{
		Directory.CreateDirectory(folder);
		readOnlyFile = Path.Combine(folder, "read-only.txt");
		writableFile = Path.Combine(folder, "writable.txt");
		File.WriteAllText(readOnlyFile, "");
		File.WriteAllText(writableFile, "");
		File.SetAttributes(readOnlyFile, FileAttributes.ReadOnly);
	}

	public void Dispose()
	{
		Directory.Delete(folder, true);
	}

	/// <summary>
	/// Each call initializes the same shellExtension again with a new data object, so later clicks
	/// act on the newest selection.
	/// </summary>
	MenuItem[] RightClick(params string[] paths)
	{
		shellExtension.Initialize(IntPtr.Zero, Marshal.GetIUnknownForObject(new DropFiles(paths)), 0);
		menu = (uint)Win32.DllImports.CreatePopupMenu();
		result = shellExtension.QueryContextMenu(menu, 0, ExplorerWindow.idCmdFirst, ExplorerWindow.idCmdLast, 0);
		return ExplorerWindow.ReadMenu(menu, shellExtension);
	}

	static string[] Texts(MenuItem[] items)
	{
		return Array.ConvertAll(items, item => item.Text);
	}

	[Fact]
	public void MenuOffersUnlockOnlyForReadOnlyFiles()
	{
		MenuItem[] items = RightClick(readOnlyFile, writableFile, folder);
		Assert.Equal(new[] { "-", "Copy Full Path to Clipboard", "Unlock Files", "-" }, Texts(items));
		// Separators read back with ID 0, and the command entries get consecutive IDs starting at
		// idCmdFirst.
		Assert.Equal(new uint[] { 0, ExplorerWindow.idCmdFirst, ExplorerWindow.idCmdFirst + 1, 0 },
			Array.ConvertAll(new[] { 0, 1, 2, 3 }, position => ExplorerWindow.GetMenuItemID(menu, position)));
		// The result equals the number of command entries added: 2 here, and 1 when Unlock is left
		// out.
		Assert.Equal(2, result);

		Assert.Equal(new[] { "-", "Copy Full Path to Clipboard", "-" }, Texts(RightClick(writableFile)));
		Assert.Equal(1, result);
	}

	[Fact]
	public void CopyJoinsPathsOfTheLastSelectionFilesFirst()
	{
		RightClick(readOnlyFile, writableFile, folder);
		// Entry 1 is Copy. The clipboard lists the file before the folder even though the folder
		// was selected first, joined by CRLF.
		RightClick(folder, writableFile)[1].PerformClick();
		Assert.Equal(writableFile + "\r\n" + folder, Clipboard.GetText());
	}

	[Fact]
	public void UnlockMakesReadOnlyFilesWritable()
	{
		RightClick(readOnlyFile, writableFile)[2].PerformClick();
		Assert.False(new FileInfo(readOnlyFile).IsReadOnly);
		Assert.False(new FileInfo(writableFile).IsReadOnly);
	}

	[Fact]
	public void LockMakesWritableFilesReadOnly()
	{
		// Builds UnlockFiles directly, without the menu, puts only the writable file in fileList,
		// and passes a default CMINVOKECOMMANDINFO.
		UnlockFiles unlockFiles = new UnlockFiles();
		unlockFiles.fileList.Add(new FileInfo(writableFile));
		Win32.CMINVOKECOMMANDINFO info = new Win32.CMINVOKECOMMANDINFO();
		unlockFiles.Run(ref info);
		Assert.True(new FileInfo(writableFile).IsReadOnly);
	}
}
