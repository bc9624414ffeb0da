/*
 * Provides a window that turns a mode choice, a server name and a debug port into a checklist of
 * setup steps and a block of preview command text. Nothing is executed; the output is only text.
 * Build regenerates both panes and the status line, and it runs at startup, on a mode change and
 * on the build button. LoadDemo fills sample inputs and then ticks the first steps. A screenshot
 * run reaches LoadDemo through the PrepareShot override.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObleRio.UzaqDebaqHazir
{
    public class MainForm : KyForm
    {
        private const string AboutText = "1C-də uzaq debaq (отладка / debugging) rejimini quraşdırmaq üçün addım-addım təlimat: server, müştəri və TCP/HTTP debaq portları.\n\nServer adını və portu daxil edin — lazımi əmrlər, firewall qaydaları və Konfigurator addımları hazır mətn kimi çıxır. Bütün əmrlər önizləmədir, avtomatik işə salınmır.";
        /// <summary>
        /// The item order matters, because Build branches on SelectedIndex 0, 1 or otherwise.
        /// </summary>
        private readonly ComboBox _mode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private readonly TextBox _server = new TextBox { Width = 200 };
        /// <summary>
        /// Editing the port alone does not regenerate the output; Build has to be triggered.
        /// </summary>
        private readonly NumericUpDown _port = new NumericUpDown { Minimum = 1, Maximum = 65535, Value = 1550, Width = 90 };
        /// <summary>
        /// CheckOnClick toggles a step on the first click rather than needing a select click first.
        /// </summary>
        private readonly CheckedListBox _steps = new CheckedListBox { Dock = DockStyle.Fill, Font = Ky.UiFont, BorderStyle = BorderStyle.None, CheckOnClick = true };
        private readonly TextBox _out = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = Ky.Mono, BackColor = Color.White, Dock = DockStyle.Fill };

        public MainForm()
            : base("Uzaq Debaq Hazırlığı", "1C server/müştəri debaq rejimini aktivləşdir (addımlar + port)", AboutText)
        {
            var tools = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 44, WrapContents = false, Padding = new Padding(0, 4, 0, 4) };
            tools.Controls.Add(new Label { Text = "Rejim:", AutoSize = true, ForeColor = Ky.Gray, Margin = new Padding(0, 11, 4, 0) });
            _mode.Items.AddRange(new object[] { "Server (клиент-сервер, TCP/IP)", "Fayl bazası (müştəri)", "Veb-klient (HTTP)" });
            _mode.SelectedIndex = 0;
            _mode.Margin = new Padding(0, 7, 8, 0);
            _mode.SelectedIndexChanged += (s, e) => Build();
            tools.Controls.Add(_mode);
            tools.Controls.Add(new Label { Text = "Server:", AutoSize = true, ForeColor = Ky.Gray, Margin = new Padding(0, 11, 4, 0) });
            _server.Margin = new Padding(0, 7, 8, 0);
            tools.Controls.Add(_server);
            tools.Controls.Add(new Label { Text = "Debaq portu:", AutoSize = true, ForeColor = Ky.Gray, Margin = new Padding(0, 11, 4, 0) });
            _port.Margin = new Padding(0, 7, 8, 0);
            tools.Controls.Add(_port);
            tools.Controls.Add(Ky.Btn("⚙  Addımları yarat", true, (s, e) => Build()));
            tools.Controls.Add(Ky.Btn("Nümunə", false, (s, e) => LoadDemo()));

            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical };
            var stPanel = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(1) };
            stPanel.Controls.Add(_steps);
            stPanel.Controls.Add(new Label { Text = "Çek-list (gördükcə işarələyin)", ForeColor = Color.White, BackColor = Ky.Dark, Dock = DockStyle.Top, Height = 26, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(6, 0, 0, 0), Font = Ky.UiBold });
            var outPanel = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(1) };
            outPanel.Controls.Add(_out);
            outPanel.Controls.Add(new Label { Text = "Əmrlər və parametrlər", ForeColor = Color.White, BackColor = Ky.Dark, Dock = DockStyle.Top, Height = 26, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(6, 0, 0, 0), Font = Ky.UiBold });
            split.Panel1.Controls.Add(stPanel);
            split.Panel2.Controls.Add(outPanel);

            Body.Controls.Add(split);
            Body.Controls.Add(tools);
            // Set once the split has its docked size; on the 150 px default size 380 would be cut
            // down and then scaled up with the window.
            split.SplitterDistance = 380;

            Build();
        }

        private void Build()
        {
            // Clearing the items also drops any ticks the user set, so every rebuild starts with
            // an unchecked list.
            _steps.Items.Clear();
            // A blank or whitespace-only server falls back to "SRV-1C". For example, "  db01 "
            // becomes "db01", and "   " becomes "SRV-1C".
            var server = _server.Text.Trim().Length > 0 ? _server.Text.Trim() : "SRV-1C";
            // The control's range is 1 to 65535, so the cast always yields a valid TCP port
            // number.
            var port = (int)_port.Value;
            var sb = new System.Text.StringBuilder();
            var mode = _mode.SelectedIndex;
            // Mode 0 produces 6 steps. With server db01 and port 1560, the connection step reads
            // "db01:1560" and the firewall rule is named with 1560.
            if (mode == 0)
            {
                foreach (var st in new[] { "ragent xidmətini debaq ilə başlat (-debug açarı və ya ServerDebug reyestr)", "Debaq portunu (" + port + ") firewall-da aç", "Konfiguratorda: Administrasiya → Отладка → \"Отладка по протоколу TCP/IP\"", "Debaq elementi (сервер) qoşulması: ünvan " + server + ":" + port, "İstifadəçi hüququ: \"Отладка\" (Debug) rolunu təyin et", "Yoxla: Отладка → Подключение → siyahıda server predmeti görünür" })
                    _steps.Items.Add(st);

                sb.AppendLine(":: 1) ragent-i debaq rejimində işə salmaq (Windows xidməti üçün ImagePath-ə -debug əlavə et):");
                sb.AppendLine("\"C:\\Program Files\\1cv8\\8.3.24.xxxx\\bin\\ragent.exe\" -debug -tcpport " + port);
                sb.AppendLine();
                sb.AppendLine(":: 2) Firewall-da debaq portunu açmaq:");
                sb.AppendLine("netsh advfirewall firewall add rule name=\"1C Debug " + port + "\" dir=in action=allow protocol=TCP localport=" + port);
                sb.AppendLine();
                sb.AppendLine(":: 3) Konfiguratorda debaq parametrləri:");
                sb.AppendLine(":: Сервис → Параметры → Отладка → \"Устанавливать режим разрешения отладки...\"");
                sb.AppendLine(":: Сервер: " + server + "   Порт отладчика: " + port);
                sb.AppendLine();
                sb.AppendLine(":: 4) Debaq qoşulması (отладчик → Подключение):");
                sb.AppendLine(":: Тип предмета: Сервер   Адрес: " + server + ":" + port);
            }
            else if (mode == 1)
            {
                foreach (var st in new[] { "Bazanı debaq icazəsi ilə aç (1cv8.exe /DEBUG)", "Konfiguratorda: Сервис → Параметры → Отладка → protokol seç", "Debaq elementi: \"Клиент\" (толстый/тонкий)", "İstifadəçi hüququ: \"Отладка\" rolu", "Breakpoint qoy və sessiyaya qoşul" })
                    _steps.Items.Add(st);
                sb.AppendLine(":: Fayl bazasını debaq rejimində başlatmaq:");
                sb.AppendLine("\"1cv8.exe\" ENTERPRISE /F\"C:\\Bazalar\\Ticaret\" /DEBUG /DebuggerURL tcp://127.0.0.1:" + port);
                sb.AppendLine();
                sb.AppendLine(":: Konfigurator eyni URL ilə debaq edir:");
                sb.AppendLine("\"1cv8.exe\" DESIGNER /F\"C:\\Bazalar\\Ticaret\" /DebuggerURL tcp://127.0.0.1:" + port);
            }
            else
            {
                foreach (var st in new[] { "default.vrd faylında <debug enable=\"true\"> təyin et", "Veb-serverdə (IIS/Apache) debaq URL-ni aç", "Debaq port (HTTP): " + port, "Konfiguratorda: Отладка → \"Отладка по протоколу HTTP\"", "Veb-klient sessiyasına qoşul" })
                    _steps.Items.Add(st);
                sb.AppendLine(":: default.vrd faylına debaq icazəsi əlavə et:");
                sb.AppendLine("<debug enable=\"true\" url=\"tcp://0.0.0.0:" + port + "\"/>");
                sb.AppendLine();
                sb.AppendLine(":: Firewall:");
                sb.AppendLine("netsh advfirewall firewall add rule name=\"1C Web Debug\" dir=in action=allow protocol=TCP localport=" + port);
            }
            // These closing lines are appended in every mode.
            sb.AppendLine();
            sb.AppendLine(":: Tipik portlar: ragent 1540, klaster 1541, rphost 1560-1591, debaq " + port + " (adətən 1550).");
            sb.AppendLine(":: Təhlükəsizlik: debaq portunu yalnız daxili şəbəkəyə açın, işdən sonra bağlayın.");
            _out.Text = sb.ToString();
            // The count comes from the rebuilt list: 6 in mode 0 and 5 in the other two modes.
            Status = _mode.Text + " üçün " + _steps.Items.Count + " addım hazırlandı (debaq portu " + port + ").";
        }

        private void LoadDemo()
        {
            _server.Text = "SRV-1C";
            _port.Value = 1550;
            // Setting the index raises SelectedIndexChanged, and so runs Build, only when the mode
            // actually changes. The explicit Build below guarantees a rebuild with the new server
            // and port either way.
            _mode.SelectedIndex = 0;
            Build();
            // Math.Min guards against a list shorter than three. In mode 0 there are 6 steps, so
            // exactly the first 3 get ticked.
            for (int i = 0; i < Math.Min(3, _steps.Items.Count); i++) _steps.SetItemChecked(i, true);
            Status = "Nümunə: SRV-1C klient-server bazası, TCP debaq portu 1550, ilk 3 addım tamamlanıb.";
        }

        protected override void PrepareShot() { LoadDemo(); }
    }

    static class Program
    {
        /// <summary>
        /// Windows Forms requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Ky.Run(() => new MainForm());
        }
    }
}
