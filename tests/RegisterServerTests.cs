/*
 * Checks that ShellExtension.RegisterServer registers the class by its CLSID as a context menu
 * handler for every file type and for folders, and adds it to the list of approved shell
 * extensions.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using ContextExtend;
using Microsoft.Win32;
using Xunit;

public class RegisterServerTests
{
	[Fact]
	public void RegisterServerWritesHandlerKeysAndApproval()
	{
		// Under Mono, this puts the file-backed registry in a new random temp folder, so the test
		// starts from an empty registry.
		Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		// Windows always has this key.
		Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved").Close();

		ShellExtension.RegisterServer(typeof(ShellExtension));

		// The registry keys hold the CLSID as the GuidAttribute value in braces.
		string clsid = "{" + ((GuidAttribute)Attribute.GetCustomAttribute(typeof(ShellExtension), typeof(GuidAttribute))).Value + "}";
		Assert.Equal(clsid, (string)Registry.ClassesRoot.OpenSubKey(@"*\shellex\ContextMenuHandlers\ContextExtend").GetValue(""));
		Assert.Equal(clsid, (string)Registry.ClassesRoot.OpenSubKey(@"Folder\shellex\ContextMenuHandlers\ContextExtend").GetValue(""));
		Assert.Equal("ContextExtend", Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved").GetValue(clsid));
	}
}
