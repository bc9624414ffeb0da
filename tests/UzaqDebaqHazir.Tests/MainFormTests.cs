/*
 * UI tests that drive the ObleRio MainForm the way a user would: they find controls by walking the
 * form's control tree, type values, click buttons and compare the built steps, command text and
 * status line. Each test gets a newly shown form. The About box is read and closed from a timer
 * tick while it is open, and the screenshot test starts the built program under mono as a separate
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The forms share one display connection, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObleRio.UzaqDebaqHazir.Tests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own form, which Dispose
    /// closes afterwards.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// The mode the combo box shows at start; the status assertions build their expected text
        /// from it.
        /// </summary>
        private const string ServerMode = "Server (клиент-сервер, TCP/IP)";
        private readonly MainForm _form = new MainForm();

        /// <summary>
        /// The form is shown before any test runs, so each test sees it as it stands right after
        /// start.
        /// </summary>
        public MainFormTests() { _form.Show(); }
        public void Dispose() { _form.Dispose(); }

        /// <summary>
        /// Walks the tree depth-first, giving each control before its children and leaving out the
        /// root; for a form holding a panel with one button, it yields the panel and then the
        /// button.
        /// </summary>
        private static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }
        /// <summary>
        /// Single fails the test when no button or more than one button carries the text, so
        /// duplicate captions are also caught.
        /// </summary>
        private static Button Button(Control root, string text) { return All(root).OfType<Button>().Single(b => b.Text == text); }
        /// <summary>
        /// The On* methods are protected, so they are called through reflection; the lookup finds
        /// the base Control method, but Invoke still dispatches to any override on the form.
        /// </summary>
        private static void Raise(Control c, string handler, EventArgs e)
        {
            typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(c, new object[] { e });
        }
        private ComboBox Mode { get { return All(_form).OfType<ComboBox>().Single(); } }
        /// <summary>
        /// The exact-type check drops TextBox subclasses, and the single-line check drops the
        /// command box.
        /// </summary>
        private TextBox Server { get { return All(_form).OfType<TextBox>().Single(t => t.GetType() == typeof(TextBox) && !t.Multiline); } }
        private NumericUpDown Port { get { return All(_form).OfType<NumericUpDown>().Single(); } }
        private CheckedListBox Steps { get { return All(_form).OfType<CheckedListBox>().Single(); } }
        private string Commands { get { return All(_form).OfType<TextBox>().Single(t => t.Multiline).Text; } }

        [Fact]
        public void StartShowsHeaderAndFillsBothPanesForTheServerMode()
        {
            var labels = All(_form).OfType<Label>().Select(l => l.Text).ToList();
            Assert.Contains("Uzaq Debaq Hazırlığı", labels);
            Assert.NotNull(All(_form).OfType<PictureBox>().Single().Image);
            Assert.NotNull(Button(_form, "ObleRio haqqında"));
            Assert.Equal(380, All(_form).OfType<SplitContainer>().Single().SplitterDistance);
            Assert.Equal(ServerMode, Mode.Text);
            Assert.Equal(6, Steps.Items.Count);
            Assert.Contains("Адрес: SRV-1C:1550", Commands);
            // The status has the form "<mode> üçün <steps> addım hazırlandı (debaq portu
            // <port>).".
            Assert.Equal(ServerMode + " üçün 6 addım hazırlandı (debaq portu 1550).", _form.Status);
        }

        [Fact]
        public void BuildUsesTheTypedServerAndPort()
        {
            Server.Text = "APP-7";
            Port.Value = 2600;
            Button(_form, "⚙  Addımları yarat").PerformClick();
            Assert.Equal(6, Steps.Items.Count);
            Assert.Contains("ragent.exe\" -debug -tcpport 2600", Commands);
            Assert.Contains("Адрес: APP-7:2600", Commands);
            Assert.Equal(ServerMode + " üçün 6 addım hazırlandı (debaq portu 2600).", _form.Status);
        }

        [Fact]
        public void ChangingTheModeRebuildsAtOnceWithThatModesCommands()
        {
            Port.Value = 1600;
            // Only the selection changes here, with no click, so the rebuild must follow from the
            // change itself and keep port 1600.
            Mode.SelectedIndex = 1;
            Assert.Equal(5, Steps.Items.Count);
            Assert.Contains("/DEBUG /DebuggerURL tcp://127.0.0.1:1600", Commands);
            Assert.DoesNotContain("-tcpport", Commands);
            Mode.SelectedIndex = 2;
            Assert.Equal(5, Steps.Items.Count);
            Assert.Contains("<debug enable=\"true\" url=\"tcp://0.0.0.0:1600\"/>", Commands);
            Assert.StartsWith("Veb-klient (HTTP) üçün 5 addım", _form.Status);
        }

        [Fact]
        public void ABlankServerNameFallsBackToSrv1C()
        {
            // A name made only of spaces counts as blank.
            Server.Text = "   ";
            Button(_form, "⚙  Addımları yarat").PerformClick();
            Assert.Contains("Адрес: SRV-1C:1550", Commands);
        }

        [Fact]
        public void SampleSetsTheSampleValuesAndTicksTheFirstThreeSteps()
        {
            Mode.SelectedIndex = 2;
            Server.Text = "X";
            Port.Value = 2000;
            Button(_form, "Nümunə").PerformClick();
            Assert.Equal(0, Mode.SelectedIndex);
            Assert.Equal("SRV-1C", Server.Text);
            Assert.Equal(1550, Port.Value);
            // The checked indices are compared in order.
            Assert.Equal(new[] { 0, 1, 2 }, Steps.CheckedIndices.Cast<int>());
            Assert.StartsWith("Nümunə: SRV-1C", _form.Status);
        }

        [Fact]
        public void AboutOpensFromTheButtonTheMarkAndF1AndBaglaClosesIt()
        {
            var mark = All(_form).OfType<PictureBox>().Single();
            var ways = new Action[]
            {
                () => Button(_form, "ObleRio haqqında").PerformClick(),
                () => Raise(mark, "OnClick", EventArgs.Empty),
                () => Raise(_form, "OnKeyDown", new KeyEventArgs(Keys.F1)),
            };
            foreach (var open in ways)
            {
                List<string> seen = null;
                // The test relies on open() not returning until this tick has run, as with a modal
                // dialog whose message loop fires the timer; otherwise seen stays null when it is
                // checked.
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    // The timer is stopped first, so the tick runs only once for each way of
                    // opening.
                    timer.Stop();
                    var about = Application.OpenForms.OfType<KyAbout>().Single();
                    seen = All(about).OfType<Label>().Select(l => l.Text).ToList();
                    Button(about, "Bağla").PerformClick();
                };
                timer.Start();
                open();
                Assert.Contains("Uzaq Debaq Hazırlığı", seen);
                Assert.Contains("Versiya " + Ky.Version + " · pulsuz tətbiq", seen);
                Assert.Contains(seen, t => t.StartsWith("1C-də uzaq debaq"));
                Assert.Empty(Application.OpenForms.OfType<KyAbout>());
            }
        }

        [Fact]
        public void TheSiteButtonHandsTheAddressToTheBrowser()
        {
            // GetTempFileName creates the file empty, so any length above zero means something was
            // written.
            var log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("XDG_OPEN_LOG", log);
            using (var about = new KyAbout("T", "S", "A"))
            {
                about.Show();
                Button(about, "oblerio.example saytına keç").PerformClick();
            }
            // The browser process starts asynchronously, so the test polls for up to 50 × 100 ms,
            // about five seconds.
            for (int i = 0; i < 50 && new FileInfo(log).Length == 0; i++) Thread.Sleep(100);
            Assert.Equal(new[] { "https://oblerio.example" }, File.ReadAllLines(log));
        }

        [Fact]
        public void ScreenshotModeWritesAPngOfTheMainWindowAndExits()
        {
            var png = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // With UseShellExecute off, mono is started directly with the test assembly's MainForm
            // build and the --kyshot target.
            var run = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" --kyshot=" + png) { UseShellExecute = false });
            // WaitForExit returns false if the run takes longer than one minute.
            Assert.True(run.WaitForExit(60000));
            Assert.Equal(0, run.ExitCode);
            // Disposing the image releases the lock that Image.FromFile keeps on the file, so the
            // delete can succeed.
            using (var shot = Image.FromFile(png)) Assert.Equal(_form.Size, shot.Size);
            File.Delete(png);
        }
    }
}
