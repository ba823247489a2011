/*
 * xUnit tests that drive Form1 through reflection, calling its private handlers and reading its
 * private controls by field name. Before each test the constructor resets shared state: the viewer
 * key's proxy points at a local port, the browser proxy flag is cleared, and every code group
 * under the machine policy root is removed. Answer runs a job while a timer closes message boxes
 * and records their text, and it hands any other modal dialog to a callback, so tests can check
 * messages and fill in dialogs with no user. Several tests point the proxy at a closed port to
 * force a download failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Policy;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace NETSecurity.Tests
{
	// Runs each job of Form1 as the program joins it. Needs stubs/setup first (README).
	public class FormTests
	{
		const string ViewerKey = "Software\\SYTARO\\IVSPro";
		const string IEKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";
		/// <summary>
		/// This is the port where the planroom list is served through the proxy. The environment
		/// value takes priority; otherwise a fixed default is used.
		/// </summary>
		static readonly string Port = Environment.GetEnvironmentVariable("APR_PORT") ?? "8642";
		/// <summary>
		/// xUnit builds a new instance of this class for each test, so every test gets a fresh
		/// Form1.
		/// </summary>
		readonly Form1 form = new Form1();

		public FormTests()
		{
			// CreateSubKey also restores the key if an earlier test deleted it. The username value
			// is removed so that every test starts without one.
			RegistryKey viewer = Registry.LocalMachine.CreateSubKey(ViewerKey);
			viewer.SetValue("UseProxy", "yes");
			viewer.SetValue("ProxyAddress", "127.0.0.1");
			viewer.SetValue("ProxyPort", Port);
			viewer.DeleteValue("ProxyUsername", false);
			Registry.CurrentUser.CreateSubKey(IEKey).SetValue("ProxyEnable", 0);
			// Loops over a snapshot of the children, so removing groups cannot disturb the
			// enumeration.
			foreach (CodeGroup group in new ArrayList(Root.Children)) Root.RemoveChild(group);
		}

		/// <summary>
		/// Reads a private instance field by name. If no field has that name, GetField returns null
		/// and the call throws.
		/// </summary>
		static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Invokes a Form1 instance method by name, public or not, on this test's form. Any
		/// exception the method throws arrives wrapped in a TargetInvocationException.
		/// </summary>
		object Call(string name, params object[] args)
		{
			return typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(form, args);
		}

		/// <summary>
		/// Read fresh on each use, so it reflects the groups Form1 has added or removed.
		/// </summary>
		CodeGroup Root { get { return Field<PolicyLevel>(form, "machinePolicyLevel").RootCodeGroup; } }

		CheckedListBox List { get { return Field<CheckedListBox>(form, "checkedListBox1"); } }

		Button MakeChanges { get { return Field<Button>(form, "button1"); } }

		/// <summary>
		/// Each item's checked state in list order, e.g. {true,false,false} when only the first row
		/// is checked.
		/// </summary>
		bool[] Checks { get { return Enumerable.Range(0, List.Items.Count).Select(List.GetItemChecked).ToArray(); } }

		/// <summary>
		/// Casts each group's membership condition to a URL condition, so the property throws if
		/// any group has another kind of condition.
		/// </summary>
		IEnumerable<string> Urls { get { return Root.Children.Cast<CodeGroup>().Select(g => ((UrlMembershipCondition)g.MembershipCondition).Url); } }

		// Runs a job that may show dialogs: message boxes are read and closed, other dialogs go to onDialog.
		static List<string> Answer(Action job, Action<Form> onDialog = null)
		{
			var seen = new List<string>();
			// A Windows Forms timer ticks on the UI thread, so it keeps running inside any message
			// loop the job enters, including a modal message box or ShowDialog. That is how the
			// job's blocking dialogs get answered.
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				// ToList takes a snapshot because closing a form inside the loop changes
				// Application.OpenForms.
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				{
					// Message boxes are recognised by the type name and private text field of the
					// Windows Forms implementation in use. Forms that are not modal, such as the
					// main form, are skipped.
					if (f.GetType().Name == "MessageBoxForm")
					{
						seen.Add(Field<string>(f, "msgbox_text"));
						f.Close();
					}
					else if (f.Modal && onDialog != null) onDialog(f);
				}
			};
			timer.Start();
			// Disposing the timer in finally stops it ticking into later tests, even when the job
			// throws.
			try { job(); } finally { timer.Dispose(); }
			return seen;
		}

		List<string> Run(string handler, Action<Form> onDialog = null)
		{
			// Handlers are called with a null sender and empty event arguments.
			return Answer(() => Call(handler, null, EventArgs.Empty), onDialog);
		}

		// Proxy > Setup, saving the given port
		List<string> SetUpProxyPort(string port)
		{
			// Clicking OK saves the port and closes the dialog. Any messages returned then come
			// from Form1 reloading the list.
			return Run("menuItem2_Click", dialog =>
			{
				Field<TextBox>(dialog, "txtPort").Text = port;
				Field<Button>(dialog, "btnOK").PerformClick();
			});
		}

		/// <summary>
		/// Binding port 0 lets the system pick a free loopback port. Once the listener stops,
		/// nothing accepts connections there, so a proxy set to that port makes the download fail.
		/// </summary>
		static string ClosedPort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			listener.Stop();
			return ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
		}

		[Fact]
		public void StartListsPlanroomsWithRequiredOneChecked()
		{
			var messages = Answer(form.Show);
			Assert.Empty(messages);
			Assert.Equal(new[] { "SYTARO Viewing System (Springfield, IL)", "Northside Plan Room (Dayton, OH)", "Lakeshore Blueprint (Madison, WI)" }, List.Items.Cast<string>());
			// Only the first planroom starts checked.
			Assert.Equal(new[] { true, false, false }, Checks);
			form.Close();
		}

		[Fact]
		public void ResetChecksPlanroomsWithCodeGroupsUnlessExpired()
		{
			Run("Form1_Load");
			Call("AddCodeGroup", "Northside Plan Room", "Dayton", "OH", "plans.northside.example,bids.northside.example");
			Call("AddCodeGroup", "Lakeshore Blueprint", "Madison", "WI", "plans.lakeshore.example");
			Run("btnReset_Click");
			// The first row is checked with no code group, the second is checked from its code
			// group, and the third stays unchecked even though a group was added for it.
			Assert.Equal(new[] { true, true, false }, Checks);
		}

		[Fact]
		public void RequiredStaysCheckedAndExpiredStaysUnchecked()
		{
			Run("Form1_Load");
			List.SetItemChecked(0, false);
			// Selecting a row makes Form1 re-check it, which shows one message and restores that
			// row's state.
			var messages = Answer(() => List.SelectedIndex = 0);
			Assert.Contains("is required for this viewer", Assert.Single(messages));
			List.SetItemChecked(2, true);
			messages = Answer(() => List.SelectedIndex = 2);
			Assert.Contains("is no longer authorized", Assert.Single(messages));
			Assert.Equal(new[] { true, false, false }, Checks);
		}

		[Fact]
		public void DownloadFailureIsReportedAndLeavesNothingToChange()
		{
			string closed = ClosedPort();
			Registry.LocalMachine.CreateSubKey(ViewerKey).SetValue("ProxyPort", closed);
			var messages = Answer(form.Show);
			Assert.StartsWith("Error loading planroom XML file.", Assert.Single(messages));
			// After a failed load, Make Changes shows nothing. Saving the working port then
			// reloads quietly and leaves the button enabled.
			Assert.Empty(Answer(MakeChanges.PerformClick));
			Assert.Empty(SetUpProxyPort(Port));
			Assert.True(MakeChanges.Enabled);
			// a failed reload empties the list along with its rows
			Assert.StartsWith("Error loading planroom XML file.", Assert.Single(SetUpProxyPort(closed)));
			Assert.Empty(List.Items);
			Assert.Empty(Answer(MakeChanges.PerformClick));
			Assert.True(form.Visible);
			form.Close();
		}

		[Fact]
		public void MissingViewerKeyClosesProgram()
		{
			// Without the viewer key, loading shows a message and closes the form.
			Registry.LocalMachine.DeleteSubKeyTree(ViewerKey);
			// closing from Load ends in a NullReferenceException from Mono's X11 driver
			var messages = Answer(() => Record.Exception(form.Show));
			Assert.Contains("registry key created upon installation", messages[0]);
			Assert.False(form.Visible);
		}

		[Fact]
		public void AboutShowsNameAndVersion()
		{
			string text = null;
			Run("menuItem4_Click", dialog =>
			{
				// Joins every control's text, so the check passes whichever label holds the name
				// or the version.
				text = string.Join("\n", dialog.Controls.Cast<Control>().Select(c => c.Text));
				((Button)dialog.AcceptButton).PerformClick();
			});
			Assert.Contains("SYTARO Viewing System Security Setup", text);
			Assert.Contains(Application.ProductVersion, text);
		}
		[Fact]
		public void ProxySetupSavesWhatLoadRegReadsAndGetSiteListUses()
		{
			string closed = ClosedPort();
			Registry.LocalMachine.CreateSubKey(ViewerKey).SetValue("ProxyPort", closed);
			string shown = null;
			var messages = Run("menuItem2_Click", dialog =>
			{
				shown = Field<TextBox>(dialog, "txtPort").Text;
				Field<TextBox>(dialog, "txtPort").Text = Port;
				Field<TextBox>(dialog, "txtUsername").Text = "planner";
				Field<Button>(dialog, "btnOK").PerformClick();
			});
			Assert.Empty(messages);
			// The dialog shows the port already stored. The password left empty ends with no value
			// at all, and the list reloads through the saved working port.
			Assert.Equal(closed, shown);
			RegistryKey viewer = Registry.LocalMachine.OpenSubKey(ViewerKey);
			Assert.Equal("planner", viewer.GetValue("ProxyUsername"));
			Assert.Null(viewer.GetValue("ProxyPassword"));
			Assert.Equal(3, List.Items.Count);
		}

		[Fact]
		public void InternetExplorerProxyWithoutViewerProxyAsksForOne()
		{
			Registry.LocalMachine.CreateSubKey(ViewerKey).SetValue("UseProxy", "no");
			// without the browser's setting or its key there is nothing to ask
			Registry.CurrentUser.CreateSubKey(IEKey).DeleteValue("ProxyEnable");
			// No message or dialog is expected, first with ProxyEnable missing and then with the
			// whole key missing.
			Assert.Empty(Answer(() => Call("LoadReg")));
			Registry.CurrentUser.DeleteSubKeyTree(IEKey);
			Assert.Empty(Answer(() => Call("LoadReg")));
			Registry.CurrentUser.CreateSubKey(IEKey).SetValue("ProxyEnable", 1);
			// With the browser proxy on and the viewer proxy off, loading prompts once and opens
			// proxy setup. Accepting with a proxy set lets the load go on and fill all three rows.
			var messages = Answer(form.Show, dialog =>
			{
				Field<CheckBox>(dialog, "chkUseProxy").Checked = true;
				Field<Button>(dialog, "btnOK").PerformClick();
			});
			Assert.Contains("You appear to have a proxy enabled in Internet Explorer", Assert.Single(messages));
			Assert.Equal(3, List.Items.Count);
			form.Close();
		}

		[Fact]
		public void DecliningTheProxyPromptEndsIt()
		{
			Registry.LocalMachine.CreateSubKey(ViewerKey).SetValue("UseProxy", "no");
			Registry.CurrentUser.CreateSubKey(IEKey).SetValue("ProxyEnable", 1);
			int dialogs = 0;
			var messages = Answer(() => Call("LoadReg"), dialog =>
			{
				// a second dialog means the prompt came back: end it by saving a proxy
				Field<CheckBox>(dialog, "chkUseProxy").Checked = ++dialogs > 1;
				Field<Button>(dialog, dialogs > 1 ? "btnOK" : "btnCancel").PerformClick();
			});
			// Exactly one prompt and one dialog show that cancelling does not prompt again.
			Assert.Single(messages, m => m.Contains("You appear to have a proxy enabled"));
			Assert.Equal(1, dialogs);
		}

		[Fact]
		public void MakeChangesReplacesCheckedAndRemovesUncheckedCodeGroups()
		{
			Call("AddCodeGroup", "SYTARO Viewing System", "Springfield", "IL", "ivs.viewer.example");
			Call("AddCodeGroup", "Northside Plan Room", "Dayton", "OH", "plans.northside.example,bids.northside.example");
			// The groups are added before loading, so Form1_Load finds them and checks both rows
			// before the second is unchecked.
			Run("Form1_Load");
			List.SetItemChecked(1, false);
			var messages = Run("button1_Click");
			Assert.Contains("Northside Plan Room has been DELETED from .NET security for sites: plans.northside.example,bids.northside.example", Assert.Single(messages));
			// The kept planroom's group is replaced by one URL group per site, made of a scheme,
			// the host and a trailing wildcard.
			Assert.Equal(new[] { "http://ivs.viewer.example/*" }, Urls);
			// The result is also saved to the policy level's file, which no longer mentions the
			// deleted planroom.
			string saved = File.ReadAllText(Field<PolicyLevel>(form, "machinePolicyLevel").StoreLocation);
			Assert.Contains("Url=\"http://ivs.viewer.example/*\"", saved);
			Assert.DoesNotContain("northside", saved);
			// Application.Exit() ends the next modal loop at once: let it end here
			Answer(() => new Form().ShowDialog(), dialog => dialog.Close());
		}
	}
}
