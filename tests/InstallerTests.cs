using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SetupPermsLib.Tests
{
	public class InstallerTests
	{
		/// <summary>
		/// xUnit builds a new instance per test, so each test gets its own empty policy folder.
		/// </summary>
		private readonly string policy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		private string Run(string option)
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			ProcessStartInfo start = new ProcessStartInfo(Path.Combine(bin, "../../../../stubs/installutil"), option + " \"" + Path.Combine(bin, "SetupPermsLib.dll") + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			// Points the stub's machine policy at the temp folder, so no real security config is
			// read or written.
			start.EnvironmentVariables["MONO_CFG_DIR"] = policy;
			Process process = Process.Start(start);
			// Reading output to the end before WaitForExit keeps a full pipe buffer from blocking
			// the child.
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			Assert.Equal(0, process.ExitCode);
			return output;
		}

		private string Machine()
		{
			return File.ReadAllText(Path.Combine(policy, "mono/4.5/security.config"));
		}

		[Fact]
		public void InstallAddsTheSiteGroupToTheMachineLevel()
		{
			Assert.Contains("Applied", Run(""));
			string machine = Machine();
			Assert.Contains("Name=\"www_norlanix_com\"", machine);
			Assert.Contains("Site=\"www.norlanix.com\"", machine);
			Assert.Contains("Execution\"/>\n</PermissionSet>\n</CodeGroup>", machine);
		}

		[Fact]
		public void InstallOnAnEmptyMachineLevelTracesTheFailureAndTheHostGoesOn()
		{
			Directory.CreateDirectory(Path.Combine(policy, "mono/4.5"));
			File.WriteAllText(Path.Combine(policy, "mono/4.5/security.config"), "");
			// Run still asserts exit code 0, so the failure must only be traced.
			string output = Run("");
			Assert.Contains("message: ", output);
			Assert.DoesNotContain("Applied", output);
		}

		[Fact]
		public void UninstallRemovesTheGroupAndKeepsTheRoot()
		{
			Run("");
			Assert.Contains("Removed", Run("/u"));
			Assert.DoesNotContain("www_norlanix_com", Machine());
			Assert.Contains("All_Code", Machine());
		}
	}
}
