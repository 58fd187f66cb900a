/*
 * A Windows Forms setup window lets the user pick one of five Chromium-based browsers, unpacks a
 * base64-embedded ZIP into a per-user folder, and starts that browser with the folder passed to
 * --load-extension. The constructor decodes the embedded icon and logo, builds a selection panel
 * and a hidden follow-up panel, then probes fixed install paths to fill the browser list. Clicking
 * install checks the choice, replaces the extension folder, writes the icon, tries to make a
 * desktop shortcut through the WScript.Shell COM object, launches the browser, and swaps the
 * selection panel for the follow-up one. Main runs the form on an STA thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Collections.Generic;

namespace ZalvoBex
{
    public partial class SetupForm : Form
    {
        /// <summary>
        /// Filled once by DetectBrowsers in a fixed order (Edge, Chrome, Brave, Opera, Vivaldi),
        /// and each entry is added whether or not it was found, so index i here matches index i in
        /// the combo box.
        /// </summary>
        private List<BrowserInfo> browsers = new List<BrowserInfo>();

        /// <summary>
        /// BuildUI has to run before DetectBrowsers, because DetectBrowsers fills cbBrowsers, which
        /// BuildUI creates; reversing the two calls would use cbBrowsers before it is assigned.
        /// </summary>
        public SetupForm()
        {
            this.Text = "AlriDor Connect - 1-Click Browser Setup";
            Size = new Size(540, 620);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            this.BackColor = Color.FromArgb(248, 250, 252);
            this.Font = new Font("Segoe UI", 9.5f, FontStyle.Regular);

            // Load embedded Icon and Logo images
            try
            {
                // If the embedded data fails to decode or parse as an icon, the exception is
                // swallowed and the form keeps its default icon.
                byte[] iconBytes = Convert.FromBase64String(ICO_DATA);
                using (var ms = new MemoryStream(iconBytes))
                {
                    appIcon = new Icon(ms);
                    this.Icon = appIcon;
                }
            }
            catch { }

            try
            {
                // A failure here is also swallowed; the header paint handler draws the logo only
                // when logoImg is not null.
                byte[] logoBytes = Convert.FromBase64String(LOGO_DATA);
                using (var ms = new MemoryStream(logoBytes))
                {
                    logoImg = Image.FromStream(ms);
                }
            }
            catch { }

            BuildUI();
            DetectBrowsers();
        }

        /// <summary>
        /// Lays out everything with absolute pixel positions: an 84 px header docked to the top,
        /// then the selection panel at y=100, and finally the hidden follow-up panel, so both
        /// panels exist before browser detection runs.
        /// </summary>
        private void BuildUI()
        {
            // Header
            Panel header = new Panel
            {
                Dock = DockStyle.Top,
                Height = 84,
                BackColor = Color.FromArgb(81, 112, 255)
            };
            // The gradient is repainted on every paint and covers the solid BackColor; the logo
            // sits at x=18 with width 56, ending at x=74, which is why the title labels start at
            // x=86 and x=88.
            header.Paint += (s, e) =>
            {
                using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    header.ClientRectangle,
                    Color.FromArgb(81, 112, 255),
                    Color.FromArgb(59, 91, 219),
                    135f))
                {
                    e.Graphics.FillRectangle(brush, header.ClientRectangle);
                }
                if (logoImg != null)
                {
                    e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    e.Graphics.DrawImage(logoImg, new Rectangle(18, 14, 56, 56));
                }
            };

            Label lblTitle = new Label
            {
                Text = "AlriDor Connect",
                Font = new Font("Segoe UI", 16f, FontStyle.Bold),
                ForeColor = Color.White,
                Location = new Point(86, 16),
                AutoSize = true,
                BackColor = Color.Transparent
            };

            Label lblSub = new Label
            {
                Text = "1-Click WhatsApp Web Outreach & Cloud CRM Installer",
                Font = new Font("Segoe UI", 9f, FontStyle.Regular),
                ForeColor = Color.FromArgb(224, 231, 255),
                Location = new Point(88, 46),
                AutoSize = true,
                BackColor = Color.Transparent
            };

            header.Controls.Add(lblTitle);
            header.Controls.Add(lblSub);
            this.Controls.Add(header);

            // pnlMain and pnlIntro cover almost the same area (y=100 and y=95, both 485 px wide),
            // so the code keeps only one of them visible at a time.
            pnlMain = new Panel
            {
                Location = new Point(20, 100),
                Size = new Size(485, 470),
                BackColor = Color.Transparent
            };

            Label lblInstruction = new Label
            {
                Text = "Select your preferred Chromium browser:",
                Font = new Font("Segoe UI", 11f, FontStyle.Bold),
                ForeColor = Color.FromArgb(11, 17, 48),
                Location = new Point(0, 5),
                AutoSize = true
            };
            pnlMain.Controls.Add(lblInstruction);

            Label lblHint = new Label
            {
                Text = "AlriDor Connect installs seamlessly across the top 5 Chromium browsers. Pick where you run WhatsApp Web:",
                Font = new Font("Segoe UI", 9f, FontStyle.Regular),
                ForeColor = Color.FromArgb(100, 116, 139),
                Location = new Point(0, 32),
                Size = new Size(485, 36)
            };
            pnlMain.Controls.Add(lblHint);

            cbBrowsers = new ComboBox
            {
                Location = new Point(0, 75),
                Width = 485,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 11f, FontStyle.Bold),
                BackColor = Color.White,
                ForeColor = Color.FromArgb(11, 17, 48)
            };
            pnlMain.Controls.Add(cbBrowsers);

            Panel card = new Panel
            {
                Location = new Point(0, 125),
                Size = new Size(485, 170),
                BackColor = Color.White
            };
            card.Paint += (s, e) =>
            {
                using (var pen = new Pen(Color.FromArgb(226, 232, 240), 1.5f))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, card.Width - 1, card.Height - 1);
                }
            };

            string[] features = {
                "⚡ Direct Excel & Sheets copy-paste with automatic phone format detection",
                "🌍 Dynamic country recognition with visual flags & manual selector",
                "🔐 Strict CRM authentication synced in real time to connect.alridor.example",
                "🛡\uFE0F Intelligent randomized anti-ban pacing for safe multi-day outreach",
                "🖥\uFE0F Automatic desktop shortcut configured for instant WhatsApp loading"
            };

            // Each label is 26 px tall and y steps by 30, so the five lines start at 12, 42, 72,
            // 102 and 132; the last ends at 158, inside the card's 170 px height.
            int y = 12;
            foreach (string f in features)
            {
                Label fLabel = new Label
                {
                    Text = f,
                    Font = new Font("Segoe UI", 8.8f, FontStyle.Regular),
                    ForeColor = Color.FromArgb(51, 65, 85),
                    Location = new Point(12, y),
                    Size = new Size(460, 26)
                };
                card.Controls.Add(fLabel);
                y += 30;
            }
            pnlMain.Controls.Add(card);

            // These starting texts of lblStatus and btnInstall are changed during install and
            // restored from literal copies in the catch block of BtnInstall_Click, so edits here
            // must be repeated there.
            lblStatus = new Label
            {
                Text = "Ready to install AlriDor Connect.",
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                ForeColor = Color.FromArgb(16, 185, 129),
                Location = new Point(0, 310),
                Size = new Size(485, 20),
                TextAlign = ContentAlignment.MiddleCenter
            };
            pnlMain.Controls.Add(lblStatus);

            btnInstall = new Button
            {
                Text = "⚡ Install & Launch AlriDor Connect",
                Font = new Font("Segoe UI", 11f, FontStyle.Bold),
                BackColor = Color.FromArgb(81, 112, 255),
                ForeColor = Color.White,
                Location = new Point(0, 340),
                Size = new Size(485, 48),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnInstall.FlatAppearance.BorderSize = 0;
            btnInstall.Click += BtnInstall_Click;
            pnlMain.Controls.Add(btnInstall);

            LinkLabel lnkWeb = new LinkLabel
            {
                Text = "🌐 Or open AlriDor Cloud CRM (connect.alridor.example)",
                Font = new Font("Segoe UI", 9f, FontStyle.Regular),
                LinkColor = Color.FromArgb(81, 112, 255),
                Location = new Point(0, 400),
                Size = new Size(485, 20),
                TextAlign = ContentAlignment.MiddleCenter
            };
            // Shell execute hands the address to the system's default browser, which need not be
            // the browser chosen in the combo box.
            lnkWeb.LinkClicked += (s, e) =>
            {
                Process.Start(new ProcessStartInfo("https://connect.alridor.example") { UseShellExecute = true });
            };
            pnlMain.Controls.Add(lnkWeb);

            this.Controls.Add(pnlMain);
            BuildIntroPanel();
        }

        private void BuildIntroPanel()
        {
            // Created hidden; BtnInstall_Click shows it only after the browser has been started
            // without an exception.
            pnlIntro = new Panel
            {
                Location = new Point(20, 95),
                Size = new Size(485, 480),
                BackColor = Color.Transparent,
                Visible = false
            };

            Label lblTitle = new Label
            {
                Text = "🎉 Installation Successful!",
                Font = new Font("Segoe UI", 14f, FontStyle.Bold),
                ForeColor = Color.FromArgb(16, 185, 129),
                Location = new Point(0, 0),
                Size = new Size(485, 28),
                TextAlign = ContentAlignment.MiddleCenter
            };
            pnlIntro.Controls.Add(lblTitle);

            Label lblSub = new Label
            {
                Text = "Here is how to use AlriDor Connect in 4 simple steps:",
                Font = new Font("Segoe UI", 9.5f, FontStyle.Regular),
                ForeColor = Color.FromArgb(100, 116, 139),
                Location = new Point(0, 32),
                Size = new Size(485, 20),
                TextAlign = ContentAlignment.MiddleCenter
            };
            pnlIntro.Controls.Add(lblSub);

            // Cards start at y=60 and step by 76; the fourth sits at 288 and ends at 356, just
            // above the buttons at y=370, so a fifth step would overlap them.
            int y = 60;
            string[,] steps = {
                { "1. Sign In to CRM", "Click the AlriDor extension or drawer, enter your email (user@mail.example) and password to authenticate." },
                { "2. Paste from Excel", "Copy phone numbers directly from your Excel or CSV sheet and paste them into the box. Country codes and numbers are recognized automatically." },
                { "3. Select Template", "Pick a pre-made recruiter/outreach message template or customize variables with {Name} placeholders." },
                { "4. Launch Campaign", "Click Send. Monitor real-time status in WhatsApp Web and view all delivery logs in the Cloud CRM." }
            };

            // The bound 4 must match the number of rows in steps; a larger bound would index past
            // the array.
            for (int i = 0; i < 4; i++)
            {
                Panel stepCard = new Panel
                {
                    Location = new Point(0, y),
                    Size = new Size(485, 68),
                    BackColor = Color.White
                };
                // stepCard is declared inside the loop body, so each handler captures and outlines
                // its own card.
                stepCard.Paint += (s, e) =>
                {
                    using (var pen = new Pen(Color.FromArgb(226, 232, 240), 1f))
                    {
                        e.Graphics.DrawRectangle(pen, 0, 0, stepCard.Width - 1, stepCard.Height - 1);
                    }
                };

                Label stepTitle = new Label
                {
                    Text = steps[i, 0],
                    Font = new Font("Segoe UI", 9.5f, FontStyle.Bold),
                    ForeColor = Color.FromArgb(81, 112, 255),
                    Location = new Point(12, 8),
                    AutoSize = true
                };

                Label stepDesc = new Label
                {
                    Text = steps[i, 1],
                    Font = new Font("Segoe UI", 8.5f, FontStyle.Regular),
                    ForeColor = Color.FromArgb(71, 85, 105),
                    Location = new Point(12, 28),
                    Size = new Size(460, 34)
                };

                stepCard.Controls.Add(stepTitle);
                stepCard.Controls.Add(stepDesc);
                pnlIntro.Controls.Add(stepCard);
                y += 76;
            }

            // Widths 236 and 239 plus the 10 px gap between x=236 and x=246 add up to the panel's
            // 485 px.
            Button btnWa = new Button
            {
                Text = "💬 Open WhatsApp Web",
                Font = new Font("Segoe UI", 10.5f, FontStyle.Bold),
                BackColor = Color.FromArgb(81, 112, 255),
                ForeColor = Color.White,
                Location = new Point(0, 370),
                Size = new Size(236, 44),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnWa.FlatAppearance.BorderSize = 0;
            btnWa.Click += (s, e) => Process.Start(new ProcessStartInfo("https://web.whatsapp.com") { UseShellExecute = true });
            pnlIntro.Controls.Add(btnWa);

            Button btnCrm = new Button
            {
                Text = "🌐 Open Cloud CRM",
                Font = new Font("Segoe UI", 10.5f, FontStyle.Bold),
                BackColor = Color.FromArgb(11, 17, 48),
                ForeColor = Color.White,
                Location = new Point(246, 370),
                Size = new Size(239, 44),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnCrm.FlatAppearance.BorderSize = 0;
            btnCrm.Click += (s, e) => Process.Start(new ProcessStartInfo("https://connect.alridor.example") { UseShellExecute = true });
            pnlIntro.Controls.Add(btnCrm);

            this.Controls.Add(pnlIntro);
        }

        /// <summary>
        /// Each browser is tried at up to three fixed locations in order; the last path tried is
        /// kept even when no file exists there, and Installed records whether it does. Edge tries
        /// the x86 Program Files folder first, while the others try the plain Program Files or
        /// LocalAppData folders first.
        /// </summary>
        private void DetectBrowsers()
        {
            string progFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string progFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string localApp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // Edge
            string edgePath = Path.Combine(progFilesX86, @"Microsoft\Edge\Application\msedge.exe");
            if (!File.Exists(edgePath))
                edgePath = Path.Combine(progFiles, @"Microsoft\Edge\Application\msedge.exe");
            browsers.Add(new BrowserInfo
            {
                Name = "Microsoft Edge",
                Path = edgePath,
                Installed = File.Exists(edgePath)
            });

            // Chrome
            string chromePath = Path.Combine(progFiles, @"Google\Chrome\Application\chrome.exe");
            if (!File.Exists(chromePath))
                chromePath = Path.Combine(progFilesX86, @"Google\Chrome\Application\chrome.exe");
            if (!File.Exists(chromePath))
                chromePath = Path.Combine(localApp, @"Google\Chrome\Application\chrome.exe");
            browsers.Add(new BrowserInfo
            {
                Name = "Google Chrome",
                Path = chromePath,
                Installed = File.Exists(chromePath)
            });

            // Brave
            string bravePath = Path.Combine(progFiles, @"BraveSoftware\Brave-Browser\Application\brave.exe");
            if (!File.Exists(bravePath))
                bravePath = Path.Combine(localApp, @"BraveSoftware\Brave-Browser\Application\brave.exe");
            browsers.Add(new BrowserInfo
            {
                Name = "Brave Browser",
                Path = bravePath,
                Installed = File.Exists(bravePath)
            });

            // Opera
            string operaPath = Path.Combine(localApp, @"Programs\Opera GX\launcher.exe");
            if (!File.Exists(operaPath))
                operaPath = Path.Combine(localApp, @"Programs\Opera\launcher.exe");
            if (!File.Exists(operaPath))
                operaPath = Path.Combine(progFiles, @"Opera\launcher.exe");
            browsers.Add(new BrowserInfo
            {
                Name = "Opera / Opera GX",
                Path = operaPath,
                Installed = File.Exists(operaPath)
            });

            // Vivaldi
            string vivaldiPath = Path.Combine(localApp, @"Vivaldi\Application\vivaldi.exe");
            if (!File.Exists(vivaldiPath))
                vivaldiPath = Path.Combine(progFiles, @"Vivaldi\Application\vivaldi.exe");
            browsers.Add(new BrowserInfo
            {
                Name = "Vivaldi",
                Path = vivaldiPath,
                Installed = File.Exists(vivaldiPath)
            });

            // Populate ComboBox
            cbBrowsers.Items.Clear();
            // Example: if Edge is missing and Chrome is present, bestIndex becomes 1 and Chrome is
            // preselected; later installed browsers never replace the first one found.
            int bestIndex = -1;
            for (int i = 0; i < browsers.Count; i++)
            {
                cbBrowsers.Items.Add(browsers[i]);
                if (browsers[i].Installed && bestIndex == -1)
                {
                    bestIndex = i; // Default to first installed browser
                }
            }

            // When nothing was found, the first entry (Edge) is still selected, and
            // BtnInstall_Click then refuses it because its Installed flag is false.
            if (bestIndex >= 0)
            {
                cbBrowsers.SelectedIndex = bestIndex;
            }
            else if (cbBrowsers.Items.Count > 0)
            {
                cbBrowsers.SelectedIndex = 0; // Default to first item even if not strictly detected
            }
        }

        /// <summary>
        /// The guard relies on the Installed flag set at detection time; the executable's existence
        /// is not checked again here.
        /// </summary>
        private void BtnInstall_Click(object sender, EventArgs e)
        {
            BrowserInfo selected = cbBrowsers.SelectedItem as BrowserInfo;
            if (selected == null || !selected.Installed)
            {
                MessageBox.Show("Please select an installed Chromium browser to continue.", "Browser Required", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Disabling the button keeps a second click from starting another install; all the
            // work below runs synchronously on the UI thread.
            btnInstall.Enabled = false;
            btnInstall.Text = "Installing AlriDor Connect...";
            lblStatus.Text = "Configuring extension files...";

            try
            {
                string localApp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The folder is deleted first because this ExtractToDirectory overload throws when
                // a target file already exists, so without the delete a second install would fail.
                string installDir = Path.Combine(localApp, @"ZalvoBex\extension");

                // Clean and create installation directory
                if (Directory.Exists(installDir))
                {
                    Directory.Delete(installDir, true);
                }
                Directory.CreateDirectory(installDir);

                // Extract embedded ZIP contents
                string tempZip = Path.Combine(Path.GetTempPath(), "ts_ext_" + Guid.NewGuid().ToString("N") + ".zip");
                File.WriteAllBytes(tempZip, Convert.FromBase64String(ZIP_DATA));

                ZipFile.ExtractToDirectory(tempZip, installDir);
                // A failed delete is ignored, so the temp ZIP can stay behind without stopping the
                // install.
                try { File.Delete(tempZip); } catch { }

                // Write icon file for shortcut
                string icoPath = Path.Combine(installDir, "alridor.ico");
                // The icon lives inside the extension folder, so the shortcut's icon points into
                // the folder that each reinstall deletes and rebuilds.
                File.WriteAllBytes(icoPath, Convert.FromBase64String(ICO_DATA));

                // Create Desktop Shortcut
                try
                {
                    string desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    string shortcutPath = Path.Combine(desktopDir, "AlriDor Connect.lnk");

                    // The shell object is late-bound through dynamic; a missing ProgID gives null
                    // and skips the shortcut, and any COM error is swallowed, so the install
                    // continues without a shortcut.
                    Type wsh = Type.GetTypeFromProgID("WScript.Shell");
                    if (wsh != null)
                    {
                        dynamic wshShell = Activator.CreateInstance(wsh);
                        dynamic shortcut = wshShell.CreateShortcut(shortcutPath);
                        shortcut.TargetPath = selected.Path;
                        // These arguments repeat the launch arguments below and must be changed
                        // together; installDir is quoted because the LocalAppData path can contain
                        // spaces.
                        shortcut.Arguments = $"--load-extension=\"{installDir}\" --no-first-run \"https://web.whatsapp.com\" \"https://connect.alridor.example\"";
                        shortcut.Description = "AlriDor Connect - WhatsApp Web & Cloud CRM";
                        // The ", 0" suffix picks the first icon in the .ico file.
                        shortcut.IconLocation = icoPath + ", 0";
                        shortcut.Save();
                    }
                }
                catch { }

                // Launch Browser with extension loaded
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = selected.Path,
                    Arguments = $"--load-extension=\"{installDir}\" --no-first-run \"https://web.whatsapp.com\" \"https://connect.alridor.example\"",
                    UseShellExecute = true
                };
                // If the start fails, for example because the executable was removed after
                // detection, control goes to the catch below; the extracted files and any shortcut
                // already written stay in place.
                Process.Start(psi);

                // Show Success & Intro Panel
                pnlMain.Visible = false;
                pnlIntro.Visible = true;
            }
            catch (Exception ex)
            {
                // Any exception from deleting, creating, decoding, extracting, writing the icon or
                // launching ends here, and the button and status text return to their starting
                // state so the user can try again.
                MessageBox.Show("Installation failed: " + ex.Message, "Setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnInstall.Enabled = true;
                btnInstall.Text = "⚡ Install & Launch AlriDor Connect";
                lblStatus.Text = "Ready to install AlriDor Connect.";
            }
        }

        /// <summary>
        /// Windows Forms and the WScript.Shell COM object both need the single-threaded apartment
        /// this attribute sets up.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            // This must be called before the first window is created, which is why it comes before
            // the form is constructed inside Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SetupForm());
        }
    }
}
