// Stand-in for Windows' InstallUtil, the host that loads an assembly and calls its installers.
// Mono's installutil.exe calls Install for /u and takes any argument starting with '/' for an option.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

class InstallUtil
{
	static void Main(string[] args)
	{
		bool uninstall = args[0] == "/u";
		Assembly assembly = Assembly.LoadFrom(args[args.Length - 1]);
		foreach (Type type in assembly.GetTypes())
		{
			RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
			if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
			{
				continue;
			}
			Installer installer = (Installer)Activator.CreateInstance(type);
			if (uninstall)
			{
				installer.Uninstall(new Hashtable());
			}
			else
			{
				installer.Install(new Hashtable());
			}
		}
	}
}
