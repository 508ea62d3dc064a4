/*
 * Drives whole passes through the main window by clicking its buttons, then checks the files it
 * leaves behind. These are the lines of wmelog.txt, the outputs and pages under the output folder,
 * and what remains in the input and job folders. Each recording is an .mpg holding its own name
 * plus an empty .Vprj. Comparing an output's content with that name shows which recording it came
 * from.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WME.Tests
{
	/// <summary>
	/// Passes run with Setup done, on folders of this machine, through the script-host stand-in.
	/// </summary>
	public class PassTests : WmeTest
	{
		public PassTests()
		{
			// Stored before any window is built, so the window opens with Start enabled instead of
			// asking for Setup.
			SetupDone();
		}

		private void Recording(string name)
		{
			File.WriteAllText(Path.Combine(inDir, name + ".mpg"), name);
			File.WriteAllText(Path.Combine(inDir, name + ".Vprj"), "");
		}

		private string Out(string path)
		{
			return File.ReadAllText(Path.Combine(outDir, path));
		}

		private string[] Logged()
		{
			// Sorted so that comparisons do not depend on the order in which a pass wrote the
			// lines.
			string[] lines = File.ReadAllLines(Path.Combine(logDir, "wmelog.txt"));
			Array.Sort(lines);
			return lines;
		}

		[Fact]
		public void PassEncodesFilesAndIndexesEachRecording()
		{
			Recording("News-A");
			Recording("Film-B");
			// Only News-A gets title and episode metadata. The assertions expect Film-B to be
			// indexed as "Film - ", with the part of its name before the dash and an empty
			// episode.
			File.WriteAllText(Path.Combine(inDir, "News-A.mpg.xml"), "<Airing><Title>Evening News</Title><Episode>Storm</Episode></Airing>");
			wme form = Open();
			Click(form, "btnStart");

			Assert.Equal(new string[] { "Film-B.wmv", "News-A.wmv" }, Logged());
			Assert.Equal("News-A", Out("News/News-A.wmv"));
			Assert.Equal("Film-B", Out("Film/Film-B.wmv"));
			Assert.False(File.Exists(Path.Combine(inDir, "News-A.wmv")));
			string page = Out("News/News-A.html");
			Assert.Contains("<param name=\"FileName\" value=\"News-A.wmv\">", page);
			Assert.Contains("name=\"Evening News - Storm\"", page);
			// Carriage returns are removed first, so the ending matches whether the page was
			// written with \r\n or \n.
			Assert.EndsWith("</object>\n</body>\n</html>\n", page.Replace("\r", ""));
			Assert.Contains("<a href=\"News-A.html\">Evening News - Storm</a><br>", Out("News/index.html"));
			Assert.Contains("<a href=\"Film-B.html\">Film - </a><br>", Out("Film/index.html"));
			string shows = Out("shows_index.html");
			Assert.Contains("/News/index.html\">/News - Show Listings</a><br>", shows);
			Assert.Contains("<i>Evening News - Storm</i><br>", shows);
			Assert.Contains("<i>Film</i><br>", shows);
			Assert.EndsWith("</body>\n</html>\n", shows.Replace("\r", ""));
			Assert.EndsWith("Done!" + Environment.NewLine, Text(form));
		}

		[Fact]
		public void SecondPassSkipsLoggedJobsAndJobsWithoutRecording()
		{
			Recording("News-A");
			wme form = Open();
			Click(form, "btnStart");
			// Gone-C has a .Vprj but no .mpg. The second pass must neither log nor encode it, and
			// must not encode News-A again, because it is already logged.
			File.WriteAllText(Path.Combine(inDir, "Gone-C.Vprj"), "");
			Click(form, "btnStart");

			Assert.Equal(new string[] { "News-A.wmv" }, Logged());
			Assert.False(File.Exists(Path.Combine(inDir, "News-A.wmv")));
			Assert.False(File.Exists(Path.Combine(inDir, "Gone-C.wmv")));
		}

		[Fact]
		public void JobWhoseEncoderWritesNoOutputIsNotLoggedAndIsRetried()
		{
			Recording("News-A");
			// A folder with the output's name stops a file of that name from being created. The
			// first pass therefore must leave the job unlogged, and once the folder is gone the
			// next pass encodes it.
			Directory.CreateDirectory(Path.Combine(inDir, "News-A.wmv"));
			wme form = Open();
			Click(form, "btnStart");
			Assert.Empty(Logged());

			Directory.Delete(Path.Combine(inDir, "News-A.wmv"), true);
			Click(form, "btnStart");
			Assert.Equal(new string[] { "News-A.wmv" }, Logged());
			Assert.Equal("News-A", Out("News/News-A.wmv"));
		}

		[Fact]
		public void WithoutSortByShowOutputsGoIntoTodaysFolder()
		{
			Recording("News-A");
			wme form = Open();
			Field<CheckBox>(form, "sortShow").Checked = false;
			Click(form, "btnStart");

			// The folder name is the month, the day and the four-digit year, with no separators.
			string today = DateTime.Now.ToString("MMddyyyy");
			Assert.Equal("News-A", Out(today + "/News-A.wmv"));
			Assert.Contains("<a href=\"News-A.html\">News - </a><br>", Out(today + "/index.html"));
		}

		[Fact]
		public void JobFileTriggerTakesJobsFromTheJobFolderAndDeletesThem()
		{
			File.WriteAllText(Path.Combine(inDir, "News-A.mpg"), "News-A");
			File.WriteAllText(Path.Combine(inDir, "Film-B.Vprj"), "");
			// Only job files count here. Film-B has a recording but no job file, and Late-C has a
			// job file but no recording, so only News-A is encoded. Its job file is deleted, and
			// Late-C's is kept.
			File.WriteAllText(Path.Combine(jobDir, "News-A.mpg.xml"), "<Airing><Title>Evening News</Title><Episode>Storm</Episode></Airing>");
			File.WriteAllText(Path.Combine(jobDir, "Late-C.mpg.xml"), "<Airing><Title>Late Show</Title><Episode>One</Episode></Airing>");
			wme form = Open();
			Field<CheckBox>(form, "compressionTrigger").Checked = true;
			Click(form, "btnStart");

			Assert.Equal(new string[] { "News-A.wmv" }, Logged());
			Assert.Equal("News-A", Out("News/News-A.wmv"));
			Assert.False(File.Exists(Path.Combine(jobDir, "News-A.mpg.xml")));
			Assert.True(File.Exists(Path.Combine(jobDir, "Late-C.mpg.xml")));
		}

		[Fact]
		public void VideoReDoTrimsBeforeEncodingAndDeletesTheTrimmedFile()
		{
			Recording("News-A");
			wme form = Open();
			Field<CheckBox>(form, "videoReDo").Checked = true;
			Click(form, "btnStart");

			Assert.Contains("Trimming file...", Text(form));
			Assert.Equal("News-A", Out("News/News-A.wmv"));
			Assert.False(File.Exists(Path.Combine(inDir, "News-A-Trimmed.mpg")));
		}

		[Fact]
		public void IntervalsRunOnEachTickUntilStop()
		{
			Recording("News-A");
			wme form = Open();
			Field<CheckBox>(form, "useTimer").Checked = true;
			Click(form, "btnStart");

			Timer timer = Field<Timer>(form, "timer1");
			Assert.Equal("Stop", Field<Button>(form, "btnStart").Text);
			Assert.True(timer.Enabled);
			Assert.EndsWith("Loop completed...waiting 5 minutes" + Environment.NewLine, Text(form));

			Recording("Film-B");
			// Invokes the timer's protected OnTick by reflection to fire one tick at once instead
			// of waiting five minutes.
			typeof(Timer).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timer, new object[] { EventArgs.Empty });
			Assert.Equal("Film-B", Out("Film/Film-B.wmv"));
			Assert.True(timer.Enabled);

			// The same button, now labelled Stop, ends the runs and turns the timer off.
			Click(form, "btnStart");
			Assert.Equal("Start", Field<Button>(form, "btnStart").Text);
			Assert.False(timer.Enabled);
			Assert.EndsWith("Done!" + Environment.NewLine, Text(form));
		}

		[Fact]
		public void AutoRunOnStartRunsAPassAtOnce()
		{
			Recording("News-A");
			// Set before the window is constructed and never shown, so the test proves that the
			// auto run happens during construction.
			SetValue("autoStart", "True");
			wme form = new wme();

			Assert.Contains("Running in Auto Run mode...", Text(form));
			Assert.Equal("News-A", Out("News/News-A.wmv"));
		}
	}
}
