/*
 * Lets the user choose which planrooms get the FullTrust permission set in the machine-level .NET
 * code access security policy. The constructor first finds the machine policy level, or exits. On
 * load, proxy settings come from the registry and a planroom list is downloaded into a DataSet.
 * Each row of its second table fills one item of the checked list, and every handler relies on row
 * i and item i matching. Make Changes adds or removes URL code groups under the machine root group
 * for each row, saves the policy and exits.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Security;
using System.Security.Policy;
using System.IO;
using System.Net;
using Microsoft.Win32;

namespace NETSecurity
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Proxy settings filled by LoadReg and read by getSiteList when it builds the web request.
		/// </summary>
		private string proxyServer;
		private string proxyPort;
		private string proxyUsername;
		private string proxyPassword;
		private bool useProxy=false;
		/// <summary>
		/// Set before the Internet Explorer proxy prompt and never cleared, so the prompt appears
		/// at most once per run, even though DoProxySetup calls LoadReg again.
		/// </summary>
		private bool proxyPrompted=false;

		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set once in the constructor; every code group method below dereferences it without a
		/// null check.
		/// </summary>
		PolicyLevel machinePolicyLevel = null;
		/// <summary>
		/// Written only by FindCodeGroup, which stores the first matching child group here.
		/// </summary>
		CodeGroup ivsCodeGroup = null;
		System.Windows.Forms.Label lblCheckInfo;
		System.Windows.Forms.MainMenu mainMenu1;
		System.Windows.Forms.MenuItem menuItem1;
		System.Windows.Forms.MenuItem menuItem2;
		System.Windows.Forms.MenuItem menuItem3;
		System.Windows.Forms.MenuItem menuItem4;
		System.Windows.Forms.Button btnReset;
		System.Windows.Forms.CheckedListBox checkedListBox1;
		
		
		/// <summary>
		/// The permission set behind every policy statement built in this class, so each added code
		/// group grants this same set.
		/// </summary>
		PermissionSet permSet1 = new NamedPermissionSet("FullTrust");
		
		/// <summary>
		/// Filled by getSiteList with an inferred schema. Code reads Tables[1], whose rows carry
		/// Name, City, State, URLs, PRCode and ContractExpires.
		/// </summary>
		DataSet xmlDataSet = new DataSet();


		public Form1()
		{
			
			InitializeComponent();
			
			
			// Runs before the form is shown, so a missing machine level ends the process with exit
			// code 1 before any UI appears.
			if (!GetMachinePolicyLevel())
			{
				MessageBox.Show("Could not find the machine policy group!!! This is a standard .NET policy group that should ALWAYS be there. Without that, .NET security cannot be set up properly.");
				Environment.Exit(1);
			}
			
		}

		private void LoadReg()
		{
			// load data from registry

			RegistryKey myKey = Registry.LocalMachine.OpenSubKey("Software\\SYTARO\\IVSPro");
			RegistryKey ie;
			

			if (myKey != null)
			{
				// Reset before reading so that a reload after proxy setup reflects removed
				// settings. proxyServer and proxyPort keep older values, but they are read only
				// when useProxy is true.
				useProxy=false;
				proxyUsername=null;
				proxyPassword=null;
				if (myKey.GetValue("UseProxy") != null)
				{
					// Only the exact string "yes" turns the proxy on; any other value leaves
					// useProxy false.
					if (myKey.GetValue("UseProxy").ToString() == "yes")
					{
						useProxy=true;
						if (myKey.GetValue("ProxyAddress") != null)
						{
							proxyServer = myKey.GetValue("ProxyAddress").ToString();
						}
						
						if (myKey.GetValue("ProxyPort") != null)
						{
							proxyPort = myKey.GetValue("ProxyPort").ToString();
						}
				
						if (myKey.GetValue("ProxyUsername") != null)
						{
							proxyUsername = myKey.GetValue("ProxyUsername").ToString();
						}

						if (myKey.GetValue("ProxyPassword") != null)
						{
							proxyPassword = myKey.GetValue("ProxyPassword").ToString();
						}
					}
				}
				// load internet explorer info from registry
				ie = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings");

				// A missing ProxyEnable value defaults to 0, and any value other than "0" counts
				// as enabled.
				if (!useProxy && !proxyPrompted && ie != null && ie.GetValue("ProxyEnable", 0).ToString() != "0")
				{
					//pop dialog for setting up proxy information
					proxyPrompted=true;
					MessageBox.Show("   You appear to have a proxy enabled in Internet Explorer, but have not yet set the SYTARO Viewing System up with your proxy information. You will now have the opportunity to do so.\n   This program requires Internet access so that it can download a list of planrooms and the information required to set up .NET security for them. The viewer itself will also use this proxy information to access the Internet.");
					DoProxySetup();
				}
				
			}
			else
			{
				// alert that no info was found, indicating a problem with install
				MessageBox.Show("The registry key created upon installation of the SYTARO Viewing System Pro is missing. This generally indicates that the viewer is not installed or has been uninstalled. This program is useless without the viewer, so it will now be shut down.\n\nIf you wish to install the SYTARO Viewing System, please visit http://ivs.viewer.example/ for information and to download the viewer. This program will now close.");
				// Asks the message loop to end; the caller's next steps still run first. From
				// Form1_Load, getSiteList is still attempted.
				Application.Exit();
			}

		}



		/// <summary>
		/// Adds one union group with an all-code membership condition under the machine root. It
		/// saves the policy and returns true, or shows the error and returns false.
		/// </summary>
		private bool CreateIVSCodeGroup()
		{
			try
			{
				// Set up initial membership condition as ALL
				IMembershipCondition mcAll = new AllMembershipCondition();
				PolicyStatement policy = new PolicyStatement(permSet1);

				// Create the root code group  as the Add Child creates a union code group and hence nested groups
				CodeGroup myCG = new UnionCodeGroup(mcAll, policy);
				myCG.Description = "This group contains all sites using the SYTARO Viewing System software.";
				myCG.Name = "SYTARO_Viewing_System";
				machinePolicyLevel.RootCodeGroup.AddChild(myCG);
				SecurityManager.SavePolicy();
				MessageBox.Show("SYTARO_Viewing_System code group create successfully.");
				return true;
			}
			catch (Exception e)
			{
				MessageBox.Show("Error creating code group: " + e.Message);
				return false;
			}
		}


		/// <summary>
		/// Adds two URL groups and saves once at the end. There is no try block, so exceptions
		/// reach the caller.
		/// </summary>
		private void TestCreateDevCodeGroups()
		{
			IMembershipCondition mc1 = new UrlMembershipCondition("http://dev1.viewer.example/*");
			PolicyStatement policy1 = new PolicyStatement(permSet1);
			CodeGroup cg1=new UnionCodeGroup(mc1,policy1);
			cg1.Description="Internet permissions for SYTARO development site";
			cg1.Name="dev1.viewer.example";
			machinePolicyLevel.RootCodeGroup.AddChild(cg1);
			MessageBox.Show("Added dev1.viewer.example");
			IMembershipCondition mc2=new UrlMembershipCondition("http://dev2.viewer.example/*");
			PolicyStatement policy2=new PolicyStatement(permSet1);
			CodeGroup cg2=new UnionCodeGroup(mc2,policy2);
			cg2.Description="Internet permissions for SYTARO development site";
			cg2.Name="dev2.viewer.example";
			machinePolicyLevel.RootCodeGroup.AddChild(cg2);
			MessageBox.Show("Added dev2.viewer.example");
			SecurityManager.SavePolicy();

		}

		private bool AddCodeGroup(string cgName, string cgCity, string cgState, string cgURLs)
		{
			string[] cgURLsArray = cgURLs.Split(',');
			try 
			{
				for (int i=0; i<cgURLsArray.Length; i++)
				{
					IMembershipCondition mcArbiterSite = new UrlMembershipCondition("http://" + cgURLsArray[i] + "/*");
					PolicyStatement policyArbiterSite = new PolicyStatement(permSet1);
					CodeGroup cgArbiterSite = new UnionCodeGroup(mcArbiterSite, policyArbiterSite);
					cgArbiterSite.Description = "This codegroup permits the SYTARO Viewing System to be run on your computer by " + cgName + " (" + cgCity + ", " + cgState + ") for the URL " + cgURLsArray[i] + ". If this is removed, the viewer will no longer be able to work with the site!";
					cgArbiterSite.Name = cgName + " - " + cgURLsArray[i];
					machinePolicyLevel.RootCodeGroup.AddChild(cgArbiterSite);
				}
				// Saved once after the loop. If an exception stops the loop, children added before
				// it stay in the in-memory policy unsaved.
				SecurityManager.SavePolicy();
				return true;
			}
			catch (Exception e)
			{
				MessageBox.Show("Unable to create one or more child codegroups for " + cgName + ". Please report this to your planroom. The error was: \n\n" + e.Message);
				return false;
			}
		}

		private bool DeleteCodeGroup(string cgURL)
		{
			try
			{
				string[] deleteURLs = cgURL.Split(',');
				for (int i=0; i < deleteURLs.Length; i++)
				{
					// Iterates over a copied list so that RemoveChild does not change the
					// collection being enumerated. Every matching child is removed, not just the
					// first.
					foreach (CodeGroup childCG in new ArrayList(machinePolicyLevel.RootCodeGroup.Children))
					{
						// UrlMembershipCondition.ToString gives "Url - " followed by the URL
						// pattern, so matching relies on that exact text.
						if (childCG.MembershipCondition.ToString() == "Url - http://" + deleteURLs[i] + "/*")
						{
							machinePolicyLevel.RootCodeGroup.RemoveChild(childCG);
						}
					}
				}
				SecurityManager.SavePolicy();
				return true;
			}
			catch (Exception e)
			{
				MessageBox.Show("Error deleting code group.\n\nError: " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Returns on the first child whose condition text matches the single URL.
		/// </summary>
		private bool FindCodeGroup(string cgURL)
		{
			foreach (CodeGroup childCG in machinePolicyLevel.RootCodeGroup.Children)
			{
				if (childCG.MembershipCondition.ToString() == "Url - http://" + cgURL + "/*")
				{
					ivsCodeGroup = childCG;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True as soon as any one host in the comma-separated list has a matching group. False for
		/// a list where no host matches.
		/// </summary>
		private bool FindAnyCodeGroup(string cgURL)
		{
			string[] searchURLs = cgURL.Split(',');
			for (int i=0; i < searchURLs.Length; i++)
			{
				foreach (CodeGroup childCG in machinePolicyLevel.RootCodeGroup.Children)
				{
					if (childCG.MembershipCondition.ToString() == "Url - http://" + searchURLs[i] + "/*")
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool GetMachinePolicyLevel()
		{
			// Walks the process's policy levels and keeps the one labelled "Machine".
			IEnumerator policyEnum = SecurityManager.PolicyHierarchy();
			while (policyEnum.MoveNext())
			{
				PolicyLevel p = (PolicyLevel)policyEnum.Current;
				if (p.Label == "Machine"){
					machinePolicyLevel = p;
					return true;
				}
			}
			return false;
		}


		private void populateListBox()
		{
			// populate a dataview with the data set to use ad datasource
			System.Data.DataTable dT = xmlDataSet.Tables[1];
			// Cleared first so that a Reset or proxy reload does not append a second copy of every
			// planroom.
			checkedListBox1.Items.Clear();
			foreach (System.Data.DataRow dR in dT.Rows)
			{
				checkedListBox1.Items.Add(dR["Name"] + " (" + dR["City"] + ", " + dR["State"] + ")", CheckState.Unchecked);
			}
			setListBoxChecks();
		}

		private void setListBoxChecks()
		{
			System.Data.DataTable dT = xmlDataSet.Tables[1];
			for (int i=0; i < checkedListBox1.Items.Count; i++)
			{
				System.Data.DataRow dR = dT.Rows[i];
				// An item is checked when its URLs already have a group and the contract has not
				// expired, or when PRCode is "0000". For example, an existing group whose expiry
				// date has passed shows unchecked, so Make Changes will delete it.
				if ((FindAnyCodeGroup(dR["URLs"].ToString()) && !CExpired(dR["ContractExpires"].ToString())) || dR["PRCode"].ToString() == "0000")
				{
					checkedListBox1.SetItemCheckState(i, System.Windows.Forms.CheckState.Checked);
				}
				else
				{
					checkedListBox1.SetItemCheckState(i, System.Windows.Forms.CheckState.Unchecked);
				}
			}
		}

		private bool CExpired(string myDate)
		{
			// "Never" is the only value exempt from parsing. Any other unparsable text makes
			// DateTime.Parse throw to the caller.
			if (myDate == "Never") return false;
			// An expiry equal to or later than now counts as not expired.
			if (DateTime.Parse(myDate) >= DateTime.Now) return false;
			return true;
		}

		public void getSiteList()
		{
			try
			{
				// Removes rows but keeps any existing tables, so ReadXml refills the same DataSet.
				xmlDataSet.Clear();
				// Create a new web request
				WebRequest req = WebRequest.Create("http://ivs.viewer.example/APR.xml");
				// The timeout is 15000 milliseconds, which is 15 seconds.
				req.Timeout=15000;
				// tell the request we are using a proxy
				if (useProxy)
				{
					// get proxy from registry, configure
					WebProxy proxy = new WebProxy(proxyServer, Convert.ToInt32(proxyPort));
					// Credentials are attached only when both username and password were read. A
					// non-numeric port makes Convert.ToInt32 throw, which the catch below reports.
					if ((proxyUsername != null) && (proxyPassword != null))
						proxy.Credentials = new System.Net.NetworkCredential(proxyUsername, proxyPassword);
					req.Proxy = proxy;
				}

				// Get the response
				WebResponse res = req.GetResponse();

				// Read the contents of the response
				Stream xmlFileToRead = res.GetResponseStream();
				xmlDataSet.ReadXml(xmlFileToRead, XmlReadMode.InferSchema);
				res.Close();
				populateListBox();
				// Enabled only after the list is filled, so Make Changes always runs against
				// loaded rows.
				button1.Enabled = true;
			}
			catch (Exception e)
			{
				string errorTemp="Error loading planroom XML file.\n" + e.Message;
				// Matching is on the exact exception message text. Other failures get only the
				// basic error text.
				if (e.Message == "The operation has timed-out.")
				{
					errorTemp += "\n\nThis means the program was unable to connect to the file on the web that contains the current information on planrooms and their security information. Is your computer connected to the Internet right now? Is there a proxy server configured and operating properly (if so, click on the Proxy menu above and select Setup)? Do you have a firewall that is preventing this program from accessing the Internet? Please check into these possibilities. You may also call your planroom for further assistance.";
				}
				checkedListBox1.Items.Clear();
				// Clears the list and disables the button so that no stale items can be applied
				// after a failed download.
				button1.Enabled = false;
				MessageBox.Show(errorTemp);
				return;
			}
		}

		



		private void DoProxySetup()
		{
			ProxySetup ps = new ProxySetup();
			ps.WindowState = FormWindowState.Normal;
			ps.StartPosition = FormStartPosition.CenterParent;
			ps.ShowDialog();
			ps.Refresh();
			ps.Dispose();
			// reload registry stuff
			LoadReg();
			getSiteList();
		}


		/// <summary>
		/// Writes every table, its column names, row count and cell values to the console.
		/// </summary>
		private void DisplayTables(DataSet myDataset)
		{
			Console.WriteLine("Content of tables ...");
			Console.WriteLine();
			foreach (DataTable dt in myDataset.Tables)
			{
				Console.WriteLine("TableName = " + dt.TableName);
				Console.WriteLine("{0}", "----------");
				Console.WriteLine("Columns ...");
				foreach(DataColumn dc in dt.Columns)
				{
					Console.WriteLine("{0,-22}", dc.ColumnName);
				}
				Console.WriteLine();
				Console.WriteLine("Number of rows = {0}", dt.Rows.Count.ToString());
				Console.WriteLine("Rows ...");
				foreach(DataRow dr in dt.Rows)
				{
					Object[] myArray = dr.ItemArray;
					for(int i = 0; i < myArray.Length; i++)
					{
						Object o = myArray[ i ];
						Console.Write("{0,-35}", o.ToString());
					}
					Console.WriteLine();
				}
				Console.WriteLine();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.lblInfo = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
			this.lblCheckInfo = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.btnReset = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblInfo.ForeColor = System.Drawing.Color.Black;
			this.lblInfo.Location = new System.Drawing.Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(816, 88);
			this.lblInfo.TabIndex = 1;
			this.lblInfo.Text = resources.GetString("lblInfo.Text");
			// 
			// button1
			// 
			this.button1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button1.ForeColor = System.Drawing.Color.Black;
			this.button1.Location = new System.Drawing.Point(264, 352);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(120, 32);
			this.button1.TabIndex = 4;
			this.button1.Text = "Make Changes";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// checkedListBox1
			// 
			this.checkedListBox1.CheckOnClick = true;
			this.checkedListBox1.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.checkedListBox1.Location = new System.Drawing.Point(8, 168);
			this.checkedListBox1.Name = "checkedListBox1";
			this.checkedListBox1.Size = new System.Drawing.Size(816, 172);
			this.checkedListBox1.TabIndex = 5;
			this.checkedListBox1.SelectedIndexChanged += new System.EventHandler(this.checkedListBox1_SelectedIndexChanged);
			// 
			// lblCheckInfo
			// 
			this.lblCheckInfo.Font = new System.Drawing.Font("Tahoma", 9.75F);
			this.lblCheckInfo.ForeColor = System.Drawing.Color.Black;
			this.lblCheckInfo.Location = new System.Drawing.Point(8, 96);
			this.lblCheckInfo.Name = "lblCheckInfo";
			this.lblCheckInfo.Size = new System.Drawing.Size(816, 64);
			this.lblCheckInfo.TabIndex = 6;
			this.lblCheckInfo.Text = resources.GetString("lblCheckInfo.Text");
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem3});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2});
			this.menuItem1.Text = "Proxy";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "Setup";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem4});
			this.menuItem3.Text = "Help";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 0;
			this.menuItem4.Text = "About";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// btnReset
			// 
			this.btnReset.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnReset.ForeColor = System.Drawing.Color.Black;
			this.btnReset.Location = new System.Drawing.Point(440, 352);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(120, 32);
			this.btnReset.TabIndex = 7;
			this.btnReset.Text = "Reset";
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.DarkGray;
			this.ClientSize = new System.Drawing.Size(832, 393);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.lblCheckInfo);
			this.Controls.Add(this.checkedListBox1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.lblInfo);
			this.ForeColor = System.Drawing.Color.Black;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SYTARO Viewing System Security Setup";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Must run before getSiteList, which depends on the proxy fields set here.
			LoadReg();
			getSiteList();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			string resultsText = "";
			// Rows are read by list index, which holds only while the list was filled from this
			// same table in row order.
			System.Data.DataTable dT = xmlDataSet.Tables[1];
			for (int i=0; i < checkedListBox1.Items.Count; i++)
			{
				System.Data.DataRow dR = dT.Rows[i];
				resultsText += dR["Name"].ToString() + " has been ";
				if (checkedListBox1.GetItemChecked(i))
				{
					// see if it's there if it is, remove it then re-add it
					// in case there is an update
					DeleteCodeGroup(dR["URLs"].ToString());
					// Deleting before adding keeps AddChild from creating duplicates for URLs that
					// already have groups. Each call saves the policy separately. Return values
					// are ignored, so the summary is written even when a call failed and showed
					// its own error.
					AddCodeGroup(dR["Name"].ToString(), dR["City"].ToString(), dR["State"].ToString(), dR["URLs"].ToString());
					resultsText += "ADDED to .NET security for sites: ";
				}
				else 
				{
					DeleteCodeGroup(dR["URLs"].ToString());
					resultsText += "DELETED from .NET security for sites: ";
				}
				resultsText += dR["URLs"].ToString() + "\n";
			}
			resultsText += "\n\nPlease close Internet Explorer and re-launch it for these changes to take effect.";
			MessageBox.Show(resultsText);
			// The app closes after every apply, so changes cannot be made twice in one session.
			Application.Exit();


		}

		private void checkedListBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// make sure required planrooms stay checked and expired ones stay unchecked
			System.Data.DataTable dT = xmlDataSet.Tables[1];
			// Rechecks every item after each click (CheckOnClick is set). It forces PRCode "0000"
			// rows back to checked and expired rows back to unchecked, each with an explanation.
			for (int i=0; i < checkedListBox1.Items.Count; i++)
			{
				System.Data.DataRow dR = dT.Rows[i];
				if (!checkedListBox1.GetItemChecked(i) && dR["PRCode"].ToString() == "0000")
				{
					MessageBox.Show(dR["Name"].ToString() + " is required for this viewer to operate properly. You cannot de-select it.");
					checkedListBox1.SetItemCheckState(i, System.Windows.Forms.CheckState.Checked);
				}
				if (checkedListBox1.GetItemChecked(i) && CExpired(dR["ContractExpires"].ToString()))
				{
					MessageBox.Show(dR["Name"].ToString() + " is no longer authorized to use the SYTARO Viewing System to view plans. Please contact them to inquire about this.");
					checkedListBox1.SetItemCheckState(i, System.Windows.Forms.CheckState.Unchecked);
				}
			}

		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			DoProxySetup();
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			Splash splashForm = new Splash();
			splashForm.ShowDialog();
			splashForm.Refresh();
			splashForm.Dispose();
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			// Downloads the list again and recomputes checks from the current policy, discarding
			// any unsaved check changes.
			getSiteList();
		}
	}
}
