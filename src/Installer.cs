using System;
using System.Collections;
using System.Security;
using System.Security.Policy;
using System.Configuration.Install;
using System.ComponentModel;
using Diag = System.Diagnostics;

namespace SetupPermsLib
{
	/// <summary>
	/// RunInstaller(true) lets installer tools discover this class and run its Install and
	/// Uninstall.
	/// </summary>
	[RunInstaller(true)]
	public class Installer : System.Configuration.Install.Installer
	{         
		private const string codeGroupWebsite_Description = "LocalIntranet permission set for norlanix.com";
		private const string codeGroupWebsite_Name = "www_norlanix_com";
		private System.ComponentModel.Container components = null;
		public Installer()
		{
			// This call is required by the Designer.
			InitializeComponent();

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}        
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		public override void Install(IDictionary stateSaver)
		{
			try
			{
				PolicyLevel pLevel = null;
				IEnumerator policyEnum = SecurityManager.PolicyHierarchy();
				while (policyEnum.MoveNext())
				{
					PolicyLevel pl = (PolicyLevel)policyEnum.Current;
					if (pl.Label == "Machine"){pLevel = pl; break;}
				}

				// Without a Machine policy level, this return also skips base.Install.
				if (pLevel == null)return;
				PermissionSet pSet = pLevel.GetNamedPermissionSet("LocalIntranet");
				IMembershipCondition pmc = new SiteMembershipCondition("www.norlanix.com");
				PolicyStatement ps = new PolicyStatement(pSet);
				CodeGroup g = new UnionCodeGroup(pmc, ps);
				g.Description = codeGroupWebsite_Description;
				g.Name = codeGroupWebsite_Name;
				// Each run adds another child, so installing twice leaves duplicate groups.
				pLevel.RootCodeGroup.AddChild(g);
				// Policy changes exist only in memory until saved.
				SecurityManager.SavePolicy();
				
				Diag.Trace.WriteLine("Applied");
			}
			catch (Exception ex)
			{
				// Failures are only traced, so installation continues with the policy unchanged.
				Diag.Trace.WriteLine("message: " + ex.Message);
				Diag.Trace.WriteLine("stack: " + ex.StackTrace);
			}
			base.Install(stateSaver);
		}
		public override void Uninstall(IDictionary savedState)
		{
			try
			{
				PolicyLevel pLevel = null;
				IEnumerator policyEnum = SecurityManager.PolicyHierarchy();
				while (policyEnum.MoveNext())
				{
					PolicyLevel pl = (PolicyLevel)policyEnum.Current;
					if (pl.Label == "Machine"){pLevel = pl; break;}
				}

				if (pLevel == null)return;
				PermissionSet pSet = pLevel.GetNamedPermissionSet("LocalIntranet");
				IMembershipCondition pmc = new SiteMembershipCondition("www.norlanix.com");
				PolicyStatement ps = new PolicyStatement(pSet);
				CodeGroup g = new UnionCodeGroup(pmc, ps);
				g.Description = codeGroupWebsite_Description;
				g.Name = codeGroupWebsite_Name;
				// The group passed here is newly built, so it must match the one from Install
				// field for field to be found and removed.
				pLevel.RootCodeGroup.RemoveChild(g);
				SecurityManager.SavePolicy();
				Diag.Trace.WriteLine("Removed");
			}
			catch (Exception ex)
			{
				Diag.Trace.WriteLine("message: " + ex.Message);
				Diag.Trace.WriteLine("stack: " + ex.StackTrace);
			}
			base.Uninstall (savedState);
		}
	}
}
