/*
 * Base class for the window tests. Its constructor deletes the SageEncode registry key and creates
 * a fresh temporary tree with in, out, log and jobs folders. Dispose disposes every open form,
 * deletes the tree and removes the key again. Helpers read and write registry values and reach the
 * private fields and buttons of forms by reflection. Parallel runs are turned off for the assembly
 * because every test uses the same registry key.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WME.Tests
{
	/// <summary>
	/// Starts each test with no stored settings and new folders, and closes every window after it.
	/// </summary>
	public abstract class WmeTest : IDisposable
	{
		protected string root;
		protected string inDir;
		protected string outDir;
		protected string logDir;
		protected string jobDir;

		protected WmeTest()
		{
			ResetRegistry();
			// A GUID in "N" format is 32 hex digits, which gives each test its own folder.
			root = Path.Combine(Path.GetTempPath(), "wme-" + Guid.NewGuid().ToString("N"));
			inDir = Directory.CreateDirectory(Path.Combine(root, "in")).FullName;
			outDir = Directory.CreateDirectory(Path.Combine(root, "out")).FullName;
			logDir = Directory.CreateDirectory(Path.Combine(root, "log")).FullName;
			jobDir = Directory.CreateDirectory(Path.Combine(root, "jobs")).FullName;
		}

		public void Dispose()
		{
			// Copied first, because disposing a form removes it from OpenForms, and the collection
			// must not change while it is enumerated.
			foreach (Form form in new ArrayList(Application.OpenForms))
			{
				form.Dispose();
			}
			Directory.Delete(root, true);
			ResetRegistry();
		}

		private static void ResetRegistry()
		{
			using (RegistryKey regSoft = Registry.CurrentUser.CreateSubKey("Software"))
			{
				// Passing false means that a missing key raises no exception, so a reset on a
				// clean machine does nothing.
				regSoft.DeleteSubKeyTree("SageEncode", false);
			}
		}

		protected static void SetValue(string name, string value)
		{
			using (RegistryKey regSub = Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("SageEncode"))
			{
				regSub.SetValue(name, value);
			}
		}

		protected static object GetValue(string name)
		{
			using (RegistryKey regSub = Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("SageEncode"))
			{
				return regSub.GetValue(name);
			}
		}

		/// <summary>
		/// Stores what the Setup window's OK stores, with the templates that ship with the program.
		/// </summary>
		protected void SetupDone()
		{
			SetValue("inDir", inDir);
			SetValue("outDir", outDir);
			SetValue("logDir", logDir);
			SetValue("jobDir", jobDir);
			// Points at the Encoder folder beside the test binaries, which holds the templates the
			// program needs.
			SetValue("encoderDir", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Encoder"));
			SetValue("firstRun", "False");
		}

		protected static wme Open()
		{
			wme form = new wme();
			form.Show();
			return form;
		}

		protected static T Field<T>(object form, string name)
		{
			// Only non-public instance fields are searched, because designer controls are private.
			return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		protected static void Click(object form, string button)
		{
			Field<Button>(form, button).PerformClick();
		}

		protected static string Text(wme form)
		{
			return Field<TextBox>(form, "editFiles").Text;
		}
	}
}
