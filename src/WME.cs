/*
 * Encodes recorded .mpg files into a video format, files the results into an output folder tree
 * and rebuilds HTML listing pages for them. Folder paths, the output extension and the check-box
 * flags are kept under the current user's Software\SageEncode registry key. GetSettings and
 * GetFileDirs read those values, and btnSaveSettings_Click writes the flags back. RunProgram does
 * one pass in three phases: it encodes jobs not yet named in wmelog.txt, moves finished videos
 * into per-show or per-date folders with one HTML page each, and, if anything was encoded,
 * rebuilds every folder's index.html and the top-level shows_index.html. The Start button, auto
 * run at construction and the five-minute timer all call RunProgram, which switches the timer off
 * while it works and back on at the end.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Xml;

namespace WME
{
	public class wme : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.TextBox editFiles;
		/// <summary>
		/// When checked, jobs are found as *.mpg.xml files under the job folder instead of *.Vprj
		/// files under the input folder. After pages are built, the job xml files of finished jobs
		/// are also deleted.
		/// </summary>
		private System.Windows.Forms.CheckBox compressionTrigger;
		private System.Windows.Forms.CheckBox sortShow;
		/// <summary>
		/// When checked, each unlogged job is first trimmed by a script into a "-Trimmed.mpg" file,
		/// which is encoded instead of the original. Every trimmed file is deleted after the pages
		/// are built.
		/// </summary>
		private System.Windows.Forms.CheckBox videoReDo;
		private System.Windows.Forms.CheckBox autoRun;
		private System.Windows.Forms.Button btnSaveSettings;
		/// <summary>
		/// Drives repeat passes. RunProgram disables it on entry and enables it again at the end
		/// only when useTimer is checked, so passes never overlap and each interval counts from the
		/// end of the previous pass.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.CheckBox useTimer;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem btn_About;
		private System.Windows.Forms.MenuItem btn_QuickHelp;
		private System.Windows.Forms.Button btn_Exit;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.MenuItem btn_Setup;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Builds the controls, loads the saved flags, and may start a pass at once. That pass runs
		/// inside the constructor, so it finishes before Application.Run shows the window.
		/// </summary>
		public wme()
		{
			bool firstRun = true;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// This must follow InitializeComponent, because it sets the check boxes created there.
			// The initial true is always overwritten from the registry.
			GetSettings(ref firstRun);

			if (firstRun == true)
			{
				//First time run, so probably not much setup
				this.autoRun.Enabled = false;
				this.btnStart.Enabled = false;
				AppendTextBox("Please setup your directories in the Setup menu");
			}

			// The interval is set before any auto run, because RunProgram may enable the timer
			// when it finishes.
			InitializeTimer();

			// On a first run autoRun was just disabled, so auto run is skipped until Setup has
			// been completed.
			if ((autoRun.Checked == true)&&(this.autoRun.Enabled == true))
			{
				AppendTextBox("Running in Auto Run mode...");
				RunProgram();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(wme));
			this.btnStart = new System.Windows.Forms.Button();
			this.editFiles = new System.Windows.Forms.TextBox();
			this.compressionTrigger = new System.Windows.Forms.CheckBox();
			this.sortShow = new System.Windows.Forms.CheckBox();
			this.videoReDo = new System.Windows.Forms.CheckBox();
			this.autoRun = new System.Windows.Forms.CheckBox();
			this.btnSaveSettings = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.useTimer = new System.Windows.Forms.CheckBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.btn_About = new System.Windows.Forms.MenuItem();
			this.btn_QuickHelp = new System.Windows.Forms.MenuItem();
			this.btn_Exit = new System.Windows.Forms.Button();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.btn_Setup = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(432, 160);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(88, 23);
			this.btnStart.TabIndex = 0;
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// editFiles
			// 
			this.editFiles.AcceptsReturn = true;
			this.editFiles.Location = new System.Drawing.Point(8, 8);
			this.editFiles.Multiline = true;
			this.editFiles.Name = "editFiles";
			this.editFiles.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.editFiles.Size = new System.Drawing.Size(512, 112);
			this.editFiles.TabIndex = 1;
			this.editFiles.Text = "";
			// 
			// compressionTrigger
			// 
			this.compressionTrigger.Location = new System.Drawing.Point(16, 208);
			this.compressionTrigger.Name = "compressionTrigger";
			this.compressionTrigger.Size = new System.Drawing.Size(152, 24);
			this.compressionTrigger.TabIndex = 2;
			this.compressionTrigger.Text = "Use Job File Trigger";
			// 
			// sortShow
			// 
			this.sortShow.Checked = true;
			this.sortShow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.sortShow.Location = new System.Drawing.Point(16, 232);
			this.sortShow.Name = "sortShow";
			this.sortShow.TabIndex = 3;
			this.sortShow.Text = "Sort by Show";
			// 
			// videoReDo
			// 
			this.videoReDo.Location = new System.Drawing.Point(280, 208);
			this.videoReDo.Name = "videoReDo";
			this.videoReDo.Size = new System.Drawing.Size(112, 24);
			this.videoReDo.TabIndex = 6;
			this.videoReDo.Text = "Run VideoReDo";
			// 
			// autoRun
			// 
			this.autoRun.Location = new System.Drawing.Point(152, 208);
			this.autoRun.Name = "autoRun";
			this.autoRun.Size = new System.Drawing.Size(120, 24);
			this.autoRun.TabIndex = 7;
			this.autoRun.Text = "Auto Run on Start";
			// 
			// btnSaveSettings
			// 
			this.btnSaveSettings.Location = new System.Drawing.Point(432, 192);
			this.btnSaveSettings.Name = "btnSaveSettings";
			this.btnSaveSettings.Size = new System.Drawing.Size(88, 23);
			this.btnSaveSettings.TabIndex = 8;
			this.btnSaveSettings.Text = "Save Settings";
			this.btnSaveSettings.Click += new System.EventHandler(this.btnSaveSettings_Click);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick_1);
			// 
			// useTimer
			// 
			this.useTimer.Location = new System.Drawing.Point(152, 232);
			this.useTimer.Name = "useTimer";
			this.useTimer.TabIndex = 9;
			this.useTimer.Text = "Run at Intervals";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.btn_Setup,
																					  this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.btn_QuickHelp,
																					  this.btn_About});
			this.menuItem1.Text = "Help";
			// 
			// btn_About
			// 
			this.btn_About.Index = 1;
			this.btn_About.Text = "About";
			this.btn_About.Click += new System.EventHandler(this.btn_About_Click);
			// 
			// btn_QuickHelp
			// 
			this.btn_QuickHelp.Index = 0;
			this.btn_QuickHelp.Text = "Quick Help";
			this.btn_QuickHelp.Click += new System.EventHandler(this.btn_QuickHelp_Click);
			// 
			// btn_Exit
			// 
			this.btn_Exit.Location = new System.Drawing.Point(432, 224);
			this.btn_Exit.Name = "btn_Exit";
			this.btn_Exit.Size = new System.Drawing.Size(88, 23);
			this.btn_Exit.TabIndex = 10;
			this.btn_Exit.Text = "Exit";
			this.btn_Exit.Click += new System.EventHandler(this.btn_Exit_Click);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Sage Encoder";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			// 
			// btn_Setup
			// 
			this.btn_Setup.Index = 0;
			this.btn_Setup.Text = "Setup";
			this.btn_Setup.Click += new System.EventHandler(this.btn_Setup_Click);
			// 
			// wme
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(530, 259);
			this.Controls.Add(this.btn_Exit);
			this.Controls.Add(this.useTimer);
			this.Controls.Add(this.btnSaveSettings);
			this.Controls.Add(this.autoRun);
			this.Controls.Add(this.videoReDo);
			this.Controls.Add(this.sortShow);
			this.Controls.Add(this.compressionTrigger);
			this.Controls.Add(this.editFiles);
			this.Controls.Add(this.btnStart);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "wme";
			this.Text = "Sage Encoder v0.1.2";
			this.Resize += new System.EventHandler(this.wme_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Main is marked STAThread, as Windows Forms requires, and Application.Run keeps the
			// message loop alive until the form closes.
			Application.Run(new wme());
		}

		/// <summary>
		/// In interval mode the button toggles between starting passes and stopping the timer.
		/// Otherwise each click runs one pass. A pass runs on the UI thread, so the button cannot
		/// be clicked while a pass is in progress.
		/// </summary>
		private void btnStart_Click(object sender, System.EventArgs e)
		{
			if (useTimer.Checked == true)
			{
				if (btnStart.Text == "Stop")
				{
					btnStart.Text = "Start";
					timer1.Enabled = false;
					AppendTextBox("Done!");
				}
				else
				{
					btnStart.Text = "Stop";
					RunProgram();
				}
			}
			else
			{
				RunProgram();
			}
		}

		public void RunProgram()
		{
			// Month, day and four-digit year with no separators. This names the output folder when
			// sorting by show is off.
			string ST_DateToday = DateTime.Now.ToString("MMddyyyy");

			string idir = null;
			string odir = null;
			string cdir = null;
			string logDir = null;
			string outExt = null;
			GetFileDirs(ref idir, ref odir, ref cdir, ref logDir, ref outExt);

			if (useTimer.Checked == true)
			{
				timer1.Enabled = false;
			}

			ArrayList ST_FileList = new ArrayList();
			// Jobs that are in the log. Only their job xml files are deleted at the end.
			ArrayList doneJobs = new ArrayList();
			string	 ST_Wmv_Name;
			string   ST_Mpg_Name;
			string tempJobFile;
			string strLogFile;
			string Creator = null;
			string TVEpisode = null;
			string shortName;
			string saveTVDir;
			string new_file_wmv;
			// Set only when a job is encoded in this pass. The whole index rebuild and cleanup
			// phase depends on it.
			Boolean bProcessed = false;
			// Is reset only in the else branch further down. A logged job always falls into that
			// branch, because the encode test requires bLogged to be false.
			Boolean bLogged = false;

			string inputExtension = null;
			string inputDir = null;
			string scanPattern = null;

			// The test that the original recording exists always uses .mpg, even when a trimmed
			// copy is what gets encoded.
			inputExtension = ".mpg";

			inputDir = cdir;

			// The encoder folder holds the page templates. Like the other folders it is stored
			// without a trailing separator.
			string ProgramFilesPath;
			using(RegistryKey regSoft = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regSub = regSoft.CreateSubKey("SageEncode"))
			{
				ProgramFilesPath = Convert.ToString(regSub.GetValue("encoderDir", @"C:\Program Files\Windows Media Components\Encoder")) + "\\";
			}

			if (this.compressionTrigger.Checked == true)
			{
				scanPattern = ".mpg.xml";
				inputDir = cdir;
			}
			else
			{
				inputDir = idir;
				scanPattern = ".Vprj";
			}

			// The scan recurses into subfolders, so job names can include a relative subfolder
			// path.
			GetFiles(ref ST_FileList, inputDir, "*" + scanPattern, 0);
			foreach (string jobFile in ST_FileList)
			{
				// Example: with inputDir "R:\TV\jobs" and jobFile "R:\TV\jobs\Show-1.mpg.xml",
				// removing the pattern gives "R:\TV\jobs\Show-1". Removing the folder and its
				// separator then leaves "Show-1".
				tempJobFile = jobFile.Remove(jobFile.Length - scanPattern.Length, scanPattern.Length);
				tempJobFile = tempJobFile.Remove(0, inputDir.Length + 1);
				AppendTextBox(jobFile);

				//
				//Skip files already listed in the log
				//
				strLogFile = logDir + "\\wmelog.txt";
				// The log holds one "<job>.wmv" line for each encoded job. It is created empty so
				// the reader below can open it.
				if (!File.Exists(strLogFile))
				{
					File.Create(strLogFile).Close();
				}
				// If the log cannot be read, the exception is swallowed and the job counts as not
				// logged.
				try
				{
					using (StreamReader logReader = new StreamReader(strLogFile))
					{
						string logLine;
						// Reading stops at the first matching line.
						while (((logLine = logReader.ReadLine()) != null) && (bLogged == false))
						{
							if (logLine == tempJobFile + ".wmv")
							{
								bLogged = true;
								doneJobs.Add(jobFile);
							}
						}
					}
				}
				catch (Exception)
				{
				}

				//
				//Trim file with VideoReDo
				//
				string videoReDoCommand;
				string pathVideoRed = @"C:\Program Files\VideoReDo\vp.vbs";


				if ((this.videoReDo.Checked)&&(bLogged == false))
				{
					videoReDoCommand = "//nologo \"" + pathVideoRed + "\" \"" + 
						idir + "\\" + tempJobFile + ".VPrj\" \"" + idir + "\\" + tempJobFile + "-Trimmed.mpg\"";
					// An existing trimmed file is reused rather than trimmed again.
					if (!File.Exists(idir + "\\" + tempJobFile + "-Trimmed.mpg"))
					{
						AppendTextBox("Trimming file...");
						ProcessStartInfo startInfo = new ProcessStartInfo(@"c:\windows\system32\cscript.exe");
						startInfo.WindowStyle = ProcessWindowStyle.Hidden;
						startInfo.Arguments = videoReDoCommand;
						Process process = Process.Start(startInfo);
						process.WaitForExit();
					    if (!process.HasExited)
					    {
							if (process.Responding)
							    process.CloseMainWindow();
					        else
							    process.Kill();
					    }
					}
					// This path becomes the encoder's -input. The original .mpg is left in place.
					ST_Mpg_Name = idir + "\\" + tempJobFile + "-Trimmed.mpg";
				}
				else
				{
					ST_Mpg_Name = idir + "\\" + tempJobFile + ".mpg";
				}

				ST_Wmv_Name = idir + "\\" + tempJobFile + ".wmv";

				//
				//wmcmd files
				//
				String commandLine;

				// Encoding requires the original .mpg in the input folder even when a trimmed file
				// is used. Jobs without it, and logged jobs, go to the else branch.
				if (File.Exists(idir + "\\" + tempJobFile + inputExtension)&&
					(bLogged == false))
				{
					//
					//Encode file
					//
					AppendTextBox("Encoding file...");
					// Example: "<encoderDir>\wmcmd.vbs" -input "R:\TV\Show-1.mpg" -output
					// "R:\TV\Show-1.wmv" -loadprofile "<encoderDir>\tvshows.prx", run hidden
					// through cscript.
					commandLine = "\"" + ProgramFilesPath + "wmcmd.vbs\" " + 
						"-input \"" + ST_Mpg_Name +
						"\" -output \"" + ST_Wmv_Name +
						"\" -loadprofile \"" + ProgramFilesPath + "tvshows.prx\"";
					ProcessStartInfo startInfo = new ProcessStartInfo(@"c:\windows\system32\cscript.exe");
					startInfo.WindowStyle = ProcessWindowStyle.Hidden;
					startInfo.Arguments = commandLine;
					Process process = Process.Start(startInfo);
					AppendTextBox("Process Priority = " + process.PriorityClass);
					process.WaitForExit();
					if (!process.HasExited)
					{
						if (process.Responding)
							process.CloseMainWindow();
						else
							process.Kill();
					}

					// The log entry is written only after the encoder exits with success and its
					// output exists, so a failed job is tried again on the next run.
					if ((process.ExitCode == 0) && File.Exists(ST_Wmv_Name))
					{
						bProcessed = true;
						doneJobs.Add(jobFile);
						StreamWriter logFile;
						using (logFile = new StreamWriter(strLogFile, true))
						{
							logFile.WriteLine(tempJobFile + ".wmv");
						}
					}
				}
				else
				{
					// Clearing the flag here lets the next job start unlogged.
					bLogged = false;
					continue;
				}
			}

			ST_FileList.Clear();

			// With outExt "wmv" the pattern "*-?.wmv" matches names that end in a dash and one
			// character, such as "Show-1.wmv".
			scanPattern = "-?." + outExt;
			inputExtension = "." + outExt;

			inputDir = idir;
			GetFiles(ref ST_FileList, inputDir, "*" + scanPattern, 0);
			foreach (string wmvs in ST_FileList)
			{
				// Here the separator is not removed, so "R:\TV\Show-1.wmv" becomes "\Show-1". The
				// folder paths below are joined to this leading-separator form directly.
				tempJobFile = wmvs.Remove(wmvs.Length - inputExtension.Length, inputExtension.Length);
				tempJobFile= tempJobFile.Remove(0,inputDir.Length);
				AppendTextBox(wmvs);

				if (File.Exists(inputDir + tempJobFile + ".mpg.xml"))
				{
					GetXmlData(ref Creator, ref TVEpisode, inputDir, tempJobFile);
				}
				else
				{
					// Without job xml the show name is the text before the first dash, for example
					// "\Show-1" gives "Show". The episode stays empty.
					Creator = tempJobFile.Remove(0, 1);
					Creator = Creator.Remove(Creator.IndexOf("-"), Creator.Length - Creator.IndexOf("-"));
					TVEpisode = null;
				}
				if (sortShow.Checked)
				{
					shortName = tempJobFile.Remove(0,1);
					shortName = shortName.Remove(shortName.IndexOf("-"), shortName.Length - shortName.IndexOf("-"));
					// Example: with odir "L:" the video goes to "L:\Show\Show-1.wmv". The date
					// branch uses "L:\<date>" instead.
					saveTVDir = odir + "\\" + shortName;
					new_file_wmv = saveTVDir + tempJobFile + inputExtension;
					if (File.Exists(inputDir + "\\" + tempJobFile + inputExtension))
					{
						Directory.CreateDirectory(saveTVDir);
					}
				}
				else
				{
					saveTVDir = odir + "\\" + ST_DateToday;
					new_file_wmv = saveTVDir + tempJobFile + inputExtension;
					if (File.Exists(inputDir + "\\" + tempJobFile + inputExtension))
					{
						Directory.CreateDirectory(saveTVDir);
					}
				}
				// A video is moved only if no file of the same name is already at the destination.
				// Otherwise it stays in the input folder.
				if (File.Exists(idir + tempJobFile + inputExtension) && 
					(!File.Exists(new_file_wmv)))
				{
					// The page starts as a copy of the embedS.txt template and is completed with
					// the player tags appended below. It is named after the video and sits beside
					// it.
					string ST_ShortWmvName = tempJobFile + ".html";
					File.Move(idir + tempJobFile + inputExtension, new_file_wmv);
					File.Copy(ProgramFilesPath + @"embedS.txt", saveTVDir + ST_ShortWmvName);
					shortName = tempJobFile.Remove(0,1);
					using (StreamWriter sw = File.AppendText(saveTVDir + ST_ShortWmvName))
					{
						sw.WriteLine("<param name=\"FileName\" value=\"" + shortName + ".wmv\">");
						// The player's name attribute shows "Creator - Episode". With no job xml
						// this is "Show - ".
						sw.WriteLine("<embed type=\"application/x-mplayer2\" pluginspage=\"http://www.microsoft.com/Windows/MediaPlayer/\" src=\"" +
							shortName + ".wmv\" name=\"" + Creator + " - " + TVEpisode + "\" width=\"480\" height=\"360\" AutoStart=\"true\"" +
							"ShowDisplayr=\"true\" showControls=\"true\"^></embed>");
						sw.WriteLine("</object>");
						sw.WriteLine("</body>");
						sw.WriteLine("</html>");
					}
				}
			}

			ST_FileList.Clear();

			scanPattern = "-?.html";
			inputExtension = ".html";

			inputDir = odir;
			// When nothing was encoded this pass, no indexes are rebuilt and no files are cleaned
			// up.
			if (bProcessed == true)
			{
				// Only the immediate subfolders of the output folder get an index.html, and each
				// one is rebuilt from scratch.
				string[] dirs = Directory.GetDirectories(inputDir);
				AppendTextBox("Building index.html files...");

				//
				//Get Date Directories
				//
				foreach (string dir in dirs)
				{
					if (File.Exists(dir + "\\index.html"))
					{
						File.Delete(dir + "\\index.html");
					}
					// The scan is recursive, and the list is cleared after each folder so that
					// folders do not mix.
					GetFiles(ref ST_FileList, dir, "*" + scanPattern, 0);
					if (ST_FileList.Count > 0)
					{
						// The template is copied only when the folder has pages, so folders
						// without pages are left with no index.html.
						File.Copy(ProgramFilesPath + @"TVIndexS.txt", dir + @"\index.html");
						foreach (string htmlPage in ST_FileList)
						{
							string htmlFileName = htmlPage.Remove(htmlPage.Length -inputExtension.Length, inputExtension.Length);
							// LastIndexOf keeps the separator, so tempJobFile has the same
							// leading-separator form used above.
							tempJobFile = htmlFileName.Remove(0, htmlFileName.LastIndexOf(Path.DirectorySeparatorChar));
							// This is the folder of the page itself, so a page nested deeper is
							// linked from an index.html in its own folder.
							saveTVDir = htmlPage.Remove(htmlPage.LastIndexOf(Path.DirectorySeparatorChar), htmlPage.Length - htmlPage.LastIndexOf(Path.DirectorySeparatorChar));
							if (File.Exists(idir + tempJobFile + ".mpg.xml"))
							{
								GetXmlData(ref Creator, ref TVEpisode, idir, tempJobFile);
							}
							else
							{
								Creator = tempJobFile.Remove(0, 1);
								Creator = Creator.Remove(Creator.IndexOf("-"), Creator.Length - Creator.IndexOf("-"));
								TVEpisode = null;
							}
							using (StreamWriter sw = File.AppendText(saveTVDir + @"\index.html"))
							{
								// The link is relative, for example "Show-1.html" with the text
								// "Show - Episode".
								sw.WriteLine("<a href=\"" + tempJobFile.Remove(0, 1) + ".html\">" + Creator + " - " + TVEpisode + @"</a><br>");
							}
						}
						// The closing tags are written once, after all links in the folder.
						using (StreamWriter sw = File.AppendText(dir + @"\index.html"))
						{
							sw.WriteLine("</body>");
							sw.WriteLine("</html>");
						}
					}
					ST_FileList.Clear();
				}

				//
				//Create Creator/Media page
				//
				File.Delete(odir + @"\shows_index.html");
				File.Copy(ProgramFilesPath + @"indexS.txt", odir + @"\shows_index.html");

				scanPattern = "-?.html";
				inputExtension = ".html";
				AppendTextBox("Now creating new shows_index.html file...");
				foreach (string dir in dirs)
				{
					// Example: "L:\Show" becomes "\Show", which is used as both the link target
					// prefix and the label.
					string shortDir = dir.Remove(0, odir.Length);
					// Folders ending in "_vti_cnf", and any folder left without an index.html, are
					// not listed.
					if (File.Exists(dir + @"\index.html") && (!shortDir.EndsWith("_vti_cnf")))
					{
						using (StreamWriter sw = File.AppendText(odir + @"\shows_index.html"))
						{
							sw.WriteLine("<a href=\"" + shortDir + "/index.html\">" + shortDir + @" - Show Listings</a><br>");
							GetFiles(ref ST_FileList, dir, "*" + scanPattern, 0);
							foreach (string htmlPage in ST_FileList)
							{
								string htmlFileName = htmlPage.Remove(htmlPage.Length -inputExtension.Length, inputExtension.Length);
								tempJobFile = htmlFileName.Remove(0, htmlFileName.LastIndexOf(Path.DirectorySeparatorChar));
								// shortDir is reused here as the page's folder path, so pages
								// inside "_vti_cnf" folders are skipped.
								shortDir = htmlFileName.Remove(htmlFileName.Length - tempJobFile.Length, tempJobFile.Length);
								if (!shortDir.EndsWith("_vti_cnf"))
								{
									if (File.Exists(idir + tempJobFile + ".mpg.xml"))
									{
										GetXmlData(ref Creator, ref TVEpisode, idir, tempJobFile);
										sw.WriteLine("<i>" + Creator + " - " + TVEpisode + @"</i><br>");
									}
									else
									{
										Creator = tempJobFile.Remove(0, 1);
										// This fallback drops the last two characters instead of
										// cutting at the first dash. For example, "\My-Show-1"
										// gives "My-Show" here, but "My" in the per-folder index.
										Creator = Creator.Remove(Creator.Length - 2, 2);
										TVEpisode = null;
										sw.WriteLine("<i>" + Creator + @"</i><br>");
									}
								}
							}
							ST_FileList.Clear();
						}
					}
				}
				using (StreamWriter sw = File.AppendText(odir + @"\shows_index.html"))
				{
					sw.WriteLine("</body>");
					sw.WriteLine("</html>");
				}

				//
				//Remove included video-created xml files after compression
				//
				if (this.compressionTrigger.Checked == true)
				{
					// Job xml files are deleted only after all pages have been written, because
					// those pages read show titles from them. Jobs not encoded yet keep theirs.
					scanPattern = ".mpg.xml";
					GetFiles(ref ST_FileList, cdir, "*" + scanPattern, 0);
					foreach (string jobFile in ST_FileList)
					{
						// Only jobs found in the log or encoded in this pass lose their xml. Other
						// jobs keep theirs for a later pass.
						if (doneJobs.Contains(jobFile))
							File.Delete(jobFile);
					}
					ST_FileList.Clear();
				}

				//Remove trimmed files if trim was performed
				if (this.videoReDo.Checked == true)
				{
					scanPattern = "-Trimmed.mpg";
					GetFiles(ref ST_FileList, idir, "*" + scanPattern, 0);
					// Every "-Trimmed.mpg" under the input folder is deleted, including trimmed
					// files from earlier passes.
					foreach (string trimmedFile in ST_FileList)
					{
						File.Delete(trimmedFile);
					}
					ST_FileList.Clear();
				}
			}
			// Re-enabling the timer here restarts the five-minute wait from the end of this pass.
			if (useTimer.Checked)
			{
				if (bProcessed == false)
				{
					AppendTextBox("No files processed.");
				}
				AppendTextBox("Loop completed...waiting 5 minutes");
				timer1.Enabled = true;
			}
			else
			{
				AppendTextBox("Done!");
			}
		}
		/// <summary>
		/// Appends to files the paths of all files matching searchPattern in sourceDir, then
		/// recurses into its subfolders. Files of a folder are listed before those of its
		/// subfolders.
		/// </summary>
		private void GetFiles(ref ArrayList files, string sourceDir, string searchPattern, int recursionLevel)
		{
			// The top call passes level 0, so folders from depth 0 through 30 are scanned, which
			// is 31 levels.
			const int maxRecursion = 30;

			if (recursionLevel <= maxRecursion)
			{
				string[] fileNames = Directory.GetFiles(sourceDir, searchPattern);
				foreach (string item in fileNames)
				{
					files.Add(item);
				}

				// Next, recurse for each directory, but only if we're not at an excluded directory.
				string[] subDirs = Directory.GetDirectories(sourceDir);
				foreach (string dir in subDirs)
				{
					FileAttributes attr = File.GetAttributes(dir);
					// Junctions and other reparse points are not followed, which prevents scanning
					// in a loop through linked folders.
					if ((attr & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint)
					{
						GetFiles(ref files, dir, searchPattern, recursionLevel + 1);
					}
				}
			}
		}

		/// <summary>
		/// Saves only the five check-box flags. The folder paths and the firstRun value are not
		/// written here.
		/// </summary>
		private void btnSaveSettings_Click(object sender, System.EventArgs e)
		{
			//
			//Save current settings
			//
			// Flags are stored as "True"/"False" strings, which is the form GetSettings parses
			// back with Convert.ToBoolean.
			using(RegistryKey regSoft = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regSub = regSoft.CreateSubKey("SageEncode"))
			{
				regSub.SetValue("useTrigger", System.Convert.ToString(compressionTrigger.Checked));
				regSub.SetValue("sortShow", System.Convert.ToString(sortShow.Checked));
				regSub.SetValue("videoRedo", System.Convert.ToString(videoReDo.Checked));
				regSub.SetValue("autoStart", System.Convert.ToString(autoRun.Checked));
				regSub.SetValue("useTimer", System.Convert.ToString(useTimer.Checked));
			}


		}
		/// <summary>
		/// Example: "inDir = R:\TV ; path" becomes " R:\TV ; path" after the '=' is removed.
		/// Removing from one character before ';' to the end leaves " R:\TV", and trimming gives
		/// "R:\TV". The value must be followed by a space before ';'.
		/// </summary>
		private void ReadCustomLine(StreamReader sr, ref string iniData)
		{
			iniData = sr.ReadLine();
			//
			//Remove '=' and anything to the left of it
			//
			iniData = iniData.Remove(0, iniData.IndexOf("=") + 1);

			//
			//Remove comments to the right of line
			//
			iniData = iniData.Remove( iniData.IndexOf(";")- 1 , iniData.Length - iniData.IndexOf(";") + 1);

			//
			//Remove any space to the right of information
			//
			iniData = iniData.Trim();
		}
		/// <summary>
		/// Missing values fall back to defaults: sort by show on, every other flag off.
		/// CreateSubKey opens the key, or creates it when it does not exist.
		/// </summary>
		private void GetSettings(ref bool firstRun)
		{
			using(RegistryKey regSoft = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regSub = regSoft.CreateSubKey("SageEncode"))
			{
				compressionTrigger.Checked = System.Convert.ToBoolean(regSub.GetValue("useTrigger", System.Convert.ToString(false)));
				sortShow.Checked = System.Convert.ToBoolean(regSub.GetValue("sortShow", System.Convert.ToString(true)));
				videoReDo.Checked = System.Convert.ToBoolean(regSub.GetValue("videoRedo", System.Convert.ToString(false)));
				autoRun.Checked = System.Convert.ToBoolean(regSub.GetValue("autoStart", System.Convert.ToString(false)));
				useTimer.Checked = System.Convert.ToBoolean(regSub.GetValue("useTimer", System.Convert.ToString(false)));
				// An absent firstRun value counts as a first run.
				firstRun = System.Convert.ToBoolean(regSub.GetValue("firstRun", System.Convert.ToString(true)));
			}
		}
		/// <summary>
		/// The defaults are used when the registry holds no value. Every path is returned without a
		/// trailing separator.
		/// </summary>
		private void GetFileDirs(ref string idir, ref string odir, ref string cdir, ref string log, ref string outExt)
		{
			using(RegistryKey regSoft = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regSub = regSoft.CreateSubKey("SageEncode"))
			{
				idir = Convert.ToString(regSub.GetValue("inDir", "R:\\TV"));
				odir = Convert.ToString(regSub.GetValue("outDir", "L:"));
				log = Convert.ToString(regSub.GetValue("logDir", "L:"));
				cdir = Convert.ToString(regSub.GetValue("jobDir", "R:\\TV\\jobs"));
				outExt = Convert.ToString(regSub.GetValue("outExt", "wmv"));
			}
		}
		/// <summary>
		/// Reads the first two children of an Airing root, in this exact order: Title, then
		/// Episode. The filename keeps its leading separator, so directory + filename forms the
		/// full path.
		/// </summary>
		private void GetXmlData(ref string showTitle, ref string Episode, string directory, string filename)
		{
			XmlTextReader reader = new XmlTextReader(directory + filename + ".mpg.xml");
			// A null resolver keeps the reader from fetching external DTDs or entities that the
			// job file refers to.
			reader.XmlResolver = null;
			reader.Read();
			reader.ReadStartElement("Airing");
			reader.ReadStartElement("Title");
			showTitle = reader.ReadString();
			reader.ReadEndElement(); //Title
			reader.ReadStartElement("Episode");
			Episode = reader.ReadString();
			reader.ReadEndElement(); //Episode
			reader.Close();
		}

		/// <summary>
		/// Rewrites the whole log text and moves the caret to the end, so the box always shows the
		/// latest line.
		/// </summary>
		private void AppendTextBox(string text)
		{
			this.editFiles.Text = this.editFiles.Text + text + Environment.NewLine;
			//Scroll to end of textbox
			this.editFiles.SelectionStart = this.editFiles.Text.Length;
			this.editFiles.ScrollToCaret();
		}
		/// <summary>
		/// 300000 ms is five minutes.
		/// </summary>
		private void InitializeTimer()
		{
			//Set timer
			timer1.Interval = 300000; //5 min
		}

		/// <summary>
		/// Each tick writes a time-stamped line, then runs a pass. That pass disables the timer
		/// until it finishes.
		/// </summary>
		private void timer1_Tick_1(object sender, System.EventArgs e)
		{
			this.editFiles.Text = this.editFiles.Text + System.DateTime.Now + ": Starting loop..." + Environment.NewLine;
			RunProgram();
		}

		/// <summary>
		/// The About form is modeless, so each click opens a new window.
		/// </summary>
		private void btn_About_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Form fmAbout = new About();
			fmAbout.Show();
		}

		private void btn_Exit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Minimizing hides the window, so only the tray icon remains. Double-clicking the icon
		/// restores it.
		/// </summary>
		private void wme_Resize(object sender, System.EventArgs e)
		{
			if (FormWindowState.Minimized == this.WindowState)
			{
				this.Hide();
			}
		}

		private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
		{
			// Under Mono, showing the window raises Resize while it is still minimized, and
			// wme_Resize would hide it again, so it is left out until the window is restored.
			this.Resize -= new System.EventHandler(this.wme_Resize);
			this.Show();
			this.WindowState = FormWindowState.Normal;
			this.Resize += new System.EventHandler(this.wme_Resize);
		}

		private void btn_QuickHelp_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Form fmHelp = new QuickHelp();
			fmHelp.Show();
		}

		/// <summary>
		/// Setup is modal. Once it closes, the flags are reloaded and Start and auto run are
		/// enabled when firstRun is now false.
		/// </summary>
		private void btn_Setup_Click(object sender, System.EventArgs e)
		{
			bool firstRun = true;
			//
			//Offer setup options, then reload settings on exit
			//
			Form setupForm = new Setup();
			setupForm.ShowDialog();

			// Reloading resets the check boxes to their saved values, so any check-box changes
			// that were not saved are lost.
			GetSettings(ref firstRun);

			if (firstRun == false)
			{
				//Turn on btnStart and autoRuyn options
				btnStart.Enabled = true;
				autoRun.Enabled = true;
			}
		}
	}
}
