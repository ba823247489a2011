// Stand-in for the viewer's installer and for the machine's .NET security policy
// store, run by stubs/setup with Mono's csharp. Where missing, it writes the
// viewer's registry key with its proxy pointing at the planroom list stand-in
// (port APR_PORT), and Internet Explorer's Internet Settings with no proxy.
// Each time, it copies stubs/security.config to the file of each policy level.
using System.IO;
using Microsoft.Win32;

if (Registry.LocalMachine.OpenSubKey("Software\\SYTARO\\IVSPro") == null)
{
	RegistryKey viewer = Registry.LocalMachine.CreateSubKey("Software\\SYTARO\\IVSPro");
	viewer.SetValue("UseProxy", "yes");
	viewer.SetValue("ProxyAddress", "127.0.0.1");
	viewer.SetValue("ProxyPort", Environment.GetEnvironmentVariable("APR_PORT"));
	viewer.Close();
}
RegistryKey ie = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings");
if (ie.GetValue("ProxyEnable") == null) ie.SetValue("ProxyEnable", 0);
ie.Close();

System.Collections.IEnumerator levels = System.Security.SecurityManager.PolicyHierarchy();
while (levels.MoveNext())
{
	string store = ((System.Security.Policy.PolicyLevel)levels.Current).StoreLocation;
	Directory.CreateDirectory(Path.GetDirectoryName(store));
	File.Copy(Environment.GetEnvironmentVariable("STUBS") + "/security.config", store, true);
}
