/*
 * Shows a fixed, read-only help text about the main window's buttons and options in a scrolling
 * box, and its only action, Close, just closes the window.
 */
using System;
using System.Windows.Forms;

namespace WME
{
	/// <summary>
	/// Short help on what the main window offers.
	/// </summary>
	public class QuickHelp : System.Windows.Forms.Form
	{
		/// <summary>
		/// Read-only, so the help can be scrolled and selected but not edited.
		/// </summary>
		private System.Windows.Forms.TextBox helpText;
		private System.Windows.Forms.Button btnClose;

		public QuickHelp()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.helpText = new System.Windows.Forms.TextBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// helpText
			// 
			this.helpText.Location = new System.Drawing.Point(8, 8);
			this.helpText.Multiline = true;
			this.helpText.Name = "helpText";
			this.helpText.ReadOnly = true;
			this.helpText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.helpText.Size = new System.Drawing.Size(424, 240);
			this.helpText.TabIndex = 0;
			this.helpText.Text = "Setup: set the input, output, log and job folders, the output extension and the encoder folder. Start stays off until Setup is done.\r\n\r\n" +
				"Start: encodes the new jobs, moves each output into its folder with a player page, then rebuilds the index pages. Jobs listed in wmelog.txt in the log folder are skipped. With Run at Intervals on, Start turns into Stop, which ends the runs.\r\n\r\n" +
				"Save Settings: stores the options below, which are loaded at the next start.\r\n\r\n" +
				"Exit: closes the program. Minimizing hides the window; double-click the tray icon to bring it back.\r\n\r\n" +
				"Use Job File Trigger: takes the jobs from the .mpg.xml files in the job folder, and deletes them after the run. Otherwise the jobs are the .Vprj files in the input folder.\r\n\r\n" +
				"Auto Run on Start: runs once as soon as the program starts, when Setup is done.\r\n\r\n" +
				"Run VideoReDo: trims each recording with VideoReDo first and encodes the trimmed copy, which is deleted after the run.\r\n\r\n" +
				"Sort by Show: files the outputs in a folder per show. Otherwise they go into a folder named by the date.\r\n\r\n" +
				"Run at Intervals: runs again every 5 minutes until Stop is clicked.";
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(344, 256);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(88, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// QuickHelp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 287);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.helpText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QuickHelp";
			this.Text = "Quick Help";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
