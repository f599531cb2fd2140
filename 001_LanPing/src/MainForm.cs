/*
 * Builds and runs the dark-themed main window of a LAN probing tool. The user enters IP addresses
 * or ranges, picks a probe channel and timing values, and starts a PingEngine run over the hosts.
 * IpParser parses the input on every edit to show a live preview, then again on start to create
 * one DataTable row per host. While a run is active, a 500 ms Windows Forms timer copies the
 * engine's TargetStats list into _current and rewrites the bound rows and the eight summary
 * labels. A stop, whether from the button or the engine's Completed event, does one final refresh;
 * results can then be copied as tab-separated text, exported as UTF-8 CSV, or turned into a
 * diagnostics report.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace LanPing
{
    /// <summary>主窗体。</summary>
    sealed class MainForm : Form
    {
        // ==================== 外观颜色（深色）====================
        static readonly Color ColorWindow   = Color.FromArgb(0x1e, 0x1f, 0x22);
        static readonly Color ColorPanel    = Color.FromArgb(0x25, 0x27, 0x2b); // 卡片 / 面板底色
        static readonly Color ColorField    = Color.FromArgb(0x2d, 0x30, 0x35); // 输入框底色
        static readonly Color ColorFieldAlt = Color.FromArgb(0x28, 0x2a, 0x2f); // 表格隔行底色
        static readonly Color ColorBorder   = Color.FromArgb(0x3e, 0x42, 0x48);
        static readonly Color ColorHeaderBg = Color.FromArgb(0x34, 0x38, 0x3e);
        static readonly Color ColorText     = Color.FromArgb(0xe8, 0xea, 0xed);
        static readonly Color ColorCaption  = Color.FromArgb(0x9a, 0xa0, 0xa8); // 次要文字
        static readonly Color ColorBrand    = Color.FromArgb(0x58, 0xa6, 0xff); // 品牌蓝
        static readonly Color ColorValue    = Color.FromArgb(0x7a, 0xbe, 0xff); // 主统计数值
        static readonly Color ColorGreen    = Color.FromArgb(0x3f, 0xc4, 0x76);
        static readonly Color ColorAmber    = Color.FromArgb(0xf0, 0xb0, 0x4a);
        static readonly Color ColorRed      = Color.FromArgb(0xf5, 0x60, 0x60);
        static readonly Color ColorGray     = Color.FromArgb(0x8c, 0x92, 0x9a);

        /// <summary>
        /// Fill colours for the start and stop buttons; SetRunningState switches each one to
        /// ColorDisabledBtn while it cannot be clicked.
        /// </summary>
        static readonly Color ColorStartBtn    = Color.FromArgb(0x26, 0x96, 0x52);
        static readonly Color ColorStopBtn     = Color.FromArgb(0xc6, 0x3e, 0x3e);
        static readonly Color ColorDisabledBtn = Color.FromArgb(0x3a, 0x3d, 0x42);
        /// <summary>
        /// Background of selected grid rows, set as DefaultCellStyle.SelectionBackColor in
        /// BuildGrid.
        /// </summary>
        static readonly Color ColorSelect      = Color.FromArgb(0x30, 0x42, 0x5c);

        /// <summary>
        /// These fonts are built once, when the type is initialised, and the controls share them.
        /// Each one goes through MakeFont, so each one scans the installed font families again.
        /// </summary>
        static readonly Font FontUi = MakeFont(9.5f, FontStyle.Regular);
        static readonly Font FontGrid = MakeFont(9.5f, FontStyle.Regular);
        static readonly Font FontBold = MakeFont(9.5f, FontStyle.Bold);
        static readonly Font FontCaption = MakeFont(9.0f, FontStyle.Regular);
        static readonly Font FontStatValue = MakeFont(15.0f, FontStyle.Bold);
        static readonly Font FontStatCaption = MakeFont(9.0f, FontStyle.Regular);
        static readonly Font FontGridHeader = MakeFont(9.5f, FontStyle.Bold);
        static readonly Font FontSmallButton = MakeFont(9.5f, FontStyle.Regular);
        static readonly Font FontToolButton = MakeFont(11.0f, FontStyle.Bold);

        /// <summary>
        /// Tries the preferred family names in order and returns a font for the first one that is
        /// installed, matched case-insensitively. If none is installed, or enumerating fonts
        /// throws, it falls back to the generic sans-serif family, so it never returns null.
        /// </summary>
        static Font MakeFont(float size, FontStyle style)
        {
            // The position in this array is the priority: an earlier name wins even when several
            // of these families are installed.
            string[] names = { "Microsoft YaHei UI", "Microsoft YaHei", "SimHei", "SimSun" };
            try
            {
                using (InstalledFontCollection installed = new InstalledFontCollection())
                {
                    foreach (string n in names)
                    {
                        foreach (FontFamily f in installed.Families)
                        {
                            if (string.Equals(f.Name, n, StringComparison.OrdinalIgnoreCase))
                            {
                                return new Font(f, size, style);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return new Font(FontFamily.GenericSansSerif, size, style);
        }

        // ==================== 控件 ====================
        private TableLayoutPanel _root;
        private TextBox _txtTargets;
        private Label _lblHint;
        private NumericUpDown _numSize;
        private NumericUpDown _numTimeout;
        private NumericUpDown _numInterval;
        private Button _btnLocal;
        private Button _btnClear;
        private Button _btnStart;
        private Button _btnStop;
        private Button _btnExport;
        private Button _btnCopy;
        private Label _lblParse;
        private DataGridView _grid;
        private DataTable _table;
        private Label _lblSummary;
        private Label[] _statValues;

        /// <summary>
        /// A single engine serves every run. Its Completed event is subscribed once in the
        /// constructor, and OnStartClick sets the channel flags again before each Start.
        /// </summary>
        private readonly PingEngine _engine = new PingEngine();
        /// <summary>
        /// Per-target statistics shown in the grid, matched to _table rows by index. It is replaced
        /// with the engine's Targets while running and on stop, and with an empty list on Clear and
        /// on a new Start.
        /// </summary>
        private List<TargetStats> _current = new List<TargetStats>();
        private Timer _uiTimer;
        private Timer _sampleTimer;
        /// <summary>
        /// Folder of the last successful export. It stays empty until the first save, and
        /// OnExportClick then offers the Desktop instead.
        /// </summary>
        private string _lastExportPath = "";
        /// <summary>
        /// Set by StopTest and cleared only after a later Start succeeds. It tells the queued
        /// completion callback that a user stop has already done the final refresh.
        /// </summary>
        private bool _stopping;
        private Button _btnDiagnose;
        /// <summary>
        /// The panel that holds the two side tool buttons. LayoutToolButtons sizes the buttons from
        /// its client area.
        /// </summary>
        private TableLayoutPanel _actionRow;

        /// <summary>
        /// Builds the controls, wires their events, hooks the engine and creates the timers. The
        /// order matters, because each later step uses controls that BuildUi creates.
        /// </summary>
        public MainForm()
        {
            // ------ 尺寸与基础外观 ------
            Size initial = ClientSize;
            // Layout stays suspended while all controls are added, so it runs once at the end. The
            // finally block puts back the client size captured before BuildUi, even if building
            // throws.
            SuspendLayout();
            try
            {
                ClientSize = new Size(1000, 760);
                BuildUi();
            }
            finally
            {
                ClientSize = initial;
                ResumeLayout(true);
                PerformLayout();
            }

            // Must run after BuildUi: every button, the text box and the grid it subscribes to are
            // created there and are null before then.
            WireEvents();

            // ------ 网络模块回调：完成事件 ------
            _engine.Completed += OnEngineCompleted;

            // ------ 定时器：界面刷新（500ms）；速率只由引擎自己的定时器采样 ------
            _uiTimer = new Timer();
            // These are Windows Forms timers, so RefreshDisplay runs on the UI thread between
            // other UI events. The table is therefore updated on the UI thread.
            _uiTimer.Interval = 500;
            // Each tick pulls fresh engine statistics into the table and the summary labels. The
            // timer only runs between a successful start and a stop or completion.
            _uiTimer.Tick += delegate { RefreshDisplay(); };

            _sampleTimer = new Timer();
            _sampleTimer.Interval = 1000;

            // ShowLocalHint runs before SetRunningState(false) because it sets _btnLocal.Tag, and
            // SetRunningState enables that button only when Tag is non-null.
            ShowLocalHint();
            SetRunningState(false);
            _lblParse.ForeColor = ColorGray;
            _lblParse.Text = "把要测的 IP 填进上面的框里，多个 IP 可以一行一个。"; // 始终给出可见的说明文字
            _lblSummary.Text = "就绪：还没有开始测试。";
        }

        /// <summary>
        /// The combo box items are these exact strings, and OnStartClick compares SelectedItem with
        /// them to set the engine flags. The text shown in the list and the choice of channel
        /// therefore always change together.
        /// </summary>
        private const string ChannelNormal = "常规 Ping";
        private const string ChannelSystem = "系统 Ping（备用）";
        private const string ChannelArp = "设备在线检测（ARP，禁 Ping 也能判断）";
        private const string ChannelTcp = "端口探测（TCP，最通用）";

        private bool _warnedSystemPing;

        /// <summary>正在重排按钮大小时避免再次重入。</summary>
        private bool _layoutingButtons;
        private ComboBox _cmbChannel;

        internal static bool SuppressDialogs;

        /// <summary>
        /// Sets the form properties and a one-column root table with three rows: a fixed 286 px
        /// setup area, a result area that takes the remaining height, and a fixed 26 px status
        /// line.
        /// </summary>
        private void BuildUi()
        {
            SuspendLayout();

            Text = "设备通讯检测工具 v1.3  ——  丢包率 / 成功率 / 通信速率";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(1000, 760);
            MinimumSize = new Size(980, 720);
            BackColor = ColorWindow;
            Font = FontUi;
            // With DPI scaling and 96×96 dimensions, every pixel size in this file is authored for
            // 96 DPI and gets scaled up on higher-DPI displays.
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            DoubleBuffered = true;
            Icon = LoadAppIcon();

            _root = new TableLayoutPanel();
            _root.Dock = DockStyle.Fill;
            _root.ColumnCount = 1;
            _root.RowCount = 3;
            _root.Padding = new Padding(12, 10, 12, 8);
            _root.BackColor = ColorWindow;
            _root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _root.RowStyles.Add(new RowStyle(SizeType.Absolute, 286F));
            _root.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            _root.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            _root.Controls.Add(BuildSetupPanel(), 0, 0);
            _root.Controls.Add(BuildResultPanel(), 0, 1);
            _root.Controls.Add(BuildStatusPanel(), 0, 2);
            Controls.Add(_root);

            ResumeLayout(true);
        }

        /// <summary>
        /// Uses the icon associated with the running executable. Any exception yields null instead
        /// of stopping the window from being built.
        /// </summary>
        private static Icon LoadAppIcon()
        {
            try
            {
                // 使用执行文件中内置的图标。
                return Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            }
            catch (Exception) { }
            return null;
        }

        private GroupBox MakeGroup(string text)
        {
            GroupBox g = new GroupBox();
            // The two spaces on each side keep the caption text clear of the group frame line.
            g.Text = "  " + text + "  ";
            g.Font = FontBold;
            g.ForeColor = ColorBrand;
            g.BackColor = ColorPanel;
            g.FlatStyle = FlatStyle.Flat;
            g.Dock = DockStyle.Fill;
            g.Padding = new Padding(10, 6, 10, 8);
            g.Margin = new Padding(0, 0, 0, 6);
            return g;
        }

        private Label MakeCaption(string text)
        {
            Label l = new Label();
            l.Text = text;
            l.Font = FontCaption;
            l.ForeColor = ColorCaption;
            l.AutoSize = false;
            l.Dock = DockStyle.Fill;
            l.TextAlign = ContentAlignment.MiddleLeft;
            l.Margin = new Padding(0, 0, 4, 0);
            return l;
        }

        /// <summary>
        /// Builds a flat, borderless action button. Hover lightens the base colour by 20% and press
        /// darkens it by 8%; UseVisualStyleBackColor is off so the custom BackColor is actually
        /// painted.
        /// </summary>
        private Button MakeBigButton(string text, Color back)
        {
            Button b = new Button();
            b.Text = text;
            b.Font = FontToolButton;
            b.BackColor = back;
            b.ForeColor = ColorText;
            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderSize = 0;
            b.FlatAppearance.MouseOverBackColor = ControlPaint.Light(back, 0.20f);
            b.FlatAppearance.MouseDownBackColor = ControlPaint.Dark(back, 0.08f);
            b.Cursor = Cursors.Hand;
            b.UseVisualStyleBackColor = false;
            return b;
        }

        /// <summary>
        /// Flat button with a 1-colour border on the window background. It is used as-is in the
        /// summary row and as the base of MakeBigToolButton.
        /// </summary>
        private Button MakeSmallButton(string text)
        {
            Button b = new Button();
            b.Text = text;
            b.Font = FontUi;
            b.BackColor = ColorWindow;
            b.ForeColor = ColorText;
            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderColor = ColorBorder;
            b.FlatAppearance.MouseOverBackColor = ColorHeaderBg;
            b.Cursor = Cursors.Hand;
            b.UseVisualStyleBackColor = false;
            return b;
        }

        /// <summary>
        /// A small button with the larger bold tool font and a 44 px minimum height, so the two
        /// side buttons stay tall even in a short row.
        /// </summary>
        private Button MakeBigToolButton(string text)
        {
            Button b = MakeSmallButton(text);
            b.Font = FontToolButton;
            b.AutoSize = false;
            b.MinimumSize = new Size(0, 44);
            return b;
        }

        /// <summary>把“加入本机网段”和“清空重填”在各自行内居中摆放，保证等高等宽。</summary>
        private void LayoutToolButtons()
        {
            // Guards against re-entry: SetBounds below can resize children and raise SizeChanged
            // again, which calls this method back.
            if (_layoutingButtons)
            {
                return;
            }
            // SizeChanged and Load can fire before BuildSetupPanel has assigned these fields, so
            // the method returns quietly until all three exist.
            if (_actionRow == null || _btnLocal == null || _btnClear == null)
            {
                return;
            }
            _layoutingButtons = true;
            try
            {
                int cw = _actionRow.ClientSize.Width;
                int rowH = _actionRow.ClientSize.Height;
                // Skips sizing while the panel is still collapsed or tiny, which avoids zero or
                // negative button heights.
                if (cw < 60 || rowH < 40)
                {
                    return;
                }
                // Splits the height into two equal buttons with the remainder as a gap. For rowH
                // 120, btnH is 55: the top button spans 0–55 and the bottom one 65–120, leaving 10
                // px. For an odd height of 121 the gap becomes 11 px.
                int btnH = (rowH - 10) / 2;
                _btnLocal.SetBounds(0, 0, cw, btnH);
                _btnClear.SetBounds(0, rowH - btnH, cw, btnH);
            }
            finally
            {
                _layoutingButtons = false;
            }
        }

        /// <summary>
        /// Common dark styling for inputs. Callers may override Font or Margin afterwards, as
        /// _txtTargets does.
        /// </summary>
        private static void StyleInput(Control control)
        {
            control.Font = FontUi;
            control.BackColor = ColorField;
            control.ForeColor = ColorText;
            control.Margin = new Padding(0, 3, 8, 3);
        }

        /// <summary>把 NumericUpDown 的内嵌调节钮（UpDownButtons）从浅色系统样式改成深色。</summary>
        private static void DarkenSpinner(NumericUpDown box)
        {
            // First pass: recolours every child, which covers the edit box. The spin buttons
            // ignore BackColor when the system draws them, hence the Paint hook below.
            foreach (Control child in box.Controls)
            {
                child.BackColor = ColorHeaderBg;
                child.ForeColor = ColorText;
            }

            try
            {
                // The spin-button child's class is not public, so it is found by its runtime type
                // name. If no child matches, nothing more is done and the default look remains.
                Control spinButtons = null;
                foreach (Control child in box.Controls)
                {
                    if (child.GetType().Name == "UpDownButtons")
                    {
                        spinButtons = child;
                        break;
                    }
                }
                if (spinButtons == null)
                {
                    return;
                }

                // Looks up the Paint event through reflection, including non-public bindings, on
                // the child's actual type.
                EventInfo evt = spinButtons.GetType().GetEvent("Paint",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (evt == null)
                {
                    return;
                }

                // Binds the static PaintUpDownButtons by name. If that method were renamed,
                // GetMethod would return null, CreateDelegate would throw, and the catch would
                // leave the default painting in place.
                Delegate handler = Delegate.CreateDelegate(
                    evt.EventHandlerType,
                    typeof(MainForm).GetMethod("PaintUpDownButtons",
                        BindingFlags.Static | BindingFlags.NonPublic));
                // Removing before adding means a second call for the same box does not attach the
                // handler twice.
                evt.RemoveEventHandler(spinButtons, handler);
                evt.AddEventHandler(spinButtons, handler);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Fills the whole button area with the header colour, covering whatever was drawn before,
        /// then draws an up arrow in the top half and a down arrow in the bottom half. For an odd
        /// height such as 21, the top half is 10 px and the bottom half 11 px.
        /// </summary>
        private static void PaintUpDownButtons(object sender, PaintEventArgs e)
        {
            Control ctrl = sender as Control;
            if (ctrl == null)
            {
                return;
            }

            using (SolidBrush backBrush = new SolidBrush(ColorHeaderBg))
            {
                e.Graphics.FillRectangle(backBrush, ctrl.ClientRectangle);
            }

            int half = ctrl.Height / 2;
            DrawArrow(e.Graphics, new Rectangle(0, 0, ctrl.Width, half), true);
            DrawArrow(e.Graphics, new Rectangle(0, half, ctrl.Width, ctrl.Height - half), false);
        }

        /// <summary>
        /// Draws a small filled triangle centred in bounds. Its width is bounds.Width − 4, clamped
        /// to 3–7 px, and its height is half of that, at least 2. For a 16×10 box at the origin:
        /// arrowW 7, arrowH 3, centre (8,5), up points (8,4), (5,6) and (11,6). The down arrow is
        /// shifted 1 px lower.
        /// </summary>
        private static void DrawArrow(Graphics graphics, Rectangle bounds, bool up)
        {
            int arrowW = Math.Max(3, Math.Min(bounds.Width - 4, 7));
            int arrowH = Math.Max(2, arrowW / 2);
            int cx = bounds.Left + bounds.Width / 2;
            int cy = bounds.Top + bounds.Height / 2;

            Point[] points = up
                ? new[]
                {
                    new Point(cx, cy - arrowH / 2),
                    new Point(cx - arrowW / 2, cy + arrowH / 2),
                    new Point(cx + arrowW / 2, cy + arrowH / 2),
                }
                : new[]
                {
                    new Point(cx, cy + arrowH / 2 + 1),
                    new Point(cx - arrowW / 2, cy - arrowH / 2 + 1),
                    new Point(cx + arrowW / 2, cy - arrowH / 2 + 1),
                };

            using (SolidBrush brush = new SolidBrush(ColorCaption))
            {
                graphics.FillPolygon(brush, points);
            }
        }

        /// <summary>
        /// Applies input styling and a fixed height, then darkens the spin buttons. DarkenSpinner
        /// must come after the box exists with its children.
        /// </summary>
        private static void StyleNumberBox(NumericUpDown box, int height)
        {
            StyleInput(box);
            box.Height = height;
            DarkenSpinner(box);
        }

        /// <summary>根据按钮文字实际宽度计算合适的按钮尺寸。</summary>
        private static Size MeasureButton(string text, Font font)
        {
            Size s = TextRenderer.MeasureText(text, font);
            int w = s.Width + 36; // 左右内边距
            int h = Math.Max(24, s.Height + 10);
            return new Size(w, h);
        }

        /// <summary>
        /// Lays out the input area as two columns and four rows: the targets box with the side
        /// buttons in the stretching row, then a 22 px hint, a 40 px parse preview and a 44 px
        /// parameter row. The last three rows span both columns.
        /// </summary>
        private Control BuildSetupPanel()
        {
            GroupBox box = MakeGroup("① 填写要检测的 IP 地址（可以一次填一个，也可以一次填很多个）");

            TableLayoutPanel body = new TableLayoutPanel();
            body.Dock = DockStyle.Fill;
            body.ColumnCount = 2;
            body.RowCount = 4;
            body.BackColor = ColorPanel;
            body.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            body.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 236F));
            body.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            body.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            body.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            body.RowStyles.Add(new RowStyle(SizeType.Absolute, 44F));

            // 输入框
            _txtTargets = new TextBox();
            _txtTargets.Multiline = true;
            _txtTargets.ScrollBars = ScrollBars.Vertical;
            _txtTargets.WordWrap = false;
            _txtTargets.Dock = DockStyle.Fill;
            StyleInput(_txtTargets);
            _txtTargets.Margin = new Padding(0, 0, 0, 6);
            // Replaces the font that StyleInput set with a slightly larger 10 pt one for easier
            // reading of addresses.
            _txtTargets.Font = MakeFont(10.0f, FontStyle.Regular);

            // 右侧两个按钮
            TableLayoutPanel sideButtons = new TableLayoutPanel();
            sideButtons.Dock = DockStyle.Fill;
            sideButtons.ColumnCount = 1;
            sideButtons.RowCount = 2;
            sideButtons.BackColor = ColorPanel;
            sideButtons.Margin = new Padding(10, 0, 0, 6);
            sideButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            sideButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            sideButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));

            _btnLocal = MakeBigToolButton("加入本机网段");
            _btnLocal.Dock = DockStyle.Fill;
            _btnLocal.Margin = new Padding(0, 0, 0, 5);

            _btnClear = MakeBigToolButton("清空重填");
            _btnClear.Dock = DockStyle.Fill;
            _btnClear.Margin = new Padding(0, 5, 0, 0);

            sideButtons.Controls.Add(_btnLocal, 0, 0);
            sideButtons.Controls.Add(_btnClear, 0, 1);

            _actionRow = sideButtons; // 供 SizeChanged 时原地（不依赖外层布局）重排两个工具按钮
            sideButtons.SizeChanged += delegate { LayoutToolButtons(); };

            // 提示
            _lblHint = new Label();
            _lblHint.Dock = DockStyle.Fill;
            _lblHint.Font = FontCaption;
            _lblHint.ForeColor = ColorCaption;
            _lblHint.TextAlign = ContentAlignment.MiddleLeft;
            _lblHint.Margin = new Padding(0, 0, 0, 0);
            _lblHint.Text = "一行填一个，例如：192.168.1.1";

            // 按钮下方：解析结果预览
            _lblParse = new Label();
            _lblParse.Dock = DockStyle.Fill;
            _lblParse.Font = FontBold;
            _lblParse.TextAlign = ContentAlignment.MiddleLeft;
            _lblParse.Margin = new Padding(0, 0, 0, 0);

            // 参数行
            TableLayoutPanel paramRow = new TableLayoutPanel();
            paramRow.Dock = DockStyle.Fill;
            paramRow.ColumnCount = 6;
            paramRow.RowCount = 1;
            paramRow.BackColor = ColorPanel;
            paramRow.Margin = new Padding(0);
            paramRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 76F));
            paramRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 84F));
            paramRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 96F));
            paramRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90F));
            paramRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 62F));
            paramRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 84F));

            // These bounds limit what OnStartClick passes to the engine after an int cast: payload
            // 0–65500 bytes in steps of 8 (default 32), timeout 100–10000 ms, and interval
            // 200–60000 ms.
            _numSize = new NumericUpDown();
            _numSize.Minimum = 0;
            _numSize.Maximum = 65500;
            _numSize.Value = 32;
            _numSize.Increment = 8;
            _numSize.TextAlign = HorizontalAlignment.Right;
            StyleNumberBox(_numSize, 28);

            _numTimeout = new NumericUpDown();
            _numTimeout.Minimum = 100;
            _numTimeout.Maximum = 10000;
            _numTimeout.Value = 1000;
            _numTimeout.Increment = 100;
            _numTimeout.TextAlign = HorizontalAlignment.Right;
            StyleNumberBox(_numTimeout, 28);

            _numInterval = new NumericUpDown();
            _numInterval.Minimum = 200;
            _numInterval.Maximum = 60000;
            _numInterval.Value = 1000;
            _numInterval.Increment = 200;
            _numInterval.TextAlign = HorizontalAlignment.Right;
            StyleNumberBox(_numInterval, 28);

            // The captions and boxes read as one sentence across the columns, finished by the
            // "毫秒探测一次" caption that sits in advancedRow's second column. The column widths here
            // add up to 492 px, inside the 520 px cell that holds this row.
            paramRow.Controls.Add(MakeCaption("每次发送"), 0, 0);
            paramRow.Controls.Add(_numSize, 1, 0);
            paramRow.Controls.Add(MakeCaption("字节，等应答"), 2, 0);
            paramRow.Controls.Add(_numTimeout, 3, 0);
            paramRow.Controls.Add(MakeCaption("毫秒；每"), 4, 0);
            paramRow.Controls.Add(_numInterval, 5, 0);

            // 探测通道
            TableLayoutPanel channelRow = new TableLayoutPanel();
            channelRow.Dock = DockStyle.Fill;
            channelRow.ColumnCount = 2;
            channelRow.RowCount = 1;
            channelRow.BackColor = ColorPanel;
            channelRow.Margin = new Padding(0);
            channelRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 104F));
            channelRow.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            channelRow.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            Label lblChannel = MakeCaption("探测通道");
            lblChannel.Margin = new Padding(0, 0, 6, 0);
            _cmbChannel = new ComboBox();
            _cmbChannel.DropDownStyle = ComboBoxStyle.DropDownList;
            _cmbChannel.Font = FontCaption;
            _cmbChannel.BackColor = ColorField;
            _cmbChannel.ForeColor = ColorText;
            _cmbChannel.FlatStyle = FlatStyle.Flat;
            _cmbChannel.Dock = DockStyle.Fill;
            _cmbChannel.Margin = new Padding(0, 3, 0, 3);
            // TCP is added first, so SelectedIndex 0 below makes it the default channel.
            _cmbChannel.Items.Add(ChannelTcp);
            _cmbChannel.Items.Add(ChannelNormal);
            _cmbChannel.Items.Add(ChannelArp);
            _cmbChannel.Items.Add(ChannelSystem);
            _cmbChannel.SelectedIndex = 0;
            ToolTip channelTip = new ToolTip();
            channelTip.SetToolTip(_cmbChannel,
                "端口探测（默认）：不发 Ping，试连对方常见端口判断在线，最通用。\r\n" +
                "常规 Ping：软件自己发 Ping，能测延迟/丢包/速率，但需要本机允许发包。\r\n" +
                "设备在线检测：用 ARP 查设备在不在线，可显示 MAC 地址。\r\n" +
                "系统 Ping：改用 Windows 自带的 ping 命令探测。");
            channelRow.Controls.Add(lblChannel, 0, 0);
            channelRow.Controls.Add(_cmbChannel, 1, 0);

            TableLayoutPanel advancedRow = new TableLayoutPanel();
            advancedRow.Dock = DockStyle.Fill;
            advancedRow.ColumnCount = 3;
            advancedRow.RowCount = 1;
            advancedRow.BackColor = ColorPanel;
            advancedRow.Margin = new Padding(0);
            // Fixed widths for the parameter sentence and its trailing caption; the channel picker
            // takes whatever width is left.
            advancedRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 520F));
            advancedRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            advancedRow.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            advancedRow.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            advancedRow.Controls.Add(paramRow, 0, 0);
            advancedRow.Controls.Add(MakeCaption("毫秒探测一次"), 1, 0);
            advancedRow.Controls.Add(channelRow, 2, 0);

            body.Controls.Add(_txtTargets, 0, 0);
            body.Controls.Add(sideButtons, 1, 0);
            body.Controls.Add(_lblHint, 0, 1);
            body.SetColumnSpan(_lblHint, 2);
            body.Controls.Add(_lblParse, 0, 2);
            body.SetColumnSpan(_lblParse, 2);
            body.Controls.Add(advancedRow, 0, 3);
            body.SetColumnSpan(advancedRow, 2);

            box.Controls.Add(body);
            return box;
        }

        /// <summary>
        /// Stacks the result area: a 58 px button row, a 100 px statistics block, the grid filling
        /// the remaining height, and a 32 px summary and actions row.
        /// </summary>
        private Control BuildResultPanel()
        {
            GroupBox box = MakeGroup("② 点“开始测试”，下面会实时显示每个 IP 的结果");

            TableLayoutPanel body = new TableLayoutPanel();
            body.Dock = DockStyle.Fill;
            body.ColumnCount = 1;
            body.RowCount = 4;
            body.BackColor = ColorPanel;
            body.RowStyles.Add(new RowStyle(SizeType.Absolute, 58F));
            body.RowStyles.Add(new RowStyle(SizeType.Absolute, 100F));
            body.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            body.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));

            body.Controls.Add(BuildButtonRow(), 0, 0);
            body.Controls.Add(BuildStatsPanel(), 0, 1);
            body.Controls.Add(BuildGrid(), 0, 2);
            body.Controls.Add(BuildSummaryRow(), 0, 3);

            box.Controls.Add(body);
            return box;
        }

        private Control BuildButtonRow()
        {
            TableLayoutPanel row = new TableLayoutPanel();
            row.Dock = DockStyle.Fill;
            row.ColumnCount = 3;
            row.RowCount = 1;
            row.BackColor = ColorPanel;
            row.Margin = new Padding(0, 4, 0, 4);
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 168F));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 168F));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            _btnStart = MakeBigButton("开始测试", ColorStartBtn);
            _btnStart.Dock = DockStyle.Fill;
            _btnStart.Margin = new Padding(0, 0, 10, 0);

            _btnStop = MakeBigButton("结束测试", ColorStopBtn);
            _btnStop.Dock = DockStyle.Fill;
            _btnStop.Margin = new Padding(0, 0, 10, 0);

            Label tip = new Label();
            tip.Dock = DockStyle.Fill;
            tip.Font = FontCaption;
            tip.ForeColor = ColorCaption;
            tip.TextAlign = ContentAlignment.MiddleLeft;
            tip.Text = "开始后可以随时点“结束测试”，结果会保留，可以直接导出。";
            tip.Margin = new Padding(6, 0, 0, 0);

            row.Controls.Add(_btnStart, 0, 0);
            row.Controls.Add(_btnStop, 1, 0);
            row.Controls.Add(tip, 2, 0);
            return row;
        }

        /// <summary>
        /// Builds a 4×4 grid of eight caption/value pairs. Entry i goes to column i % 4, with its
        /// caption on row (i / 4) * 2 and its value on the row below. For example, i = 5 gives
        /// column 1, rows 2 and 3. UpdateStats writes to _statValues by these same indices 0–7, so
        /// reordering captions changes what each label shows.
        /// </summary>
        private Control BuildStatsPanel()
        {
            string[] captions = { "目标数量", "总发送 / 总接收", "总成功率", "总丢包率", "总通信速率", "平均延迟", "最快 / 最慢", "网络抖动" };

            TableLayoutPanel row = new TableLayoutPanel();
            row.Dock = DockStyle.Fill;
            row.ColumnCount = 4;
            row.RowCount = 4;
            row.BackColor = ColorWindow;
            row.Margin = new Padding(0, 0, 0, 6);
            row.Padding = new Padding(6, 4, 6, 2);
            row.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
            for (int c = 0; c < 4; c++)
            {
                row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            }

            row.RowStyles.Add(new RowStyle(SizeType.Absolute, 15F));
            row.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            row.RowStyles.Add(new RowStyle(SizeType.Absolute, 15F));
            row.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));

            _statValues = new Label[captions.Length];
            for (int i = 0; i < captions.Length; i++)
            {
                int bigRow = i / 4;
                int col = i % 4;

                Label cap = new Label();
                cap.Text = captions[i];
                cap.Font = FontStatCaption;
                cap.ForeColor = ColorCaption;
                cap.BackColor = ColorWindow;
                cap.Dock = DockStyle.Fill;
                cap.AutoSize = false;
                cap.TextAlign = ContentAlignment.BottomLeft;
                cap.Margin = new Padding(4, 0, 4, 0);

                Label val = new Label();
                val.Text = "—";
                val.Font = FontStatValue;
                val.ForeColor = ColorValue;
                val.BackColor = ColorWindow;
                val.Dock = DockStyle.Fill;
                val.AutoSize = false;
                val.TextAlign = ContentAlignment.TopLeft;
                val.Margin = new Padding(4, 0, 4, 2);
                val.AutoEllipsis = true;

                row.Controls.Add(cap, col, bigRow * 2);
                row.Controls.Add(val, col, bigRow * 2 + 1);
                _statValues[i] = val;
            }
            return row;
        }

        /// <summary>
        /// The DataTable column names are the keys that OnStartClick, RefreshDisplay, copy and CSV
        /// export use. The grid binds to them through DataPropertyName with AutoGenerateColumns
        /// off, so only the columns added below appear.
        /// </summary>
        private Control BuildGrid()
        {
            _table = new DataTable();
            _table.Columns.Add("IP地址", typeof(string));
            _table.Columns.Add("状态", typeof(string));
            _table.Columns.Add("发送", typeof(int));
            _table.Columns.Add("接收", typeof(int));
            _table.Columns.Add("丢失", typeof(int));
            _table.Columns.Add("丢包率", typeof(string));
            _table.Columns.Add("成功率", typeof(string));
            _table.Columns.Add("平均延迟", typeof(string));
            _table.Columns.Add("最快", typeof(string));
            _table.Columns.Add("最慢", typeof(string));
            _table.Columns.Add("抖动", typeof(string));
            _table.Columns.Add("通信速率", typeof(string));
            _table.Columns.Add("MAC 地址", typeof(string));

            _grid = new DataGridView();
            _grid.Dock = DockStyle.Fill;
            _grid.Margin = new Padding(0, 0, 0, 4);
            _grid.AutoGenerateColumns = false;
            _grid.ReadOnly = true;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.AllowUserToResizeRows = false;
            _grid.EditMode = DataGridViewEditMode.EditProgrammatically;
            _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _grid.MultiSelect = true;
            _grid.RowHeadersVisible = false;
            _grid.BackgroundColor = ColorField;
            _grid.GridColor = ColorBorder;
            _grid.BorderStyle = BorderStyle.FixedSingle;
            _grid.Font = FontGrid;
            _grid.ColumnHeadersDefaultCellStyle.Font = FontGridHeader;
            _grid.ColumnHeadersDefaultCellStyle.BackColor = ColorHeaderBg;
            _grid.ColumnHeadersDefaultCellStyle.ForeColor = ColorText;
            _grid.ColumnHeadersDefaultCellStyle.SelectionBackColor = ColorHeaderBg;
            _grid.ColumnHeadersDefaultCellStyle.SelectionForeColor = ColorText;
            _grid.ColumnHeadersHeight = 34;
            _grid.EnableHeadersVisualStyles = false;
            _grid.RowTemplate.Height = 27;
            _grid.AlternatingRowsDefaultCellStyle.BackColor = ColorFieldAlt;
            _grid.DefaultCellStyle.SelectionBackColor = ColorSelect;
            _grid.DefaultCellStyle.SelectionForeColor = ColorText;
            // In Fill mode the columns share the width in proportion to their FillWeight; the
            // Width values passed to AddColumn only act as starting widths.
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _grid.AllowUserToOrderColumns = false;

            AddColumn(_grid, "IP地址", "IP 地址", 130, 14F, DataGridViewContentAlignment.MiddleLeft);
            AddColumn(_grid, "状态", "状态", 80, 8F, DataGridViewContentAlignment.MiddleCenter);
            AddColumn(_grid, "发送", "发送", 70, 7F, DataGridViewContentAlignment.MiddleRight);
            AddColumn(_grid, "接收", "接收", 70, 7F, DataGridViewContentAlignment.MiddleRight);
            AddColumn(_grid, "丢失", "丢失", 70, 7F, DataGridViewContentAlignment.MiddleRight);
            AddColumn(_grid, "丢包率", "丢包率", 80, 8F, DataGridViewContentAlignment.MiddleRight);
            AddColumn(_grid, "成功率", "成功率", 80, 8F, DataGridViewContentAlignment.MiddleRight);
            AddColumn(_grid, "平均延迟", "平均延迟", 95, 10F, DataGridViewContentAlignment.MiddleRight);
            AddColumn(_grid, "最快", "最快", 80, 8F, DataGridViewContentAlignment.MiddleRight);
            AddColumn(_grid, "最慢", "最慢", 80, 8F, DataGridViewContentAlignment.MiddleRight);
            AddColumn(_grid, "抖动", "抖动", 80, 8F, DataGridViewContentAlignment.MiddleRight);
            AddColumn(_grid, "通信速率", "通信速率", 100, 11F, DataGridViewContentAlignment.MiddleRight);
            // The MAC column is headed "MAC／依据" because RefreshDisplay shows the ArpNote text in
            // it when no MAC is known.
            AddColumn(_grid, "MAC 地址", "MAC／依据", 150, 13F, DataGridViewContentAlignment.MiddleCenter);

            _grid.DataSource = _table;
            return _grid;
        }

        private static void AddColumn(DataGridView grid, string property, string header, int width, float weight,
            DataGridViewContentAlignment align)
        {
            DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
            c.Name = property;
            c.HeaderText = header;
            c.DataPropertyName = property;
            c.Width = width;
            c.FillWeight = weight;
            // Sorting is disabled so the display order always equals the table order.
            // RefreshDisplay and OnCellFormatting match grid row i to _current[i] by index, and a
            // sorted view would colour and update the wrong rows.
            c.SortMode = DataGridViewColumnSortMode.NotSortable;
            c.DefaultCellStyle.Alignment = align;
            grid.Columns.Add(c);
        }

        /// <summary>
        /// Builds the summary label and three action buttons. With a right-to-left flow, the
        /// first-added export button sits at the far right, copy sits to its left, and diagnose is
        /// leftmost.
        /// </summary>
        private Control BuildSummaryRow()
        {
            _btnExport = MakeSmallButton("导出结果(Excel)");
            _btnExport.Font = FontSmallButton;
            _btnExport.AutoSize = true;
            _btnExport.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _btnExport.Padding = new Padding(12, 0, 12, 0);
            // The measured minimum width keeps auto-sizing from shrinking the button below its
            // text plus padding.
            _btnExport.MinimumSize = new Size(MeasureButton(_btnExport.Text, _btnExport.Font).Width, 26);
            _btnExport.Margin = new Padding(10, 0, 0, 0);

            _btnCopy = MakeSmallButton("复制结果");
            _btnCopy.Font = FontSmallButton;
            _btnCopy.AutoSize = true;
            _btnCopy.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _btnCopy.Padding = new Padding(12, 0, 12, 0);
            _btnCopy.MinimumSize = new Size(MeasureButton(_btnCopy.Text, _btnCopy.Font).Width, 26);
            _btnCopy.Margin = new Padding(10, 0, 0, 0);

            _btnDiagnose = MakeSmallButton("网络诊断");
            _btnDiagnose.Font = FontSmallButton;
            _btnDiagnose.AutoSize = true;
            _btnDiagnose.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _btnDiagnose.Padding = new Padding(12, 0, 12, 0);
            _btnDiagnose.MinimumSize = new Size(MeasureButton(_btnDiagnose.Text, _btnDiagnose.Font).Width, 26);
            _btnDiagnose.Margin = new Padding(10, 0, 0, 0);

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            buttons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.WrapContents = false;
            buttons.BackColor = ColorPanel;
            buttons.Margin = new Padding(0);
            buttons.Controls.Add(_btnExport);
            buttons.Controls.Add(_btnCopy);
            buttons.Controls.Add(_btnDiagnose);

            TableLayoutPanel row = new TableLayoutPanel();
            row.Dock = DockStyle.Fill;
            row.ColumnCount = 2;
            row.RowCount = 1;
            row.BackColor = ColorPanel;
            row.Margin = new Padding(0);
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            _lblSummary = new Label();
            _lblSummary.Dock = DockStyle.Fill;
            _lblSummary.Font = FontCaption;
            _lblSummary.ForeColor = ColorCaption;
            _lblSummary.TextAlign = ContentAlignment.MiddleLeft;
            _lblSummary.AutoEllipsis = true;
            _lblSummary.Margin = new Padding(2, 0, 6, 0);

            row.Controls.Add(_lblSummary, 0, 0);
            row.Controls.Add(buttons, 1, 0);
            return row;
        }

        private Control BuildStatusPanel()
        {
            Label tip = new Label();
            tip.Dock = DockStyle.Fill;
            tip.Font = FontCaption;
            tip.ForeColor = ColorCaption;
            tip.TextAlign = ContentAlignment.MiddleLeft;
            tip.Margin = new Padding(2, 0, 0, 0);
            tip.Text = "提示：Ping 只是看网络通不通、快不快；如果对方开了防火墙禁止 Ping，就会显示丢包，这不代表设备坏了。";
            return tip;
        }

        // ==================== 事件绑定 ====================

        private void WireEvents()
        {
            _btnStart.Click += OnStartClick;
            _btnStop.Click += OnStopClick;
            _btnClear.Click += OnClearClick;
            _btnLocal.Click += OnLocalClick;
            _btnExport.Click += OnExportClick;
            _btnCopy.Click += OnCopyClick;
            _btnDiagnose.Click += OnDiagnoseClick;

            _txtTargets.TextChanged += delegate { UpdateParsePreview(); };
            // The targets box and the side buttons share a row, so a resize of the box also
            // re-runs the button layout.
            _txtTargets.SizeChanged += delegate { LayoutToolButtons(); };
            _grid.CellFormatting += OnCellFormatting;
            FormClosing += OnFormClosing;
            // Load fires once the window handle exists, so ApplyDarkWindowChrome can use Handle
            // and LayoutToolButtons sees real sizes.
            Load += delegate
            {
                ApplyDarkWindowChrome();
                LayoutToolButtons();
            };
        }

        /// <summary>把输入框 / 表格的滚动条与标题栏改成深色；老系统上失败也没关系。</summary>
        private void ApplyDarkWindowChrome()
        {
            try
            {
                // The theme is only applied to controls whose handles already exist; calling
                // Handle on the others would force their creation early.
                if (_txtTargets.IsHandleCreated)
                {
                    SetWindowTheme(_txtTargets.Handle, "DarkMode_Explorer", null);
                }
                if (_grid.IsHandleCreated)
                {
                    SetWindowTheme(_grid.Handle, "DarkMode_Explorer", null);
                }
            }
            catch (Exception) { }

            try
            {
                int enabled = 1;
                // Attribute 20 is tried first, and a non-zero HRESULT falls back to 19. Any
                // exception, such as a missing DLL entry point on older systems, is swallowed so
                // the window still opens.
                if (DwmSetWindowAttribute(Handle, 20 /* DWMWA_USE_IMMERSIVE_DARK_MODE */, ref enabled, sizeof(int)) != 0)
                {
                    // Windows 10 早期版本使用旧属性
                    DwmSetWindowAttribute(Handle, 19, ref enabled, sizeof(int));
                }
            }
            catch (Exception) { }
        }

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        private static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int value, int size);

        /// <summary>
        /// Shows the local IP in the hint and stores the local range text in _btnLocal.Tag. With no
        /// range, the button is disabled and Tag is null; OnLocalClick and SetRunningState both
        /// check that Tag.
        /// </summary>
        private void ShowLocalHint()
        {
            string localNet = IpParser.GetLocalSubnet();
            string rangeText = IpParser.ToRangeText(localNet);
            string localIp = IpParser.GetLocalAddress();

            StringBuilder sb = new StringBuilder();
            sb.Append("一行填一个；也可以写 192.168.1.1-254 这样的段，或用逗号隔开多个。");
            if (!string.IsNullOrEmpty(localIp))
            {
                sb.Append("　本机 IP：" + localIp);
            }
            _lblHint.Text = sb.ToString();

            if (!string.IsNullOrEmpty(rangeText))
            {
                _btnLocal.Text = "加入本机网段";
                _btnLocal.Tag = rangeText;
                ToolTip tip = new ToolTip();
                tip.SetToolTip(_btnLocal, "点一下自动填入本机所在网段：" + rangeText + "（最多 1024 个地址）");
            }
            else
            {
                _btnLocal.Enabled = false;
                _btnLocal.Tag = null;
            }
        }

        /// <summary>实时解析输入框内容，在“开始测试”之前就给出预览，避免用户不知道填得对不对。</summary>
        private void UpdateParsePreview()
        {
            string text = _txtTargets.Text;
            if (string.IsNullOrEmpty(text.Trim()))
            {
                _lblParse.ForeColor = ColorGray;
                _lblParse.Text = "把要测的 IP 填进上面的框里，多个 IP 可以一行一个。";
                return;
            }

            ParseResult parsed = IpParser.Parse(text);
            // Zero hosts with zero errors does not stop here; it falls through and shows a green
            // count of 0.
            if (parsed.Hosts.Count == 0 && parsed.Errors.Count > 0)
            {
                _lblParse.ForeColor = ColorRed;
                _lblParse.Text = "⚠ 没有识别到有效的 IP：" + Join(parsed.Errors, 2);
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("✔ 已识别 " + parsed.Hosts.Count + " 个待测目标");
            if (parsed.Hosts.Count > 0)
            {
                sb.Append("（" + parsed.Hosts[0]);
                if (parsed.Hosts.Count > 1)
                {
                    sb.Append(" … " + parsed.Hosts[parsed.Hosts.Count - 1]);
                }
                sb.Append("）");
            }
            if (parsed.Errors.Count > 0)
            {
                sb.Append("，已忽略 " + parsed.Errors.Count + " 项：" + Join(parsed.Errors, 2));
                _lblParse.ForeColor = ColorAmber;
            }
            else
            {
                _lblParse.ForeColor = ColorGreen;
            }
            _lblParse.Text = sb.ToString();
        }

        /// <summary>
        /// Joins at most max items with a full-width semicolon and adds " 等" when more items exist.
        /// For a, b, c with max 2, the result is "a；b 等"; an empty list gives an empty string.
        /// </summary>
        private static string Join(List<string> items, int max)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < items.Count && i < max; i++)
            {
                if (i > 0)
                {
                    sb.Append("；");
                }
                sb.Append(items[i]);
            }
            if (items.Count > max)
            {
                sb.Append(" 等");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends the stored local range to the targets box. Setting Text raises TextChanged, so
        /// the parse preview updates by itself.
        /// </summary>
        private void OnLocalClick(object sender, EventArgs e)
        {
            string rangeText = _btnLocal.Tag as string;
            if (string.IsNullOrEmpty(rangeText))
            {
                MessageBox.Show(this, "没有检测到本机的局域网网段，请手动填写要测试的 IP。", "提示",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string current = _txtTargets.Text;
            if (!string.IsNullOrEmpty(current) && current.Trim().Length > 0)
            {
                // Adds a line break only when the existing text does not already end with one, so
                // no blank line appears between entries.
                string sep = current.EndsWith("\n") ? "" : Environment.NewLine;
                _txtTargets.Text = current + sep + rangeText;
            }
            else
            {
                _txtTargets.Text = rangeText;
            }
            // Moves the caret to the end and scrolls there, so the newly added range is visible.
            _txtTargets.SelectionStart = _txtTargets.TextLength;
            _txtTargets.ScrollToCaret();
        }

        /// <summary>
        /// Refused while a run is active; otherwise it empties the input, the table and _current,
        /// and resets all statistic labels to dashes.
        /// </summary>
        private void OnClearClick(object sender, EventArgs e)
        {
            if (_engine.IsRunning)
            {
                MessageBox.Show(this, "请先点“结束测试”，再清空列表。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            _txtTargets.Clear();
            _table.Rows.Clear();
            _current = new List<TargetStats>();
            _lblSummary.Text = "已清空，可以重新填写 IP。";
            UpdateStats(null);
        }

        private void OnStartClick(object sender, EventArgs e)
        {
            // Ignores repeated clicks while a run is active; the start button is also disabled
            // then.
            if (_engine.IsRunning)
            {
                return;
            }

            // The text is parsed again here instead of reusing the preview, so the hosts always
            // reflect the current contents of the box.
            ParseResult parsed = IpParser.Parse(_txtTargets.Text);
            if (parsed.Hosts.Count == 0)
            {
                string msg = "还没有填写有效的 IP 地址。\n\n请在输入框里一行填一个 IP，例如：\n192.168.1.1\n192.168.1.2" +
                             "\n\n也可以点右边的“加入本机网段”自动填入。";
                if (parsed.Errors.Count > 0)
                {
                    msg += "\n\n无法识别的内容：" + Join(parsed.Errors, 3);
                }
                MessageBox.Show(this, msg, "请先填写 IP", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _txtTargets.Focus();
                return;
            }

            int count = parsed.Hosts.Count;
            // Above 64 targets the user must confirm, and Cancel leaves the table and engine
            // untouched.
            if (count > 64)
            {
                DialogResult ask = MessageBox.Show(this,
                    "这次要测试 " + count + " 个 IP。\n\n数量较多时每台设备的探测间隔会变长，速度统计仅供参考。\n是否继续？",
                    "目标较多", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                if (ask != DialogResult.OK)
                {
                    return;
                }
            }

            // 准备表格
            _table.Rows.Clear();
            _current = new List<TargetStats>();
            for (int i = 0; i < parsed.Hosts.Count; i++)
            {
                DataRow row = _table.NewRow();
                row["IP地址"] = parsed.Hosts[i];
                row["状态"] = "等待";
                row["发送"] = 0;
                row["接收"] = 0;
                row["丢失"] = 0;
                row["丢包率"] = "—";
                row["成功率"] = "—";
                row["平均延迟"] = "—";
                row["最快"] = "—";
                row["最慢"] = "—";
                row["抖动"] = "—";
                row["通信速率"] = "—";
                row["MAC 地址"] = "";
                _table.Rows.Add(row);
            }

            try
            {
                // Exactly one or none of the three flags becomes true. The ordinary Ping channel
                // leaves all three false.
                string channel = Convert.ToString(_cmbChannel.SelectedItem);
                _engine.UsingArpChannel = (channel == ChannelArp);
                _engine.UsingTcpChannel = (channel == ChannelTcp);
                _engine.UsingSystemChannel = (channel == ChannelSystem);
                _engine.Start(parsed.Hosts, (int)_numSize.Value, (int)_numTimeout.Value, (int)_numInterval.Value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "启动测试失败：\n" + ex.Message, "出错了", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // _stopping is cleared only after Start succeeds, so a stale flag from the previous
            // stop cannot suppress this run's completion callback.
            _stopping = false;
            SetRunningState(true);
            _uiTimer.Start();
            _sampleTimer.Start();
            UpdateParsePreview();
            _lblSummary.Text = "正在测试 " + count + " 个目标…（点“结束测试”可以随时停止）";
        }

        /// <summary>
        /// Lets a stop through while the engine runs, or while an earlier stop is still marked in
        /// progress; otherwise the click does nothing.
        /// </summary>
        private void OnStopClick(object sender, EventArgs e)
        {
            if (!_engine.IsRunning && !_stopping)
            {
                return;
            }
            StopTest();
        }

        private void StopTest()
        {
            // _stopping stays true until the next start. OnEngineCompleted's queued callback runs
            // after this method returns and checks it, and OnStopClick still lets a stop through
            // while it is set.
            _stopping = true;
            _btnStop.Enabled = false;
            _lblSummary.Text = "正在停止…";
            // The order matters: stop the engine, stop both timers, then read Targets. That way
            // the final refresh shows the finished numbers, with the rates of the last engine
            // tick, and no tick runs between them.
            _engine.Stop(true);
            _uiTimer.Stop();
            _sampleTimer.Stop();
            _current = _engine.Targets;
            RefreshDisplay();
            SetRunningState(false);
            // The summary uses the engine totals after the stop. For 200 sent and 5 lost, it
            // reports a loss of 2.5%; with nothing sent, it shows a dash instead of dividing by
            // zero.
            long sent, recv, lost, errors;
            double rate, elapsed;
            _engine.GetTotals(out sent, out recv, out lost, out errors, out rate, out elapsed);
            _lblSummary.Text = "测试已结束："
                + ("用时 " + FormatDuration(elapsed) + "，")
                + ("共发送 " + sent + " 个探测包，") + ("收到 " + recv + " 个应答，") + ("总丢包率 " + (sent == 0 ? "—" : ((double)lost / sent * 100).ToString("0.0") + "%") + "。");
        }

        /// <summary>
        /// Moves the completion handling onto the UI thread with BeginInvoke. It returns early when
        /// the form is gone or has no handle, and the catch covers the handle being destroyed
        /// between that check and the call.
        /// </summary>
        private void OnEngineCompleted(object sender, EventArgs e)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            try
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    // A user stop has already stopped the timers, refreshed the table and written
                    // its own summary, so this callback must not overwrite that summary.
                    if (_stopping) { return; }
                    _uiTimer.Stop();
                    _sampleTimer.Stop();
                    _current = _engine.Targets;
                    RefreshDisplay();
                    SetRunningState(false);
                    _lblSummary.Text = "测试已结束（可能所有目标都无应答，或网络已中断）。";
                });
            }
            catch (Exception) { }
        }

        /// <summary>统一管理开始/结束按钮和参数输入框的可用状态。</summary>
        private void SetRunningState(bool running)
        {
            _btnStart.Enabled = !running;
            _btnStop.Enabled = running;
            _btnStart.BackColor = running ? ColorDisabledBtn : ColorStartBtn;
            _btnStop.BackColor = running ? ColorStopBtn : ColorDisabledBtn;
            _btnStop.ForeColor = running ? ColorText : ColorCaption;

            _numSize.Enabled = !running;
            _numTimeout.Enabled = !running;
            _numInterval.Enabled = !running;
            if (_cmbChannel != null) { _cmbChannel.Enabled = !running; }
            // The local-range button comes back only when ShowLocalHint found a range and stored
            // it in Tag.
            _btnLocal.Enabled = !running && _btnLocal.Tag != null;
            _btnClear.Enabled = !running;

            // Always resets the cursor, since neither state shows a wait cursor.
            UseWaitCursor = false;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Called every timer tick and once after a stop. It refreshes row cells, the statistic
        /// labels and, while running, a channel-specific summary line.
        /// </summary>
        private void RefreshDisplay()
        {
            // The engine list is re-read only while running; after a stop, _current keeps the list
            // captured by StopTest or the completion callback.
            if (_engine.IsRunning)
            {
                _current = _engine.Targets;
            }
            // With no targets, for example after Clear, nothing is updated and the labels keep
            // their dashes.
            if (_current == null || _current.Count == 0)
            {
                return;
            }

            // Rows are rewritten only when the table and the stats list have the same count and
            // the table has at most 400 rows. Otherwise the loop writes nothing, and only the
            // totals and summary are updated.
            bool inSync = (_table.Rows.Count == _current.Count) && _table.Rows.Count <= 400;
            // A local reference keeps the loop and the totals on the same list, even if _current
            // is reassigned.
            List<TargetStats> snapshot = _current;

            for (int i = 0; i < snapshot.Count; i++)
            {
                TargetStats st = snapshot[i];
                if (inSync)
                {
                    DataRow row = _table.Rows[i];
                    row["状态"] = st.StatusText;
                    row["发送"] = st.Sent;
                    row["接收"] = st.Recv;
                    // The lost count is timeouts plus errors, so a target with 10 sent, 7
                    // received, 2 timeouts and 1 error shows 3 lost.
                    row["丢失"] = st.Timeout + st.Error;
                    row["丢包率"] = (st.Sent == 0) ? "—" : (st.LossRate.ToString("0.0") + "%");
                    row["成功率"] = (st.Sent == 0) ? "—" : (st.SuccessRate.ToString("0.0") + "%");
                    row["平均延迟"] = (st.Recv == 0) ? "—" : (st.AvgRtt.ToString("0.0") + " ms");
                    row["最快"] = (st.RttMin < 0) ? "—" : (st.RttMin + " ms");
                    row["最慢"] = (st.RttMax < 0) ? "—" : (st.RttMax + " ms");
                    row["抖动"] = (st.Recv == 0) ? "—" : (st.JitterMs.ToString("0.0") + " ms");
                    row["通信速率"] = PingEngine.FormatRate(st.RateBps);
                    // Shows the MAC address when one is known and falls back to ArpNote otherwise,
                    // which is why the column header reads "MAC／依据".
                    row["MAC 地址"] = (st.ArpMac.Length > 0) ? st.ArpMac : st.ArpNote;
                }
            }

            long sentTotal, recvTotal, lostTotal, errorTotal;
            double rateTotal, elapsedTotal;
            _engine.GetTotals(out sentTotal, out recvTotal, out lostTotal, out errorTotal, out rateTotal, out elapsedTotal);
            // UpdateStats reads this array by position: count, sent, received, lost, errors, rate,
            // elapsed. The order must stay in step with both methods.
            UpdateStats(new double[] { snapshot.Count, sentTotal, recvTotal, lostTotal, errorTotal, rateTotal, elapsedTotal });

            // The live summary wording depends on the channel. ARP and TCP count checks and online
            // results instead of packets and replies.
            if (_engine.IsRunning)
            {
                if (_engine.UsingSystemChannel)
                {
                    _lblSummary.Text = string.Format(CultureInfo.CurrentCulture,
                        "正在测试：已运行 {0}，已发送 {1} 个探测，设备在线 {2} 个。（当前使用系统 Ping 通道，包速率为估算值）",
                        FormatDuration(elapsedTotal), sentTotal, recvTotal);
                }
                else if (_engine.UsingTcpChannel || _engine.UsingArpChannel)
                {
                    _lblSummary.Text = string.Format(CultureInfo.CurrentCulture,
                        "正在测试：已运行 {0}，共检测 {1} 次，判定在线 {2} 次。（当前是设备在线检测，只判断在线/离线，不测延迟与速率）",
                        FormatDuration(elapsedTotal), sentTotal, recvTotal);
                }
                else
                {
                    _lblSummary.Text = string.Format(CultureInfo.CurrentCulture,
                        "正在测试：已运行 {0}，已发送 {1} 个探测包，收到 {2} 个应答。",
                        FormatDuration(elapsedTotal), sentTotal, recvTotal);
                }
            }
        }

        /// <summary>
        /// A null array resets every statistic label to a dash. Otherwise it derives the success
        /// and loss rates from the totals and the latency figures from the per-target stats in
        /// _current.
        /// </summary>
        private void UpdateStats(double[] totals)
        {
            if (_statValues == null)
            {
                return;
            }
            if (totals == null)
            {
                for (int i = 0; i < _statValues.Length; i++)
                {
                    _statValues[i].Text = "—";
                }

                return;
            }

            int targetCount = (int)totals[0];
            long sent = (long)totals[1];
            long recv = (long)totals[2];
            long errors = (long)totals[4];
            double rate = totals[5];

            // For 200 sent and 190 received, success is 95.0% and loss 5.0%. Loss here is taken as
            // sent minus received, not from the lost total.
            double successRate = (sent == 0) ? 0 : (recv / (double)sent * 100);
            double lossRate = (sent == 0) ? 0 : ((sent - recv) / (double)sent * 100);

            // 延迟统计：所有应答的平均 RTT（RttSum / Recv）+ 最小 / 最大。
            double sumRtt = 0;
            int cntRtt = 0;
            int bestMin = -1;
            int worstMax = -1;
            double jitterSum = 0;
            int jitterCount = 0;
            foreach (TargetStats st in _current)
            {
                if (st.Recv > 0)
                {
                    sumRtt += st.RttSum;
                    cntRtt += st.Recv;
                    // Only targets with at least one reply take part, so the -1 start values of
                    // bestMin and worstMax stay only when nothing answered anywhere.
                    if (bestMin < 0 || st.RttMin < bestMin) { bestMin = st.RttMin; }
                    if (st.RttMax > worstMax) { worstMax = st.RttMax; }
                }
                if (st.Recv > 0)
                {
                    jitterSum += st.JitterMs;
                    jitterCount++;
                }
            }
            // The aggregate average is weighted by replies. A target with 10 replies totalling 100
            // ms and one with a single 50 ms reply give 150 / 11 = 13.6 ms, not the mean of 10 and
            // 50.
            double avgRtt = (cntRtt == 0) ? 0 : (sumRtt / cntRtt);
            // Jitter, unlike latency, is a plain average over the targets that replied, with each
            // target counting once however many replies it had.
            double avgJitterRow = (jitterCount == 0) ? 0 : (jitterSum / jitterCount);

            _statValues[0].Text = targetCount.ToString(CultureInfo.CurrentCulture);
            _statValues[1].Text = sent + " / " + recv;
            _statValues[2].Text = (sent == 0) ? "—" : (successRate.ToString("0.0") + " %");
            _statValues[3].Text = (sent == 0) ? "—" : (lossRate.ToString("0.0") + " %");
            _statValues[4].Text = PingEngine.FormatRate(rate);           // 通信速率
            _statValues[5].Text = (cntRtt == 0) ? "—" : (avgRtt.ToString("0.0") + " ms");   // 平均延迟
            _statValues[6].Text = (bestMin < 0) ? "—" : ((bestMin + " / " + worstMax) + " ms");   // 最快 / 最慢
            _statValues[7].Text = (jitterCount == 0) ? "—" : (avgJitterRow.ToString("0.0") + " ms");  // 抖动（各目标抖动的平均）

            // Success of 99% or more is green, 80% or more amber, and lower red. Loss of 1% or
            // less is green, 20% or less amber, and higher red. With nothing sent, both labels
            // keep the neutral value colour.
            _statValues[2].ForeColor = (sent == 0) ? ColorValue
                : (successRate >= 99 ? ColorGreen : (successRate >= 80 ? ColorAmber : ColorRed));
            _statValues[3].ForeColor = (sent == 0) ? ColorValue
                : (lossRate <= 1 ? ColorGreen : (lossRate <= 20 ? ColorAmber : ColorRed));

            // A non-zero error count is appended to the loss label, so the label shows how much of
            // the loss came from errors.
            if (errors > 0L)
            {
                _statValues[3].Text = _statValues[3].Text + "（含出错 " + errors + "）";
            }
        }

        /// <summary>
        /// Under 60 s it shows one decimal place. Because of that rounding, 59.96 appears as "60.0
        /// 秒". Longer times are rounded to whole seconds and split, so 125.6 s becomes "2 分 6 秒".
        /// </summary>
        private static string FormatDuration(double seconds)
        {
            if (seconds < 60)
            {
                return seconds.ToString("0.0") + " 秒";
            }
            int s = (int)Math.Round(seconds);
            return (s / 60) + " 分 " + (s % 60) + " 秒";
        }

        /// <summary>单元格格式化：为“状态”列按当前行的实时状态着色。</summary>
        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The bounds check covers table rows that have no stats entry yet, for example just
            // after the table was filled for a new start.
            if (e.RowIndex < 0 || e.RowIndex >= _current.Count)
            {
                return;
            }

            string colName = _grid.Columns[e.ColumnIndex].Name;
            if (colName != "状态")
            {
                return;
            }

            TargetStats st = _current[e.RowIndex];
            // Codes 1, 2 and 3 get bold green, red and amber text; any other value is shown in
            // plain grey.
            switch (st.LastStatus)
            {
                case 1:
                    e.CellStyle.ForeColor = ColorGreen;
                    e.CellStyle.Font = FontBold;
                    break;
                case 2:
                    e.CellStyle.ForeColor = ColorRed;
                    e.CellStyle.Font = FontBold;
                    break;
                case 3:
                    e.CellStyle.ForeColor = ColorAmber;
                    e.CellStyle.Font = FontBold;
                    break;
                default:
                    e.CellStyle.ForeColor = ColorGray;
                    break;
            }
        }

        /// <summary>
        /// Builds a diagnostics report for the engine's current targets, using the first target's
        /// host, or null when there are none. It saves the report, copies it to the clipboard and
        /// shows it in a message box.
        /// </summary>
        private void OnDiagnoseClick(object sender, EventArgs e)
        {
            string firstHost = null;
            List<TargetStats> targets = _engine.Targets;
            if (targets.Count > 0)
            {
                firstHost = targets[0].Host;
            }

            // A wait cursor is shown while the report is built, and the finally block restores the
            // previous cursor even if building throws.
            Cursor previous = Cursor;
            Cursor = Cursors.WaitCursor;
            string report;
            try
            {
                report = NetworkDiagnostics.BuildWithResults(firstHost, targets, _engine);
            }
            finally
            {
                Cursor = previous;
            }

            string savedPath;
            // When saving fails the path comes back null, and the message shows "(保存失败)" in its
            // place.
            NetworkDiagnostics.Save(report, out savedPath);
            try
            {
                // Clipboard failures are ignored, because the report is still shown and may
                // already be saved.
                Clipboard.SetText(report);
            }
            catch (Exception) { }

            MessageBox.Show(this,
                report + "\r\n\r\n报告已保存到：\r\n" + (savedPath ?? "(保存失败)") + "\r\n（同时已复制到剪贴板，可直接粘贴发给客服或同事）",
                "网络诊断报告", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Copies the table as tab-separated text with a timestamp line and a header row. Values
        /// are the cell strings exactly as the grid shows them, in the same column order as the CSV
        /// export.
        /// </summary>
        private void OnCopyClick(object sender, EventArgs e)
        {
            if (_table.Rows.Count == 0)
            {
                MessageBox.Show(this, "还没有测试结果可以复制。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("设备通讯检测结果　" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                sb.AppendLine("设备地址\t状态\t发送\t接收\t丢失\t丢包率\t成功率\t平均延迟(ms)\t最快(ms)\t最慢(ms)\t抖动(ms)\t通信速率\tMAC地址");
                foreach (DataRow row in _table.Rows)
                {
                    sb.AppendLine(string.Join("\t", new[]
                    {
                        Convert.ToString(row["IP地址"]),
                        Convert.ToString(row["状态"]),
                        Convert.ToString(row["发送"]),
                        Convert.ToString(row["接收"]),
                        Convert.ToString(row["丢失"]),
                        Convert.ToString(row["丢包率"]),
                        Convert.ToString(row["成功率"]),
                        Convert.ToString(row["平均延迟"]),
                        Convert.ToString(row["最快"]),
                        Convert.ToString(row["最慢"]),
                        Convert.ToString(row["抖动"]),
                        Convert.ToString(row["通信速率"]),
                        Convert.ToString(row["MAC 地址"])
                    }));
                }
                Clipboard.SetText(sb.ToString());
                _lblSummary.Text = "结果已复制到剪贴板，可以直接粘贴到微信、Excel 或记事本里。";
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "复制失败：" + ex.Message, "出错了", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Asks for a file path, writes the CSV and offers to open the folder. The dialog starts in
        /// the last export folder when that folder still exists, and on the Desktop otherwise.
        /// </summary>
        private void OnExportClick(object sender, EventArgs e)
        {
            if (_table.Rows.Count == 0)
            {
                MessageBox.Show(this, "还没有测试结果可以导出，请先点“开始测试”。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "把测试结果保存成 CSV 文件";
            dlg.Filter = "CSV 文件（可用 Excel 打开）|*.csv|文本文件|*.txt";
            dlg.FileName = "Ping测试结果_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
            dlg.AddExtension = true;
            dlg.OverwritePrompt = true;
            if (string.IsNullOrEmpty(_lastExportPath) || !Directory.Exists(_lastExportPath))
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }
            else
            {
                dlg.InitialDirectory = _lastExportPath;
            }

            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            try
            {
                WriteCsv(dlg.FileName);
                // The folder is remembered only after the write succeeds, so a failed save does
                // not change where the next dialog opens.
                _lastExportPath = Path.GetDirectoryName(dlg.FileName);
                _lblSummary.Text = "结果已保存到：" + dlg.FileName;
                DialogResult open = MessageBox.Show(this,
                    "保存成功：\n" + dlg.FileName + "\n\n要现在打开这个文件夹吗？", "导出完成",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (open == DialogResult.Yes)
                {
                    // The /select switch opens Explorer on the folder with the saved file
                    // highlighted.
                    Process.Start("explorer.exe", "/select,\"" + dlg.FileName + "\"");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "保存失败：" + ex.Message, "出错了", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes a block of "name,value" summary lines from the engine totals, then a blank line,
        /// then a header and one CSV line per table row.
        /// </summary>
        private void WriteCsv(string path)
        {
            long sentTotal, recvTotal, lostTotal, errorTotal;
            double rateTotal, elapsedTotal;
            _engine.GetTotals(out sentTotal, out recvTotal, out lostTotal, out errorTotal, out rateTotal, out elapsedTotal);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("设备通讯检测结果");
            sb.AppendLine("导出时间," + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("测试用时," + FormatDuration(elapsedTotal));
            sb.AppendLine("探测包大小," + _engine.PayloadBytes + " 字节");
            sb.AppendLine("目标数量," + _table.Rows.Count);
            sb.AppendLine("总发送," + sentTotal);
            sb.AppendLine("总接收," + recvTotal);
            // The loss and success percentages use the engine totals, with a dash when nothing was
            // sent. For 200 sent, 190 received and 10 lost, this gives 5.0% and 95.0%.
            sb.AppendLine("总丢包率," + (sentTotal == 0 ? "—" : ((double)lostTotal / sentTotal * 100).ToString("0.0") + "%"));
            sb.AppendLine("总成功率," + (sentTotal == 0 ? "—" : ((double)recvTotal / sentTotal * 100).ToString("0.0") + "%"));
            sb.AppendLine("总通信速率," + PingEngine.FormatRate(rateTotal) + "（约 " + PingEngine.FormatKbps(rateTotal) + "）");
            sb.AppendLine();
            sb.AppendLine("设备地址,状态,发送,接收,丢失,丢包率,成功率,平均延迟(ms),最快(ms),最慢(ms),抖动(ms),通信速率,MAC地址");

            foreach (DataRow row in _table.Rows)
            {
                string[] cols =
                {
                    Convert.ToString(row["IP地址"]),
                    Convert.ToString(row["状态"]),
                    Convert.ToString(row["发送"]),
                    Convert.ToString(row["接收"]),
                    Convert.ToString(row["丢失"]),
                    Convert.ToString(row["丢包率"]),
                    Convert.ToString(row["成功率"]),
                    Convert.ToString(row["平均延迟"]),
                    Convert.ToString(row["最快"]),
                    Convert.ToString(row["最慢"]),
                    Convert.ToString(row["抖动"]),
                    Convert.ToString(row["通信速率"]),
                    Convert.ToString(row["MAC 地址"])
                };
                for (int i = 0; i < cols.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    sb.Append(CsvCell(cols[i]));
                }
                sb.AppendLine();
            }
            // Writing a UTF-8 byte-order mark lets Excel detect the encoding, so the Chinese
            // headers and status text display correctly.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(encoderShouldEmitUTF8Identifier: true));
        }

        /// <summary>
        /// Quotes a cell only when it contains a comma, a quote or a newline, and doubles any
        /// embedded quotes: a"b becomes "a""b". A null becomes an empty cell.
        /// </summary>
        private static string CsvCell(string text)
        {
            if (text == null)
            {
                return "";
            }
            if (text.IndexOf(',') >= 0 || text.IndexOf('"') >= 0 || text.IndexOf('\n') >= 0)
            {
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            }
            return text;
        }

        /// <summary>
        /// Stops both timers and, if a run is active, the engine before the form closes. Any
        /// exception is swallowed so closing still goes ahead.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                _uiTimer.Stop();
                _sampleTimer.Stop();
                if (_engine.IsRunning)
                {
                    _engine.Stop(false);
                }
            }
            catch (Exception) { }
        }
    }
}
