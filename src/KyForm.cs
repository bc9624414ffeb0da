/*
 * Builds the shared tool window: a white header with a clickable mark, the title and header
 * buttons, a thin two-colour stripe, a dark footer with a status label and a site link, and a
 * padded Body panel that subclasses fill. The About dialog can be opened from the mark, the header
 * button or F1. When a --kyshot= argument is present, the window also runs a timed screenshot
 * sequence. That sequence calls the PrepareShotAsync hook, picks ShotTarget, this form or a fresh
 * About window, copies its on-screen pixels to a PNG and exits the application.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ObleRio
{
    /// <summary>
    /// Base window for ObleRio tools: header with logo, title and buttons, a red/yellow stripe, a
    /// footer status bar, and a Body panel that subclasses fill. Passing --kyshot=&lt;path&gt;
    /// turns it into a screenshot run that saves a PNG and exits.
    /// </summary>
    public class KyForm : Form
    {
        /// <summary>
        /// Content area of the window; it fills whatever space the header, stripe and footer leave.
        /// </summary>
        protected readonly Panel Body;
        /// <summary>
        /// Right-docked header strip that grows with its buttons, so subclasses can append their
        /// own next to the About button.
        /// </summary>
        protected readonly FlowLayoutPanel HeaderButtons;
        private readonly Label _status;
        private readonly string _title, _subtitle, _aboutText;

        public KyForm(string title, string subtitle, string aboutText)
        {
            _title = title;
            _subtitle = subtitle;
            _aboutText = aboutText;
            Text = title + " – ObleRio";
            Icon = Ky.AppIcon;
            Font = Ky.UiFont;
            BackColor = Ky.Back;
            AutoScaleMode = AutoScaleMode.Dpi;
            StartPosition = FormStartPosition.CenterScreen;
            MinimumSize = new Size(900, 600);
            Size = new Size(1200, 780);

            // The mark, title and subtitle use fixed locations, so the right-docked button strip
            // can overlap them if the window becomes narrow enough.
            var header = new Panel { Dock = DockStyle.Top, Height = 68, BackColor = Color.White };
            var mark = new PictureBox { Image = Ky.Mark, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(48, 48), Location = new Point(14, 10), Cursor = Cursors.Hand };
            mark.Click += (s, e) => ShowAbout();
            var titleLbl = new Label { Text = title, Font = Ky.TitleFont, ForeColor = Ky.Dark, AutoSize = true, Location = new Point(70, 9) };
            var subLbl = new Label { Text = subtitle, Font = Ky.SubFont, ForeColor = Ky.Gray, AutoSize = true, Location = new Point(72, 40) };
            HeaderButtons = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = false, Padding = new Padding(0, 18, 12, 0), BackColor = Color.White };
            HeaderButtons.Controls.Add(Ky.Btn("ObleRio haqqında", false, (s, e) => ShowAbout()));
            header.Controls.AddRange(new Control[] { HeaderButtons, mark, titleLbl, subLbl });

            var stripe = new Panel { Dock = DockStyle.Top, Height = 4 };
            stripe.Paint += (s, e) =>
            {
                // The split point sits at 62% of the width, with the red part first. For example,
                // a 1000 px stripe gets 620 px red and 380 px yellow.
                int w = stripe.Width * 62 / 100;
                using (var r = new SolidBrush(Ky.Red)) e.Graphics.FillRectangle(r, 0, 0, w, 4);
                using (var y = new SolidBrush(Ky.Yellow)) e.Graphics.FillRectangle(y, w, 0, stripe.Width - w, 4);
            };
            // Resizing does not repaint a panel by default, so without this the split would stay
            // at its old position.
            stripe.Resize += (s, e) => stripe.Invalidate();

            var footer = new Panel { Dock = DockStyle.Bottom, Height = 28, BackColor = Ky.Dark };
            _status = new Label { Dock = DockStyle.Fill, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(10, 0, 0, 0), Text = "Hazırdır" };
            var web = new LinkLabel
            {
                Dock = DockStyle.Right, AutoSize = true, TextAlign = ContentAlignment.MiddleRight,
                Padding = new Padding(0, 6, 10, 0),
                Text = "ObleRio · 1C proqramlaşdırma və təhsil mərkəzi · oblerio.example",
                LinkColor = Ky.Yellow, ActiveLinkColor = Color.White,
                LinkBehavior = LinkBehavior.HoverUnderline
            };
            // The link area starts at the text length minus the site name's length, so only the
            // trailing site name is clickable.
            web.LinkArea = new LinkArea(web.Text.Length - "oblerio.example".Length, "oblerio.example".Length);
            web.LinkClicked += (s, e) => Ky.OpenUrl("https://oblerio.example");
            footer.Controls.Add(_status);
            footer.Controls.Add(web);

            Body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12), BackColor = Ky.Back };
            // Controls added later dock first, at the outer edge. The header therefore takes the
            // top, the stripe sits below it, and the footer takes the bottom. Body, added first,
            // fills the remainder.
            Controls.Add(Body);
            Controls.Add(stripe);
            Controls.Add(header);
            Controls.Add(footer);

            // KeyPreview lets F1 reach the form even while a child control has focus.
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.F1) { ShowAbout(); e.Handled = true; } };

            // The index is kept so the output path can be read from that same argument later.
            int shotArg = Array.FindIndex(Environment.GetCommandLineArgs(), a => a.StartsWith("--kyshot="));
            if (shotArg >= 0)
            {
                bool about = Array.IndexOf(Environment.GetCommandLineArgs(), "--kyabout") >= 0;
                Shown += async (s, e) =>
                {
                    // The delays give the window time to finish layout and painting before and
                    // after the subclass prepares its content.
                    await Task.Delay(1500);
                    // Any exception from the hook is swallowed, so a failing preparation still
                    // produces a screenshot.
                    try { await PrepareShotAsync(); } catch { }
                    await Task.Delay(1500);
                    Form target = ShotTarget ?? this;
                    if (about)
                    {
                        var a = new KyAbout(_title, _subtitle, _aboutText);
                        a.StartPosition = FormStartPosition.CenterParent;
                        // The About window is shown modeless here rather than with ShowAbout's
                        // ShowDialog. A modal call would block this handler until the dialog
                        // closed.
                        a.Show(this);
                        target = a;
                        await Task.Delay(800);
                    }
                    // CopyFromScreen copies whatever pixels are visible. The target is therefore
                    // raised, activated and repainted, and given 600 ms, so that no other window
                    // covers it.
                    target.TopMost = true;
                    target.Activate();
                    target.Refresh();
                    await Task.Delay(600);
                    var bounds = target.Bounds;
                    // When the DWM call returns 0, the rectangle it filled replaces the form's
                    // Bounds. Otherwise the form's own Bounds are kept.
                    if (DwmGetWindowAttribute(target.Handle, 9, out RECT frame, Marshal.SizeOf(typeof(RECT))) == 0)
                        bounds = Rectangle.FromLTRB(frame.Left, frame.Top, frame.Right, frame.Bottom);
                    using (var bmp = new Bitmap(bounds.Width, bounds.Height))
                    {
                        using (var g = Graphics.FromImage(bmp)) g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                        // Substring(9) skips the nine characters of "--kyshot=", so
                        // "--kyshot=shot.png" saves to "shot.png".
                        bmp.Save(Environment.GetCommandLineArgs()[shotArg].Substring(9), System.Drawing.Imaging.ImageFormat.Png);
                    }
                    Application.Exit();
                };
            }
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmGetWindowAttribute(IntPtr hwnd, int attr, out RECT rect, int size);
        private struct RECT { public int Left, Top, Right, Bottom; }

        /// <summary>
        /// Subclasses override either PrepareShot for synchronous setup or PrepareShotAsync when
        /// they need to await. The default async version simply calls PrepareShot.
        /// </summary>
        protected virtual void PrepareShot() { }
        protected virtual Task PrepareShotAsync() { PrepareShot(); return Task.CompletedTask; }
        /// <summary>
        /// Window to capture instead of this form in a screenshot run; ShowCentered sets it.
        /// </summary>
        protected Form ShotTarget;
        /// <summary>
        /// Shows f modeless and owned by this form, centred over it using the child's size after
        /// Show. For example, a 400×300 child over a 1200×780 form at (100,100) lands at (500,340).
        /// f also becomes the screenshot target.
        /// </summary>
        protected void ShowCentered(Form f)
        {
            f.StartPosition = FormStartPosition.Manual;
            f.Show(this);
            f.Location = new Point(Left + (Width - f.Width) / 2, Top + (Height - f.Height) / 2);
            ShotTarget = f;
        }

        /// <summary>
        /// Refresh repaints the label at once, so a new status appears even while the UI thread is
        /// still busy.
        /// </summary>
        public string Status { get { return _status.Text; } set { _status.Text = value; _status.Refresh(); } }
        public void ShowAbout()
        {
            // The dialog is modal and is disposed when it closes.
            using (var a = new KyAbout(_title, _subtitle, _aboutText)) a.ShowDialog(this);
        }
    }

    /// <summary>
    /// Fixed dialog that sizes itself to its content: a logo beside title, version and app text,
    /// then a stripe separator, organisation text and a button row.
    /// </summary>
    public class KyAbout : Form
    {
        public KyAbout(string app, string subtitle, string aboutApp)
        {
            Text = "ObleRio haqqında";
            Icon = Ky.AppIcon;
            Font = Ky.UiFont;
            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false; ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoSize = true; AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(20);

            var root = new TableLayoutPanel { ColumnCount = 1, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Location = new Point(20, 20) };

            var head = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = new Padding(0) };
            var logo = new PictureBox { Image = Ky.Logo, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(200, 200), Margin = new Padding(0, 0, 16, 0) };
            var right = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = new Padding(0) };

            // AutoSize with a MaximumSize width and zero height makes each label wrap at maxWidth
            // and grow downward as needed.
            Label WrappedLabel(string text, Font font, Color color, int maxWidth, Padding margin)
            {
                return new Label { Text = text, Font = font, ForeColor = color, AutoSize = true, MaximumSize = new Size(maxWidth, 0), Margin = margin };
            }
            right.Controls.Add(WrappedLabel(app, Ky.TitleFont, Ky.Dark, 424, new Padding(0, 4, 0, 2)));
            right.Controls.Add(WrappedLabel("Versiya " + Ky.Version + " · pulsuz tətbiq", Ky.SubFont, Ky.Gray, 424, new Padding(2, 0, 0, 10)));
            right.Controls.Add(WrappedLabel(aboutApp, Ky.UiFont, Ky.Dark, 424, new Padding(2, 0, 0, 0)));

            head.Controls.Add(logo, 0, 0);
            head.Controls.Add(right, 1, 0);
            root.Controls.Add(head);

            var sep = new Panel { Size = new Size(640, 3), Margin = new Padding(0, 14, 0, 10) };
            sep.Paint += (s, e) =>
            {
                using (var r = new SolidBrush(Ky.Red)) e.Graphics.FillRectangle(r, 0, 0, sep.Width * 62 / 100, 3);
                // Both stripes split at 62% of the width, matching the header stripe.
                using (var y = new SolidBrush(Ky.Yellow)) e.Graphics.FillRectangle(y, sep.Width * 62 / 100, 0, sep.Width, 3);
            };
            root.Controls.Add(sep);
            root.Controls.Add(WrappedLabel("ObleRio – 1C proqramlaşdırma və təhsil mərkəzi", Ky.UiBold, Ky.Red, 640, new Padding(0, 0, 0, 6)));
            root.Controls.Add(WrappedLabel(
                "ObleRio Bakıda fəaliyyət göstərən komandadır: 1C proqramlaşdırma, sistem inteqrasiyası, n8n əsaslı biznes avtomatlaşdırması və 1C təlimləri (fərdi və korporativ kurslar) üzrə xidmət göstərir.",
                Ky.UiFont, Ky.Dark, 640, new Padding(0, 0, 0, 8)));
            root.Controls.Add(WrappedLabel(
                "oblerio.example saytında pulsuz 1C emalları, onlayn alətlər (əmək haqqı, kredit, ƏDV kalkulyatorları, QR Studio), 1C xətaları kataloqu, kurs proqramı və məqalələr var. Bu tətbiq ObleRio tərəfindən pulsuz paylanır.",
                Ky.UiFont, Ky.Dark, 640, new Padding(0, 0, 0, 8)));
            root.Controls.Add(WrappedLabel("Sayt: oblerio.example   ·   Telefon: +994 12 555 01 23", Ky.UiFont, Ky.Gray, 640, new Padding(0, 0, 0, 12)));

            // In right-to-left flow the first added button ends up rightmost, so Close sits at the
            // right edge with the site button to its left.
            var btns = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Size = new Size(640, 40), Margin = new Padding(0) };
            var ok = Ky.Btn("Bağla", false, (s, e) => Close());
            var go = Ky.Btn("oblerio.example saytına keç", true, (s, e) => Ky.OpenUrl("https://oblerio.example"));
            btns.Controls.Add(ok);
            btns.Controls.Add(go);
            root.Controls.Add(btns);

            // Using the same button for both properties makes Enter and Escape both close the
            // dialog.
            AcceptButton = ok;
            CancelButton = ok;
            Controls.Add(root);
        }
    }
}
