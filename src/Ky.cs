using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ObleRio
{
    /// <summary>
    /// What every ObleRio tool shares: brand colours and fonts, the art, the version, the button
    /// style, opening a web address and starting the main window. The art in src/Art is a blank
    /// placeholder until the real logo, mark and icon are added.
    /// </summary>
    public static class Ky
    {
        public static readonly Color Back = Color.FromArgb(244, 245, 247);
        public static readonly Color Dark = Color.FromArgb(31, 41, 55);
        public static readonly Color Gray = Color.FromArgb(107, 114, 128);
        public static readonly Color Red = Color.FromArgb(200, 16, 46);
        public static readonly Color Yellow = Color.FromArgb(255, 194, 14);

        public static readonly Font UiFont = new Font("Segoe UI", 10f);
        public static readonly Font UiBold = new Font("Segoe UI", 10f, FontStyle.Bold);
        public static readonly Font TitleFont = new Font("Segoe UI", 16f, FontStyle.Bold);
        public static readonly Font SubFont = new Font("Segoe UI", 9.5f);
        public static readonly Font Mono = new Font("Consolas", 10f);

        public static readonly Icon AppIcon = new Icon(Art("app.ico"));
        public static readonly Image Mark = Image.FromStream(Art("mark.png"));
        public static readonly Image Logo = Image.FromStream(Art("logo.png"));

        public static string Version { get { return typeof(Ky).Assembly.GetName().Version.ToString(3); } }

        private static Stream Art(string name)
        {
            return typeof(Ky).Assembly.GetManifestResourceStream("ObleRio." + name);
        }

        /// <summary>
        /// A flat, auto-sized button; the primary one is the red main action.
        /// </summary>
        public static Button Btn(string text, bool primary, EventHandler click)
        {
            var b = new Button
            {
                Text = text, AutoSize = true, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand,
                Font = primary ? UiBold : UiFont, BackColor = primary ? Red : Color.White, ForeColor = primary ? Color.White : Dark,
                Padding = new Padding(8, 2, 8, 2), Margin = new Padding(0, 5, 8, 0)
            };
            b.FlatAppearance.BorderColor = primary ? Red : Gray;
            b.Click += click;
            return b;
        }

        /// <summary>
        /// Hands the address to the user's browser: the shell on Windows, xdg-open elsewhere.
        /// </summary>
        public static void OpenUrl(string url)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) Process.Start("xdg-open", url);
            else Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// makeForm runs after Windows Forms is set up, so the form is built with its settings.
        /// </summary>
        public static void Run(Func<Form> makeForm)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(makeForm());
        }
    }
}
