/*
 * Maps keywords of the scripting language to pages in a local HTML help folder and shows those
 * pages in an embedded browser with its own scroll bar. HelpIndex fills a dictionary in its
 * constructor with one entry per keyword, and resolves a keyword to a full file path, falling back
 * to the home page. HelpView owns one HelpIndex rooted at the "help" folder under the startup
 * directory. It checks that a resolved file exists before navigating, and it cancels any
 * navigation whose target file is missing. After each page load it restyles the document and syncs
 * the HelpScrollBar, and it re-syncs the bar on resize and mouse wheel; dragging the bar scrolls
 * the document in 8-pixel units.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Codepad
{
    ///////////////////////////////////////////////////////////////////////

    public class HelpIndex : Dictionary<string, string>
    {
        /// <summary>
        /// Absolute folder prefix ending in a backslash, set once in the constructor. Every path
        /// this class returns is this string followed by a relative page path, joined by plain
        /// string concatenation rather than Path.Combine.
        /// </summary>
        private readonly string HelpPath;

        /// <summary>
        /// Home page relative to HelpPath, returned by Home and by FindTopic for any keyword that
        /// is not registered.
        /// </summary>
        private const string Index = "index.htm";

        /// <summary>
        /// Entry page of the visu section, returned by Visu. It is read directly, not through
        /// LinkVisu, so it carries its own section folder.
        /// </summary>
        private const string Frontend = "visu\\content.htm";

        /// <summary>
        /// Entry page of the script section, returned by Script. It bypasses LinkBasic, which is
        /// why it already includes the basic folder.
        /// </summary>
        private const string Language = "basic\\content.htm";

        /// <summary>
        /// Page paths from here on are relative to a section folder, not to HelpPath. LinkBasic or
        /// LinkVisu adds the section prefix when a keyword is registered, so these values must not
        /// repeat it.
        /// </summary>
        private const string Preprocessor = "preprocessor\\";
        private const string IfDef = "preprocessor\\ifdef.htm";
        private const string Error = "preprocessor\\error.htm";
        private const string Define = "preprocessor\\define.htm";
        private const string Macros = "preprocessor\\macros.htm";
        private const string Region = "preprocessor\\region.htm";
        private const string Target = "preprocessor\\target.htm";
        private const string Include = "preprocessor\\include.htm";

        private const string ConstSymbols = "constants and symbols\\";
        private const string Const = "constants and symbols\\const.htm";
        private const string Symbol = "constants and symbols\\symbol.htm";
        private const string Import = "constants and symbols\\import.htm";

        private const string VarsTypes = "variables and types\\";
        private const string Inc = "variables and types\\inc.htm";
        private const string Dec = "variables and types\\dec.htm";
        private const string Get = "variables and types\\get.htm";
        private const string Vars = "variables and types\\variables.htm";
        private const string Data = "variables and types\\data.htm";
        private const string Load = "variables and types\\load.htm";
        private const string Store = "variables and types\\store.htm";
        private const string Format = "variables and types\\format.htm";
        private const string Insert = "variables and types\\insert.htm";
        private const string Delete = "variables and types\\delete.htm";
        private const string Dataset = "variables and types\\dataset.htm";

        private const string Statements = "control statements\\";
        private const string If = "control statements\\if.htm";
        private const string For = "control statements\\for.htm";
        private const string Loop = "control statements\\loop.htm";
        private const string Exit = "control statements\\exit.htm";
        private const string Goto = "control statements\\goto.htm";
        private const string Call = "control statements\\call.htm";
        private const string While = "control statements\\while.htm";
        private const string Select = "control statements\\select.htm";

        private const string InputOutput = "input and output\\";
        private const string Hex = "input and output\\hex.htm";
        private const string Bin = "input and output\\bin.htm";
        private const string Chr = "input and output\\chr.htm";
        private const string Esc = "input and output\\cr_nl_esc.htm";
        private const string Err = "input and output\\error.htm";
        private const string Find = "input and output\\find.htm";
        private const string Open = "input and output\\open.htm";
        private const string Read = "input and output\\read.htm";
        private const string Write = "input and output\\write.htm";
        private const string Close = "input and output\\close.htm";
        private const string Flush = "input and output\\flush.htm";
        private const string Input = "input and output\\input.htm";
        private const string Print = "input and output\\print.htm";
        private const string Using = "input and output\\using.htm";
        private const string Device = "input and output\\devices.htm";

        private const string TextGraphics = "text and graphics\\";
        private const string Cls = "text and graphics\\cls.htm";
        private const string Set = "text and graphics\\set.htm";
        private const string Font = "text and graphics\\font.htm";
        private const string Draw = "text and graphics\\draw.htm";
        private const string Line = "text and graphics\\line.htm";
        private const string Frame = "text and graphics\\frame.htm";
        private const string Color = "text and graphics\\color.htm";
        private const string Circle = "text and graphics\\circle.htm";
        private const string Locate = "text and graphics\\locate.htm";
        private const string Scroll = "text and graphics\\scroll.htm";
        private const string Picture = "text and graphics\\picture.htm";
        private const string Bargraph = "text and graphics\\bargraph.htm";
        private const string DefSymbol = "text and graphics\\defsymbol.htm";
        private const string SetDisplay = "text and graphics\\setdisplay.htm";

        private const string Multitasking = "multitasking\\";
        private const string End = "multitasking\\end.htm";
        private const string Task = "multitasking\\task.htm";
        private const string Wait = "multitasking\\wait.htm";
        private const string Sleep = "multitasking\\sleep.htm";
        private const string UnLock = "multitasking\\(un)lock.htm";
        private const string Watchdog = "multitasking\\watchdog.htm";

        private const string MathsExpressions = "maths and expressions\\";
        private const string Expr = "maths and expressions\\expressions.htm";
        private const string BitExpr = "maths and expressions\\bitwise.htm";
        private const string BoolExpr = "maths and expressions\\boolean.htm";

        private const string Networks = "networks\\";
        private const string Msg = "networks\\msg.htm";
        private const string Regs = "networks\\regs.htm";
        private const string Send = "networks\\send.htm";
        private const string Recv = "networks\\recv.htm";
        private const string SendSMS = "networks\\sendsms.htm";
        private const string RecvSMS = "networks\\recvsms.htm";
        private const string SetUplink = "networks\\setuplink.htm";
        private const string SetNetwork = "networks\\setnetwork.htm";
        private const string SetMapping = "networks\\setmapping.htm";

        private const string DateTime = "date and time\\";
        private const string Date = "date and time\\date.htm";
        private const string Time = "date and time\\time.htm";
        private const string Tick = "date and time\\ticks.htm";
        private const string Timer = "date and time\\timer.htm";
        private const string SetClock = "date and time\\setclock.htm";

        private const string UserFunctions = "user functions\\";
        private const string Return = "user functions\\return.htm";
        private const string Function = "user functions\\function.htm";

        private const string BuiltInFunctions = "built-in functions\\";
        private const string Hi = "built-in functions\\hi.htm";
        private const string Lo = "built-in functions\\lo.htm";
        private const string Abs = "built-in functions\\abs.htm";
        private const string Atn = "built-in functions\\atn.htm";
        private const string Cos = "built-in functions\\cos.htm";
        /// <summary>
        /// Deg and Rad point at one shared page. Both keywords resolve to the same file, which is
        /// allowed because only the dictionary keys must be distinct.
        /// </summary>
        private const string Deg = "built-in functions\\deg_rad.htm";
        private const string Rad = "built-in functions\\deg_rad.htm";
        private const string Eof = "built-in functions\\eof.htm";
        private const string Exp = "built-in functions\\exp.htm";
        private const string Len = "built-in functions\\len.htm";
        private const string Log = "built-in functions\\log.htm";
        private const string Min = "built-in functions\\min.htm";
        private const string Max = "built-in functions\\max.htm";
        private const string Pos = "built-in functions\\pos.htm";
        private const string Pow = "built-in functions\\pow.htm";
        private const string Sin = "built-in functions\\sin.htm";
        private const string Sqr = "built-in functions\\sqr.htm";
        private const string Tan = "built-in functions\\tan.htm";
        private const string Val = "built-in functions\\val.htm";
        private const string Sign = "built-in functions\\sign.htm";
        private const string Trunc = "built-in functions\\trunc.htm";
        private const string Round = "built-in functions\\round.htm";
        private const string Sysinfo = "built-in functions\\sysinfo.htm";

        private const string Classes = "classes and objects\\";
        private const string Class = "classes and objects\\class.htm";
        private const string New = "classes and objects\\new.htm";

        private const string Hardware = "hardware\\";

        private const string Adc = "hardware\\adc.htm";
        private const string Pwm = "hardware\\pwm.htm";
        private const string Rxd = "hardware\\rxd.htm";
        private const string Port = "hardware\\port.htm";
        private const string Drive = "hardware\\drive.htm";
        private const string Counter = "hardware\\counter.htm";
        private const string Sound = "hardware\\sound.htm";

        private const string SetPwm = "hardware\\setpwm.htm";
        private const string SetDrive = "hardware\\setdrive.htm";
        private const string SetSerial = "hardware\\setserial.htm";
        private const string SetCounter = "hardware\\setcounter.htm";

        private const string VisuItems = "visu items\\";
        private const string Label = "visu items\\label.htm";
        private const string Value = "visu items\\value.htm";
        private const string Shape = "visu items\\shape.htm";
        private const string Image = "visu items\\image.htm";
        private const string Button = "visu items\\button.htm";

        ///////////////////////////////////////////////////////////////////

        public HelpIndex(string path = "")
        {
            // The trailing backslash lets relative page paths be appended directly. With path
            // "help" and a startup folder C:\App, this gives C:\App\help\.
            HelpPath = Path.Combine(Application.StartupPath, path + "\\");

            // Each keyword becomes one dictionary key, so a keyword registered twice across any of
            // these calls makes Add throw and the constructor fail. Keys must be lowercase:
            // FindTopic lowercases its input and the dictionary uses the default case-sensitive
            // comparer, so an uppercase key here could never be found.
            LinkBasic(Macros, "_line_", "_file_", "_date_", "_time_");
            LinkBasic(IfDef, "#ifdef", "#ifndef", "#else", "#endif");
            LinkBasic(Region, "#region", "#endregion");
            LinkBasic(Define, "#define", "#undef");
            LinkBasic(Include, "#include");
            LinkBasic(Target, "#target");
            LinkBasic(Error, "#error");

            LinkBasic(Const, "const");
            LinkBasic(Symbol, "symbol");
            LinkBasic(Import, "import", "from");

            // All declaration type names share the variables page, so asking for help on any of
            // them opens the same overview.
            LinkBasic(Vars, "bool", "char", "byte", "word", "int", "short", "float", "object");
            LinkBasic(Inc, "inc");
            LinkBasic(Dec, "dec");
            LinkBasic(Load, "load");
            LinkBasic(Store, "store");
            LinkBasic(Format, "format");
            LinkBasic(Insert, "insert");
            LinkBasic(Delete, "delete");

            LinkBasic(If, "if", "then", "else", "elseif", "endif");
            LinkBasic(Select, "select", "case", "endselect");
            LinkBasic(For, "for", "to", "step", "endfor");
            LinkBasic(Loop, "loop", "endloop");
            LinkBasic(While, "while", "endwhile");
            LinkBasic(Exit, "exit");
            LinkBasic(Goto, "goto");
            LinkBasic(Call, "call", "on");

            LinkBasic(Hex, "hex");
            LinkBasic(Bin, "bin");
            LinkBasic(Chr, "chr");
            LinkBasic(Esc, "esc", "cr", "nl");
            LinkBasic(Err, "error");
            LinkBasic(Find, "find");
            LinkBasic(Open, "open", "output", "append", "as");
            LinkBasic(Close, "close");
            LinkBasic(Flush, "flush");
            LinkBasic(Input, "input");
            LinkBasic(Print, "print");
            LinkBasic(Read, "read");
            LinkBasic(Write, "write");
            LinkBasic(Using, "using");
            // Device names keep the leading # as part of the key, so the lookup text must include
            // it to match; "ser" alone would fall back to Home.
            LinkBasic(Device, "#ser", "#net", "#com", "#lcd", "#sra", "#srb",
                              "#file0", "#file1", "#file2", "#file3");

            LinkBasic(Cls, "cls");
            LinkBasic(Set, "set");
            LinkBasic(Font, "font");
            LinkBasic(Draw, "draw");
            LinkBasic(Line, "line", "solid", "dotted");
            LinkBasic(Frame, "frame", "opaque", "transparent");
            LinkBasic(Color, "color");
            LinkBasic(Circle, "circle");
            LinkBasic(Locate, "locate");
            LinkBasic(Scroll, "scroll");
            LinkBasic(Picture, "picture");
            LinkBasic(Bargraph, "bargraph", "vertical", "horizontal");
            LinkBasic(DefSymbol, "defsymbol");
            LinkBasic(SetDisplay, "setdisplay", "led_8x7", "led_32x8", "lcd_20x2", "lcd_16x3",
                                  "lcd_20x4", "lcd_128x64", "lcd_240x64", "lcd_240x128");

            LinkBasic(Expr, "mod", "neg", "xor", "not", "and", "or");
            LinkBasic(BitExpr, "high", "low");
            LinkBasic(BoolExpr, "true", "false");

            LinkBasic(Msg, "msg0", "msg1", "msg2");
            LinkBasic(Regs, "regs");
            LinkBasic(Send, "send");
            LinkBasic(Recv, "recv");
            LinkBasic(SendSMS, "sendsms");
            LinkBasic(RecvSMS, "recvsms");
            LinkBasic(SetUplink, "setuplink", "uplink_gsm", "uplink_wlan", "uplink_lpwan", "security_wep",
                                 "security_wpa2", "lpwan_otaa");
            // Option constants of a statement are registered on the statement's own page, so
            // asking about lora_sf9 opens the setnetwork help.
            LinkBasic(SetNetwork, "setnetwork", "net_modbus", "net_lora", "net_can", "net_ip",
                                  "ip_use_dhcp", "can_125kbps", "can_250kbps", "can_500kbps", "can_1mbps",
                                  "can_standard", "can_extended", "lora_eu868_1mhz", "lora_eu868_3mhz",
                                  "lora_eu868_5mhz", "lora_eu868_95mhz", "lora_eu869_525mhz", "lora_sf7",
                                  "lora_sf8", "lora_sf9", "lora_sf10", "lora_sf11", "lora_sf12",
                                  "lora_pa10dbm", "lora_pa14dbm", "lora_pa17dbm", "lora_pa20dbm",
                                  "lora_pa23dbm", "lora_bw125khz", "lora_bw250khz", "lora_bw500khz");

            LinkBasic(Class, "class", "endclass", "private", "public");
            LinkBasic(New, "new");

            LinkBasic(Function, "function", "endfunction");
            LinkBasic(Return, "return");

            LinkBasic(End, "end");
            LinkBasic(Task, "task", "priority_low", "priority_high", "priority_normal", "priority_critical");
            LinkBasic(Wait, "wait");
            LinkBasic(Sleep, "sleep");
            LinkBasic(UnLock, "lock", "unlock");
            LinkBasic(Watchdog, "watchdog");

            LinkBasic(Tick, "ticks");
            LinkBasic(Date, "date", "day", "month", "year", "monday", "tuesday", "wednesday",
                                    "thursday", "friday", "saturday", "sunday");
            LinkBasic(Time, "time", "hour", "minute", "second");
            LinkBasic(Timer, "timer0", "timer1", "timer2", "timer3", "timer4", "timer5", "timer6",
                                    "timer7", "timer8", "timer9", "timers", "elapsed", "enabled");
            LinkBasic(SetClock, "setclock", "soft_clock", "real_clock", "radio_clock");

            LinkBasic(Hi, "hi");
            LinkBasic(Lo, "lo");
            LinkBasic(Abs, "abs");
            LinkBasic(Atn, "atn");
            LinkBasic(Cos, "cos");
            LinkBasic(Deg, "deg");
            LinkBasic(Rad, "rad");
            LinkBasic(Eof, "eof");
            LinkBasic(Exp, "exp");
            LinkBasic(Len, "len");
            LinkBasic(Log, "log");
            LinkBasic(Min, "min");
            LinkBasic(Max, "max");
            LinkBasic(Pos, "pos");
            LinkBasic(Pow, "pow");
            LinkBasic(Sin, "sin");
            LinkBasic(Sqr, "sqr");
            LinkBasic(Tan, "tan");
            LinkBasic(Val, "val");
            LinkBasic(Sign, "sign");
            LinkBasic(Trunc, "trunc");
            LinkBasic(Round, "round");
            LinkBasic(Sysinfo, "sysinfo");

            // Numbered channels 0 to 9 are each listed explicitly. There is no pattern matching,
            // so a channel number not listed here resolves to Home.
            LinkBasic(Rxd, "rxd0", "rxd1", "rxd2", "rxd3", "rxd4", "rxd5", "rxd6", "rxd7", "rxd8", "rxd9");
            LinkBasic(Adc, "adc0", "adc1", "adc2", "adc3", "adc4", "adc5", "adc6", "adc7", "adc8", "adc9", "adcs");
            LinkBasic(Pwm, "pwm0", "pwm1", "pwm2", "pwm3", "pwm4", "pwm5", "pwm6", "pwm7", "pwm8", "pwm9", "pwms");
            LinkBasic(Port, "port0", "port1", "port2", "port3", "port4", "port5", "port6", "port7", "port8", "port9",
                            "ports", "leds", "keys", "inputs", "outputs");
            LinkBasic(Drive, "drive0", "drive1", "drives", "position", "speed", "slope", "move");
            LinkBasic(Counter, "counter0", "counter1", "counter2", "counter3", "counter4", "counter5", "counter6",
                               "counter7", "counter8", "counter9", "counters", "incr");

            LinkBasic(SetPwm, "setpwm", "frequency_1khz", "frequency_2khz", "frequency_4khz", "frequency_8khz", "frequency_16khz");
            LinkBasic(SetDrive, "setdrive", "drive_0", "drive_1", "stepper_motor", "servo_motor");
            LinkBasic(SetSerial, "setserial", "baud_300", "baud_600", "baud_1200", "baud_2400", "baud_4800", "baud_9600",
                                 "baud_19200", "baud_38400", "baud_57600", "baud_115200", "baud_230400", "baud_460800", "baud_921600",
                                 "parity_none", "parity_odd", "parity_even", "data_7bits", "data_8bits", "stop_1bit",
                                 "stop_2bits", "baud_wiegand", "data_26bits", "data_34bits");
            LinkBasic(SetCounter, "setcounter", "channel_0", "channel_1", "channel_2", "channel_3", "channel_4", "channel_5",
                                  "channel_6", "channel_7", "channel_8", "channel_9", "any_edge", "raising_edge", "falling_edge",
                                  "encoder_edges", "remanent");
            LinkBasic(SetMapping, "setmapping");
            LinkBasic(Sound, "sound");

            // Visual item keywords go to the visu section instead of basic. A keyword here must
            // not also be registered through LinkBasic, because both methods add to this one
            // dictionary.
            LinkVisu(Label, "label");
            LinkVisu(Value, "value");
            LinkVisu(Shape, "shape");
            LinkVisu(Image, "image");
            LinkVisu(Button, "button");
        }

        /// <summary>
        /// Registers each keyword under link prefixed with the visu folder; label, for example,
        /// maps to visu\visu items\label.htm.
        /// </summary>
        private void LinkVisu(string link, params string[] keywords)
        {
            foreach (string it in keywords) Add(it, "visu\\" + link);
        }

        /// <summary>
        /// Same as LinkVisu, but under the basic folder; endfor maps to basic\control
        /// statements\for.htm. Dictionary.Add throws ArgumentException for a key already present,
        /// which is how duplicate keywords surface.
        /// </summary>
        private void LinkBasic(string link, params string[] keywords)
        {
            foreach (string it in keywords) Add(it, "basic\\" + link);
        }

        /// <summary>
        /// Absolute path of the home page, rebuilt from HelpPath on every read. The property does
        /// not check that the file exists; the HelpView navigation methods do that themselves.
        /// </summary>
        public string Home
        {
            get { return HelpPath + Index; }
        }

        public string Visu
        {
            get { return HelpPath + Frontend; }
        }

        public string Script
        {
            get { return HelpPath + Language; }
        }

        /// <summary>
        /// Resolves an editor keyword to an absolute page path. Matching ignores case only because
        /// the input is lowercased: EndFor becomes endfor, which gives HelpPath plus basic\control
        /// statements\for.htm. An unregistered keyword, including one with surrounding spaces,
        /// yields Home rather than null, so the caller always receives a path. A null keyword
        /// throws at ToLower.
        /// </summary>
        public string FindTopic(string keyword)
        {
            var search = keyword.ToLower();

            return ContainsKey(search) ?
                HelpPath + this[search] : Home;
        }
    }

    ///////////////////////////////////////////////////////////////////////

    public class HelpScrollBar : VScrollBar
    {
        /// <summary>
        /// Docks to the right edge of the given parent. HelpView passes itself, so the bar sits
        /// over the browser's right side and knows nothing of the document until HelpView sets its
        /// range and value.
        /// </summary>
        public HelpScrollBar(Control parent)
        {
            Parent = parent;
            Dock = DockStyle.Right;
        }
    }

    ///////////////////////////////////////////////////////////////////////

    public class HelpView : WebBrowser
    {
        /// <summary>
        /// Rooted at the help subfolder of the startup directory, built once per view and never
        /// replaced.
        /// </summary>
        private readonly HelpIndex Index = new HelpIndex("help");

        /// <summary>
        /// Kept in step with the document in 8-pixel units: UpdateScrollBar copies the document
        /// position into the bar, and OnScrolling copies the bar position back.
        /// </summary>
        private readonly HelpScrollBar ScrollBar;

        /// <summary>
        /// BackColor is assigned through the override below, which reloads only when a Url is
        /// already set; otherwise the color is just stored, and OnDocumentCompleted later copies it
        /// into each document. The Scroll handler is attached before the first navigation, so the
        /// bar is wired by the time the home page completes.
        /// </summary>
        public HelpView(Control parent)
        {
            Parent = parent;
            Dock   = DockStyle.Fill;

            BackColor = SystemColors.Window;

            ScrollBar = new HelpScrollBar(this);
            ScrollBar.Scroll += OnScrolling;

            ScrollBarsEnabled = true;
            AllowWebBrowserDrop = false;
            ScriptErrorsSuppressed = true;
            IsWebBrowserContextMenuEnabled = false;
            // If the home page file is missing, nothing is loaded and the control stays empty.
            NavigateHome();
        }

        /// <summary>
        /// Loads the help home page. The existence check means a missing help folder leaves the
        /// current page as it is instead of starting a navigation that OnNavigating would cancel
        /// anyway.
        /// </summary>
        public void NavigateHome()
        {
            var url = Index.Home;

            if (File.Exists(url))
            {
                Navigate(url);
             }
        }

        /// <summary>
        /// Opens the script section's entry page under the same existence rule as NavigateHome.
        /// </summary>
        public void NavigateScript()
        {
            var url = Index.Script;

            if (File.Exists(url))
            {
                Navigate(url);
             }
        }

        /// <summary>
        /// Opens the visu section's entry page under the same existence rule as NavigateHome.
        /// </summary>
        public void NavigateVisu()
        {
            var url = Index.Visu;

            if (File.Exists(url))
            {
                Navigate(url);
            }
        }

        /// <summary>
        /// Shows help for a keyword. FindTopic already substitutes Home for unknown keywords, so
        /// the fallback here covers a registered keyword whose page file is missing. If the home
        /// page is missing as well, nothing happens.
        /// </summary>
        public void NavigateTopic(string keyword)
        {
            var topic = Index.FindTopic(keyword);

            if (File.Exists(topic))
            {
                Navigate(topic); return;
            }

            NavigateHome();
        }

        /// <summary>
        /// Setting the color also reloads the current page, because the color reaches the document
        /// only in OnDocumentCompleted. Reloading by AbsoluteUri makes that handler run again with
        /// the new value; with no Url yet, only the color is stored.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }

            set
            {
                base.BackColor = value;

                if (Url != null)
                {
                    Navigate(Url.AbsoluteUri);
                }
            }
        }

        ///////////////////////////////////////////////////////////////////

        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            // One fixed color is used for normal, active and visited links, so followed links look
            // the same as unvisited ones.
            var link = Color.FromArgb(64, 112, 224);

            Document.BackColor = BackColor;

            // Assigning Style replaces any inline style the page body had, and the next line
            // appends to it. The 98% zoom and hidden horizontal overflow are applied to each page
            // after it finishes loading.
            Document.Body.Style = "zoom:98%;";
            Document.Body.Style += "overflow-x:hidden;";

            Document.LinkColor = link;
            Document.ActiveLinkColor = link;
            Document.VisitedLinkColor = link;

            // Each page has its own height, so the custom bar's visibility, range and position are
            // recomputed after every load.
            UpdateScrollBar(Document);
        }

        /// <summary>
        /// Cancels any navigation whose target LocalPath is not an existing file, such as a broken
        /// link inside a help page. The base call still runs, so Navigating handlers see the
        /// cancelled flag.
        /// </summary>
        protected override void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
            if (!File.Exists(e.Url.LocalPath))
            {
                e.Cancel = true;
            }

            base.OnNavigating(e);
        }

        /// <summary>
        /// A change in client height changes whether the bar is needed and what its range is, so it
        /// is recomputed after the base handling.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            UpdateScrollBar(Document);
        }

        /// <summary>
        /// The wheel scrolls the document directly, so the bar's value is refreshed from the body's
        /// ScrollTop afterwards.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            UpdateScrollBar(Document);
        }

        /// <summary>
        /// Syncs the custom bar with the document in units of 8 pixels. It does nothing while there
        /// is no document or body, as on a resize before the first page has loaded. Visibility,
        /// Maximum and Value are all derived from the document window height and the client height.
        /// </summary>
        private void UpdateScrollBar(HtmlDocument document = null)
        {
            if (document != null && document.Body != null)
            {
                // With a document window 1000 high and a client area 600 high, 1026 > 600, so the
                // bar is shown. At 560 high, 586 is not greater than 600, so the bar is hidden and
                // its other properties are left as they were.
                ScrollBar.Visible = (document.Window.Size.Height + 26) > ClientRectangle.Height;

                if (ScrollBar.Visible)
                {
                    // The range is in 8-pixel units, with 52 pixels of slack and 10 units of
                    // headroom. Using integer division, (1000 + 52 - 600) / 8 + 10 = 452 / 8 + 10
                    // = 56 + 10 = 66.
                    ScrollBar.Maximum = ((document.Window.Size.Height + 52) - ClientRectangle.Height) / 8 + 10;

                    // Converts the body's pixel offset to bar units; a ScrollTop of 240 gives 30.
                    // The clamp to Maximum matters because a ScrollBar throws when Value is set
                    // above Maximum.
                    ScrollBar.Value = Math.Min(document.Body.ScrollTop / 8, ScrollBar.Maximum);

                    // One arrow click moves the bar 8 units, which OnScrolling turns into 64
                    // pixels of document scrolling.
                    ScrollBar.SmallChange = 8;
                }
            }
        }

        /// <summary>
        /// Handler for the bar's Scroll event, attached in the constructor. It drives the document,
        /// while UpdateScrollBar drives the bar in the other direction.
        /// </summary>
        private void OnScrolling(object sender, ScrollEventArgs e)
        {
            // This converts the new bar position back to pixels (NewValue 50 scrolls to 400) and
            // always resets the horizontal position to the left edge. Value is set only after this.
            Document.Window.ScrollTo(0, e.NewValue * 8);
        }
    }

    ///////////////////////////////////////////////////////////////////////
}
