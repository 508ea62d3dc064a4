/*
 * Edits six settings kept as values under the current user's Software\SageEncode registry key. The
 * constructor fills each box from the stored value, or from a built-in default when the value is
 * missing. OK writes all six back, trims trailing slashes from the folders, sets firstRun to
 * "False" and then closes the window.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WME
{
	/// <summary>
	/// Setup window for the folders and the output extension. OK stores them and marks first-run
	/// setup as done. Closing the window any other way stores nothing.
	/// </summary>
	public class Setup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox inDir;
		private System.Windows.Forms.TextBox outDir;
		private System.Windows.Forms.TextBox logDir;
		private System.Windows.Forms.TextBox jobDir;
		private System.Windows.Forms.TextBox outExt;
		private System.Windows.Forms.TextBox encoderDir;
		private System.Windows.Forms.Button btnOK;

		public Setup()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The defaults are the ones GetFileDirs uses when nothing is stored.
			using(RegistryKey regSoft = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regSub = regSoft.CreateSubKey("SageEncode"))
			{
				// GetValue returns the default only when the value is absent, and Convert.ToString
				// turns a stored value of any type into text for the box.
				inDir.Text = Convert.ToString(regSub.GetValue("inDir", "R:\\TV"));
				outDir.Text = Convert.ToString(regSub.GetValue("outDir", "L:"));
				logDir.Text = Convert.ToString(regSub.GetValue("logDir", "L:"));
				jobDir.Text = Convert.ToString(regSub.GetValue("jobDir", "R:\\TV\\jobs"));
				outExt.Text = Convert.ToString(regSub.GetValue("outExt", "wmv"));
				encoderDir.Text = Convert.ToString(regSub.GetValue("encoderDir", @"C:\Program Files\Windows Media Components\Encoder"));
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.inDir = new System.Windows.Forms.TextBox();
			this.outDir = new System.Windows.Forms.TextBox();
			this.logDir = new System.Windows.Forms.TextBox();
			this.jobDir = new System.Windows.Forms.TextBox();
			this.outExt = new System.Windows.Forms.TextBox();
			this.encoderDir = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Input folder";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Output folder";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 76);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(104, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Log folder";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 108);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Job folder";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 140);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(104, 16);
			this.label5.TabIndex = 8;
			this.label5.Text = "Output extension";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 172);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(104, 16);
			this.label6.TabIndex = 10;
			this.label6.Text = "Encoder folder";
			// 
			// inDir
			// 
			this.inDir.Location = new System.Drawing.Point(112, 8);
			this.inDir.Name = "inDir";
			this.inDir.Size = new System.Drawing.Size(312, 20);
			this.inDir.TabIndex = 1;
			this.inDir.Text = "";
			// 
			// outDir
			// 
			this.outDir.Location = new System.Drawing.Point(112, 40);
			this.outDir.Name = "outDir";
			this.outDir.Size = new System.Drawing.Size(312, 20);
			this.outDir.TabIndex = 3;
			this.outDir.Text = "";
			// 
			// logDir
			// 
			this.logDir.Location = new System.Drawing.Point(112, 72);
			this.logDir.Name = "logDir";
			this.logDir.Size = new System.Drawing.Size(312, 20);
			this.logDir.TabIndex = 5;
			this.logDir.Text = "";
			// 
			// jobDir
			// 
			this.jobDir.Location = new System.Drawing.Point(112, 104);
			this.jobDir.Name = "jobDir";
			this.jobDir.Size = new System.Drawing.Size(312, 20);
			this.jobDir.TabIndex = 7;
			this.jobDir.Text = "";
			// 
			// outExt
			// 
			this.outExt.Location = new System.Drawing.Point(112, 136);
			this.outExt.Name = "outExt";
			this.outExt.Size = new System.Drawing.Size(312, 20);
			this.outExt.TabIndex = 9;
			this.outExt.Text = "";
			// 
			// encoderDir
			// 
			this.encoderDir.Location = new System.Drawing.Point(112, 168);
			this.encoderDir.Name = "encoderDir";
			this.encoderDir.Size = new System.Drawing.Size(312, 20);
			this.encoderDir.TabIndex = 11;
			this.encoderDir.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(336, 200);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(88, 23);
			this.btnOK.TabIndex = 12;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// Setup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(432, 231);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.encoderDir);
			this.Controls.Add(this.outExt);
			this.Controls.Add(this.jobDir);
			this.Controls.Add(this.logDir);
			this.Controls.Add(this.outDir);
			this.Controls.Add(this.inDir);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Setup";
			this.Text = "Setup";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			//
			//Save folders, then mark first-run setup as done
			//
			// Folders are stored without a trailing separator, because the main window joins
			// them with one.
			using(RegistryKey regSoft = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regSub = regSoft.CreateSubKey("SageEncode"))
			{
				// Both separators are trimmed, so "C:\in\" and "C:\in/" both store "C:\in"; a
				// drive root such as "L:\" is stored as "L:".
				regSub.SetValue("inDir", inDir.Text.TrimEnd('\\', '/'));
				regSub.SetValue("outDir", outDir.Text.TrimEnd('\\', '/'));
				regSub.SetValue("logDir", logDir.Text.TrimEnd('\\', '/'));
				regSub.SetValue("jobDir", jobDir.Text.TrimEnd('\\', '/'));
				// The extension is stored exactly as typed, with nothing trimmed.
				regSub.SetValue("outExt", outExt.Text);
				regSub.SetValue("encoderDir", encoderDir.Text.TrimEnd('\\', '/'));
				// Stored as the text "False", which is what Convert.ToString gives for false, so
				// readers must compare it as a string.
				regSub.SetValue("firstRun", System.Convert.ToString(false));
			}
			// Closing only after the key handles are released means every value is written before
			// the main window looks at them again.
			this.Close();
		}
	}
}
