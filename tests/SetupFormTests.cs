/*
 * Drives SetupForm as Main creates it, with LocalApplicationData (XDG_DATA_HOME under Mono) pointed
 * at a fresh temporary folder for each test, and the stand-in browser from stubs/ placed in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZalvoBex.Tests
{
    public class SetupFormTests : IDisposable
    {
        private const string ChromePath = "Google/Chrome/Application/chrome.exe";
        private readonly string localApp = Path.Combine(Path.GetTempPath(), "zalvobex_" + Guid.NewGuid().ToString("N"));

        public SetupFormTests()
        {
            Directory.CreateDirectory(localApp);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", localApp);
        }

        public void Dispose()
        {
            Directory.Delete(localApp, true);
        }

        private static SetupForm Start()
        {
            var form = new SetupForm();
            form.Show();
            return form;
        }

        private static T Field<T>(SetupForm form, string name)
        {
            return (T)typeof(SetupForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private string PlaceBrowser(string relativePath)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs/browser")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            string path = Path.Combine(localApp, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(Path.Combine(dir, "stubs/browser"), path);
            return path;
        }

        // Clicks Install and closes each message box that the click opens; returns their captions.
        private static string ClickInstall(SetupForm form)
        {
            var captions = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                if (box == null) return;
                captions.Add(box.Text);
                box.Close();
            };
            timer.Start();
            Field<Button>(form, "btnInstall").PerformClick();
            timer.Stop();
            return string.Join(", ", captions);
        }

        [Fact]
        public void Start_ShowsMainPanelWithFiveBrowsersAndInstallButton()
        {
            using (SetupForm form = Start())
            {
                Assert.True(Field<Panel>(form, "pnlMain").Visible);
                Assert.False(Field<Panel>(form, "pnlIntro").Visible);
                Assert.Equal(5, Field<ComboBox>(form, "cbBrowsers").Items.Count);
                Assert.True(Field<Button>(form, "btnInstall").Visible);
            }
        }

        [Fact]
        public void DetectBrowsers_MarksPlacedBrowsersReadyAndSelectsTheFirstOfThem()
        {
            using (SetupForm form = Start())
            {
                ComboBox list = Field<ComboBox>(form, "cbBrowsers");
                Assert.All(list.Items.Cast<object>(), item => Assert.Matches("^✗ .+ \\(Not Detected\\)$", item.ToString()));
                Assert.Equal(0, list.SelectedIndex);
            }

            PlaceBrowser(ChromePath);
            PlaceBrowser("Vivaldi/Application/vivaldi.exe");
            using (SetupForm form = Start())
            {
                ComboBox list = Field<ComboBox>(form, "cbBrowsers");
                Assert.Equal("✓ Google Chrome (Ready)", list.Items[1].ToString());
                Assert.Equal("✓ Vivaldi (Ready)", list.Items[4].ToString());
                Assert.Equal(1, list.SelectedIndex);
            }
        }

        [Fact]
        public void Install_ExtractsPackageWritesIconLaunchesBrowserAndShowsSuccess()
        {
            string browser = PlaceBrowser(ChromePath);
            string installDir = Path.Combine(localApp, "ZalvoBex/extension");
            Directory.CreateDirectory(installDir);
            File.WriteAllText(Path.Combine(installDir, "stray.txt"), "left by an earlier install");
            string log = Path.Combine(Path.GetDirectoryName(browser), "starts.log");

            using (SetupForm form = Start())
            {
                Assert.Equal("", ClickInstall(form));
                Assert.False(Field<Panel>(form, "pnlMain").Visible);
                Assert.True(Field<Panel>(form, "pnlIntro").Visible);
            }

            Assert.Contains("\"manifest_version\": 3", File.ReadAllText(Path.Combine(installDir, "manifest.json")));
            Assert.True(File.Exists(Path.Combine(installDir, "alridor.ico")));
            Assert.False(File.Exists(Path.Combine(installDir, "stray.txt")));
            for (int i = 0; i < 50 && !File.Exists(log); i++) Thread.Sleep(100);
            Assert.Equal(new[] { "--load-extension=" + Path.Combine(localApp, @"ZalvoBex\extension") + " --no-first-run https://web.whatsapp.com https://connect.alridor.example" },
                File.ReadAllLines(log));
        }

        [Fact]
        public void Install_WithoutBrowserWarnsAndCreatesNothing_AndAFailedLaunchShowsTheErrorAndAllowsAnotherTry()
        {
            using (SetupForm form = Start())
            {
                Assert.Equal("Browser Required", ClickInstall(form));
                Assert.False(Directory.Exists(Path.Combine(localApp, "ZalvoBex")));
                Assert.True(Field<Panel>(form, "pnlMain").Visible);
            }

            string unstartable = PlaceBrowser(ChromePath);
            File.Delete(unstartable);
            File.WriteAllText(unstartable, "not a program");
            using (SetupForm form = Start())
            {
                Assert.Equal("Setup", ClickInstall(form));
                Assert.True(Field<Panel>(form, "pnlMain").Visible);
                Assert.False(Field<Panel>(form, "pnlIntro").Visible);
                Assert.True(Field<Button>(form, "btnInstall").Enabled);
            }
        }
    }
}
