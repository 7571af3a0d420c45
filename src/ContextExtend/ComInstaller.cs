/*
 * Runs as an installer component, since RunInstaller(true) makes installer tools pick up this
 * class. Install first looks for the context-menu handler key that ShellExtension.RegisterServer
 * writes. If that key is found, it offers to restart Explorer so a handler already loaded there is
 * let go. It then registers the assembly for COM, and Uninstall unregisters it. A failed
 * registration throws InstallException, which stops the install.
 */
using System.Configuration.Install;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Diagnostics;

namespace ContextExtend
{
	[RunInstaller(true)]
	public class ComInstaller: Installer
	{
		[DllImport("shell32.dll", EntryPoint = "ShellExecute")]
		public static extern int ShellExecuteA(int hwnd,
			string lpOperation, 
			string lpFile,
			string lpParameters,
			string lpDirectory,
			int nShowCmd);

		public override void Install(IDictionary stateSaver)
		{
			// This key exists only if an earlier registration ran, so a non-null result is taken
			// to mean a previous installation.
			RegistryKey handlerKey = Registry.ClassesRoot.OpenSubKey(@"*\shellex\ContextMenuHandlers\ContextExtend");

			if (handlerKey != null)
			{
				handlerKey.Close();
				if (MessageBox.Show("\r\nA previous installation has been detected.\r\n\r\nAs this program is tied to window's file explorer, you'll have to restart this process.\r\n\r\nIt's totally harmless, the only side effect being that all your\r\ncurrently opened File explorer windows will be closed.\r\n\r\nPress OK so as to restart explorer and resume this installation.","ContextExtend - Important notice",MessageBoxButtons.OKCancel)==DialogResult.OK)
				{
					// Only the first process named explorer is killed. If none is running, the
					// indexing throws.
					Process explorer = Process.GetProcessesByName("explorer")[0];
					explorer.Kill();

					ShellExecuteA(0,
						"explorer.exe",
						"",
						 "",
						"",
						0);
				}
				else
				{
					MessageBox.Show("Please note that this program may not work untill your computer is restarted.");
				}
			}

			base.Install(stateSaver);
			RegistrationServices regAsm = new RegistrationServices();
			// SetCodeBase writes the assembly path into the COM registration, so Explorer can load
			// it from where it was installed. RegisterAssembly also calls every
			// [ComRegisterFunction] method, which is how ShellExtension.RegisterServer runs.
			if(!regAsm.RegisterAssembly(this.GetType().Assembly,AssemblyRegistrationFlags.SetCodeBase))
			{
				throw new InstallException("Failed To Register for COM");
			}
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
			RegistrationServices regAsm = new RegistrationServices();
			if(!regAsm.UnregisterAssembly(this.GetType().Assembly))
			{
				throw new InstallException("Failed To Unregister for COM");
			}		
		}
	}
}
