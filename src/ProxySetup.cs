/*
 * Dialog that shows and edits the proxy settings kept as string values under one local-machine
 * registry key. The constructor fills the controls from that key when it exists. Clicking OK
 * creates the key if needed and writes the values back: the check box is stored as "yes" or "no",
 * and any text field left empty has its value deleted, so a reader finds the value missing rather
 * than empty. Cancel writes nothing. Both buttons close the dialog through their DialogResult,
 * which tells the caller of ShowDialog which one was chosen.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NETSecurity
{
	/// <summary>
	/// Edits the viewer's proxy settings that Form1.LoadReg reads from the registry.
	/// </summary>
	public class ProxySetup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox chkUseProxy;
		private System.Windows.Forms.Label lblAddress;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public ProxySetup()
		{
			InitializeComponent();

			// show the settings saved now
			RegistryKey myKey = Registry.LocalMachine.OpenSubKey("Software\\SYTARO\\IVSPro");
			if (myKey != null)
			{
				// Any stored value other than exactly "yes" leaves the box unchecked, and so does
				// a missing one, which Convert.ToString turns into an empty string.
				chkUseProxy.Checked = Convert.ToString(myKey.GetValue("UseProxy")) == "yes";
				txtAddress.Text = Convert.ToString(myKey.GetValue("ProxyAddress"));
				txtPort.Text = Convert.ToString(myKey.GetValue("ProxyPort"));
				txtUsername.Text = Convert.ToString(myKey.GetValue("ProxyUsername"));
				txtPassword.Text = Convert.ToString(myKey.GetValue("ProxyPassword"));
			}
		}

		private void SaveValue(RegistryKey myKey, string name, string value)
		{
			// an empty field leaves no value
			if (value == "")
			{
				// The false argument keeps this from throwing when the value is already absent, so
				// clearing a field that was never saved is harmless.
				myKey.DeleteValue(name, false);
			}
			else
			{
				myKey.SetValue(name, value);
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
			this.chkUseProxy = new System.Windows.Forms.CheckBox();
			this.lblAddress = new System.Windows.Forms.Label();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// chkUseProxy
			// 
			this.chkUseProxy.Location = new System.Drawing.Point(16, 16);
			this.chkUseProxy.Name = "chkUseProxy";
			this.chkUseProxy.Size = new System.Drawing.Size(304, 24);
			this.chkUseProxy.TabIndex = 0;
			this.chkUseProxy.Text = "Use a proxy server";
			// 
			// lblAddress
			// 
			this.lblAddress.Location = new System.Drawing.Point(16, 51);
			this.lblAddress.Name = "lblAddress";
			this.lblAddress.Size = new System.Drawing.Size(96, 16);
			this.lblAddress.TabIndex = 1;
			this.lblAddress.Text = "Address:";
			// 
			// txtAddress
			// 
			this.txtAddress.Location = new System.Drawing.Point(120, 48);
			this.txtAddress.Name = "txtAddress";
			this.txtAddress.Size = new System.Drawing.Size(200, 20);
			this.txtAddress.TabIndex = 2;
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(16, 83);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(96, 16);
			this.lblPort.TabIndex = 3;
			this.lblPort.Text = "Port:";
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(120, 80);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(200, 20);
			this.txtPort.TabIndex = 4;
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(16, 115);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(96, 16);
			this.lblUsername.TabIndex = 5;
			this.lblUsername.Text = "Username:";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(120, 112);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(200, 20);
			this.txtUsername.TabIndex = 6;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(16, 147);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(96, 16);
			this.lblPassword.TabIndex = 7;
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(120, 144);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(200, 20);
			this.txtPassword.TabIndex = 8;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(88, 184);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 28);
			this.btnOK.TabIndex = 9;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(176, 184);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 28);
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "Cancel";
			// 
			// ProxySetup
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(336, 225);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtUsername);
			this.Controls.Add(this.lblUsername);
			this.Controls.Add(this.txtPort);
			this.Controls.Add(this.lblPort);
			this.Controls.Add(this.txtAddress);
			this.Controls.Add(this.lblAddress);
			this.Controls.Add(this.chkUseProxy);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProxySetup";
			this.Text = "Proxy Setup";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// CreateSubKey opens the key for writing and creates it if missing, so OK works even
			// when the constructor found nothing to show. The flag is written every time, while
			// the four text fields go through SaveValue.
			RegistryKey myKey = Registry.LocalMachine.CreateSubKey("Software\\SYTARO\\IVSPro");
			myKey.SetValue("UseProxy", chkUseProxy.Checked ? "yes" : "no");
			SaveValue(myKey, "ProxyAddress", txtAddress.Text);
			SaveValue(myKey, "ProxyPort", txtPort.Text);
			SaveValue(myKey, "ProxyUsername", txtUsername.Text);
			SaveValue(myKey, "ProxyPassword", txtPassword.Text);
			myKey.Close();
		}
	}
}
