/*
 * Checks the main window against the registry: a first start with nothing stored, Setup closed
 * with or without OK, Save Settings, the Help menu and the tray icon. The Setup dialog is driven
 * from an Application.Idle handler, so the test can act while the dialog's modal loop runs. Window
 * state changes are awaited by pumping events, because they take effect later.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WME.Tests
{
	public class WindowTests : WmeTest
	{
		[Fact]
		public void FirstStartAsksForSetup()
		{
			// No SetupDone here, so firstRun is missing and the window treats this as a first
			// start.
			wme form = Open();

			Assert.False(Field<Button>(form, "btnStart").Enabled);
			Assert.False(Field<CheckBox>(form, "autoRun").Enabled);
			Assert.Contains("Please setup your directories in the Setup menu", Text(form));
		}

		[Fact]
		public void SetupOkStoresEverythingAndEndsFirstRun()
		{
			wme form = Open();
			InSetup(form, delegate(Setup setup)
			{
				// Trailing "/" here and "\\" on jobDir check that OK trims both separators before
				// storing.
				Field<TextBox>(setup, "inDir").Text = inDir + "/";
				Field<TextBox>(setup, "outDir").Text = outDir;
				Field<TextBox>(setup, "logDir").Text = logDir;
				Field<TextBox>(setup, "jobDir").Text = jobDir + "\\";
				Field<TextBox>(setup, "outExt").Text = "asf";
				Field<TextBox>(setup, "encoderDir").Text = root;
				Click(setup, "btnOK");
			});

			Assert.Equal(inDir, GetValue("inDir"));
			Assert.Equal(outDir, GetValue("outDir"));
			Assert.Equal(logDir, GetValue("logDir"));
			Assert.Equal(jobDir, GetValue("jobDir"));
			Assert.Equal("asf", GetValue("outExt"));
			Assert.Equal(root, GetValue("encoderDir"));
			Assert.Equal("False", GetValue("firstRun"));
			Assert.True(Field<Button>(form, "btnStart").Enabled);
			Assert.True(Field<CheckBox>(form, "autoRun").Enabled);
		}

		[Fact]
		public void SetupClosedWithoutOkStaysFirstRun()
		{
			wme form = Open();
			InSetup(form, delegate(Setup setup)
			{
				// With nothing stored, the box shows the built-in default.
				Assert.Equal("R:\\TV", Field<TextBox>(setup, "inDir").Text);
				setup.Close();
			});

			// Null means the value was never written, so nothing was saved.
			Assert.Null(GetValue("inDir"));
			Assert.Null(GetValue("firstRun"));
			Assert.False(Field<Button>(form, "btnStart").Enabled);
			Assert.False(Field<CheckBox>(form, "autoRun").Enabled);
		}

		[Fact]
		public void SaveSettingsStoresTheOptionsForTheNextStart()
		{
			wme form = Open();
			Field<CheckBox>(form, "compressionTrigger").Checked = true;
			Field<CheckBox>(form, "sortShow").Checked = false;
			Field<CheckBox>(form, "videoReDo").Checked = true;
			Field<CheckBox>(form, "autoRun").Checked = true;
			Field<CheckBox>(form, "useTimer").Checked = true;
			Click(form, "btnSaveSettings");

			Assert.Equal("True", GetValue("useTrigger"));
			Assert.Equal("False", GetValue("sortShow"));
			// A second window reads the saved options in its constructor, which proves they
			// persist across starts.
			wme next = new wme();
			Assert.True(Field<CheckBox>(next, "compressionTrigger").Checked);
			Assert.False(Field<CheckBox>(next, "sortShow").Checked);
			Assert.True(Field<CheckBox>(next, "videoReDo").Checked);
			Assert.True(Field<CheckBox>(next, "autoRun").Checked);
			Assert.True(Field<CheckBox>(next, "useTimer").Checked);
		}

		[Fact]
		public void HelpMenuOpensQuickHelpAndAbout()
		{
			wme form = Open();
			Field<MenuItem>(form, "btn_QuickHelp").PerformClick();
			Field<MenuItem>(form, "btn_About").PerformClick();

			Assert.True(IsOpen(typeof(QuickHelp)));
			Assert.True(IsOpen(typeof(About)));
		}

		[Fact]
		public void TrayIconBringsBackTheMinimizedWindowAndExitClosesIt()
		{
			wme form = Open();
			form.WindowState = FormWindowState.Minimized;
			// Minimizing hides the window, but only once the minimize is handled, so the test
			// waits for it.
			WaitFor(delegate { return !form.Visible; });

			NotifyIcon icon = Field<NotifyIcon>(form, "notifyIcon1");
			// OnDoubleClick is protected, so reflection raises the tray icon's double-click as a
			// user would.
			typeof(NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(icon, new object[] { EventArgs.Empty });
			WaitFor(delegate { return form.WindowState == FormWindowState.Normal; });
			Assert.True(form.Visible);

			Click(form, "btn_Exit");
			Assert.True(form.IsDisposed);
		}

		/// <summary>
		/// The window manager answers a change of window state later, so events are handled until
		/// the condition holds, for two seconds at the most.
		/// </summary>
		private static void WaitFor(Func<bool> condition)
		{
			// Forty tries of 50 ms each give the two seconds.
			for (int i = 0; i < 40 && !condition(); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
			// Checked once more after the loop, so a timeout fails the test instead of passing
			// silently.
			Assert.True(condition());
		}

		private static bool IsOpen(Type type)
		{
			foreach (Form open in Application.OpenForms)
			{
				if (open.GetType() == type)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clicks the Setup menu and acts on the Setup window once its modal loop runs.
		/// </summary>
		private static void InSetup(wme form, Action<Setup> act)
		{
			// Declared before it is assigned so that the anonymous method can name itself when it
			// unsubscribes.
			EventHandler idle = null;
			idle = delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					if (open is Setup)
					{
						// Removed before acting, because Idle fires again while the dialog stays
						// open and act must run only once.
						Application.Idle -= idle;
						act((Setup)open);
						return;
					}
				}
			};
			Application.Idle += idle;
			// The Setup dialog is modal, so this call returns only after the dialog closes, and
			// act runs inside that loop.
			Field<MenuItem>(form, "btn_Setup").PerformClick();
		}
	}
}
