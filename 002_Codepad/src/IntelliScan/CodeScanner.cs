/*
 * Splits one CodeLine into tokens for the language whose word lists are held here. Each GetSymbol
 * call skips blanks, reads one token through the CodeLine's cursor, and classifies it. It leaves
 * the token's kind in CurrSymbol and its text in CurrIdent, CurrString or CurrValue. Reading past
 * the end of the line throws inside CodeLine.GetChar, and GetSymbol turns that into EndOfLine, so
 * callers loop until that symbol appears.
 */
using System;
using System.Linq;

namespace IntelliScan
{
    public class CodeScanner
    {
        static readonly char[] HexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'a', 'b', 'c', 'd', 'e', 'f' };
        /// <summary>
        /// The word tables are stored in lowercase and every Is* lookup lowercases its argument, so
        /// matching ignores case.
        /// </summary>
        static readonly string[] Types = { "bool", "char", "byte", "word", "short", "int", "float", "object" };
        static readonly string[] Operators = { "or", "and", "xor", "not", "neg", "mod", "new" };
        static readonly string[] Directives = { "#include", "#target", "#define", "#undef", "#ifdef", "#ifndef", "#else", "#endif", "#error", "#region", "#endregion" };
        static readonly string[] Keywords = { "const", "symbol", "import", "from", "if", "then", "else", "elseif", "endif", "case", "select", "endselect", "loop", "endloop", "while", "endwhile", "for", "to", "step", "endfor", "function", "endfunction", "on", "goto", "call", "exit", "return", "class", "endclass", "public", "private", "task", "lock", "unlock", "end", "wait", "sleep", "watchdog", "open", "close", "as", "input", "output", "append", "find", "read", "write", "flush", "print", "inc", "dec", "load", "store", "format", "insert", "delete", "send", "recv", "sendsms", "recvsms", "cls", "font", "color", "locate", "set", "draw", "line", "frame", "scroll", "circle", "picture", "bargraph", "defsymbol", "sound", "setpwm", "setdrive", "setclock", "setserial", "setuplink", "setmapping", "setcounter", "setdisplay", "setnetwork" };
        static readonly string[] Functions = { "deg", "rad", "sin", "cos", "tan", "atn", "sqr", "exp", "log", "pow", "len", "abs", "sign", "trunc", "round", "chr", "bin", "hex", "using", "lo", "hi", "min", "max", "val", "pos", "eof", "sysinfo" };
        static readonly string[] Property = {
            "counter0", "counter1", "counter2", "counter3", "counter4", "counter5", "counter6", "counter7", "counter8", "counter9",
            "counters", "incr", "timer0", "timer1", "timer2", "timer3", "timer4", "timer5", "timer6", "timer7", "timer8", "timer9",
            "timers", "enabled", "elapsed", "port0", "port1", "port2", "port3", "port4", "port5", "port6", "port7", "port8",
            "port9", "ports", "leds", "keys", "inputs", "outputs", "adc0", "adc1", "adc2", "adc3", "adc4", "adc5", "adc6", "adc7",
            "adc8", "adc9", "adcs", "pwm0", "pwm1", "pwm2", "pwm3", "pwm4", "pwm5", "pwm6", "pwm7", "pwm8", "pwm9", "pwms",
            "drive0", "drive1", "drives", "speed", "slope", "move", "position", "ticks", "time", "hour", "minute", "second", "date",
            "year", "month", "day", "rxd0", "rxd1", "rxd2", "rxd8", "rxd9", "msg0", "msg1", "msg2", "regs", "error"};
        static readonly string[] Constants = {
            "low", "high", "true", "false", "cr", "nl", "esc", "solid", "dotted", "opaque", "vertical", "horizontal", "transparent",
            "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday", "baud_300", "baud_600", "baud_1200",
            "baud_2400", "baud_4800", "baud_9600", "baud_19200", "baud_38400", "baud_57600", "baud_115200", "baud_230400",
            "baud_460800", "baud_921600", "baud_wiegand", "parity_none", "parity_odd", "parity_even", "data_7bits",
            "data_8bits", "data_26bits", "data_34bits", "stop_1bit", "stop_2bits", "priority_low", "priority_high",
            "priority_normal", "priority_critical", "soft_clock", "real_clock", "radio_clock", "drive_0", "drive_1",
            "stepper_motor", "servo_motor", "frequency_1khz", "frequency_2khz", "frequency_4khz", "frequency_8khz",
            "frequency_16khz", "any_edge", "raising_edge", "falling_edge", "encoder_edges", "remanent", "channel_0", "channel_1",
            "channel_2", "channel_3", "channel_4", "channel_5", "channel_6", "channel_7", "channel_8", "channel_9",
            "led_8x7", "led_32x8", "lcd_20x2", "lcd_16x3", "lcd_20x4", "lcd_128x64", "lcd_240x64", "lcd_240x128", "net_modbus",
            "net_lora", "net_can", "net_ip", "ip_use_dhcp", "can_125kbps", "can_250kbps", "can_500kbps", "can_1mbps",
            "can_standard", "can_extended", "lora_eu868_1mhz", "lora_eu868_3mhz", "lora_eu868_5mhz", "lora_eu868_95mhz",
            "lora_eu869_525mhz", "lora_pa10dbm", "lora_pa14dbm", "lora_pa17dbm", "lora_pa20dbm", "lora_pa23dbm", "lora_sf7",
            "lora_sf8", "lora_sf9", "lora_sf10", "lora_sf11", "lora_sf12", "lora_bw125khz", "lora_bw250khz", "lora_bw500khz",
            "uplink_gsm", "uplink_wlan", "uplink_lpwan", "security_wep", "security_wpa2", "lpwan_otaa" };
        static readonly string[] Devices = { "#ser", "#net", "#com", "#lcd", "#sra", "#srb", "#file0", "#file1", "#file2", "#file3" };
        static readonly string[] Macros = { "_date_", "_time_", "_file_", "_line_" };

        /// <summary>
        /// The scanner keeps no position of its own; the read state lives in the CodeLine, so a
        /// scanner starts wherever that CodeLine's cursor currently stands.
        /// </summary>
        private CodeLine CodeLine;
        /// <summary>
        /// These hold the results of the last GetSymbol. CurrIdent keeps the last word read even
        /// after non-word tokens, CurrString holds a string body, and CurrValue holds number or
        /// character text.
        /// </summary>
        private Symbol CurrSymbol;
        private char CurrChar;
        private string CurrString = string.Empty;
        private string CurrIdent = string.Empty;
        private string CurrValue = string.Empty;

        public CodeScanner(CodeLine code)
        {
            CodeLine = code;
        }

        public Symbol Symbol
        {
            get { return CurrSymbol; }
        }

        public string Ident
        {
            get { return CurrIdent; }
        }

        /// <summary>
        /// Line and Column come straight from the CodeLine cursor, so after an identifier they
        /// point just past its last character.
        /// </summary>
        public int Line
        {
            get { return CodeLine.GetLine(); }
        }

        public int Column
        {
            get { return CodeLine.GetColumn(); }
        }

        public static bool IsDigit(char ch)
        {
            return char.IsDigit(ch);
        }

        public static bool IsLetter(char ch)
        {
            return char.IsLetter(ch) || ch == '_';
        }

        public static bool IsLetterOrDigit(char ch)
        {
            return IsLetter(ch) == true || IsDigit(ch) == true;
        }

        /// <summary>
        /// True for a non-empty string whose first character is a letter or '_' and whose other
        /// characters are letters, digits or '_'. Example: "_a1" passes and "1a" fails.
        /// </summary>
        public static bool IsIdent(string ident)
        {
            if (ident != string.Empty)
            {
                bool first = true;

                foreach (char ch in ident)
                {
                    if (first)
                    {
                        if (!IsLetter(ch))
                            return false;
                    }
                    else if (!IsLetterOrDigit(ch))
                        return false;
                    first = false;
                }
                return true;
            }
            return false;
        }

        public static bool IsType(string ident)
        {
            return Types.Contains(ident.ToLower());
        }

        public static bool IsProperty(string ident)
        {
            return Property.Contains(ident.ToLower());
        }

        public static bool IsDirective(string ident)
        {
            return Directives.Contains(ident.ToLower());
        }

        public static bool IsKeyword(string ident)
        {
            return Keywords.Contains(ident.ToLower());
        }

        public static bool IsOperator(string ident)
        {
            return Operators.Contains(ident.ToLower());
        }

        public static bool IsConstant(string ident)
        {
            return Constants.Contains(ident.ToLower());
        }

        public static bool IsFunction(string ident)
        {
            return Functions.Contains(ident.ToLower());
        }

        public static bool IsDevice(string ident)
        {
            return Devices.Contains(ident.ToLower());
        }

        public static bool IsMacro(string ident)
        {
            return Macros.Contains(ident.ToLower());
        }

        /// <summary>
        /// Checks every table, including Directives, Devices and Macros, which GetSymbol itself
        /// never consults.
        /// </summary>
        public static bool IsPredefined(string ident)
        {
            return IsType(ident) || IsKeyword(ident) || IsOperator(ident) || IsDirective(ident) || IsFunction(ident)
                || IsConstant(ident) || IsProperty(ident) || IsDevice(ident) || IsMacro(ident);
        }

        /// <summary>
        /// Example: counter is user-declared, while counter0 is a predefined Property.
        /// </summary>
        public static bool IsUserDeclared(string ident)
        {
            return IsIdent(ident) == true && !IsPredefined(ident);
        }

        private char GetChar()
        {
            return CurrChar = CodeLine.GetChar();
        }

        private void PutChar()
        {
            CodeLine.PutChar();
        }

        /// <summary>
        /// Reads at least one character and stops on the first one above ' ', leaving it in
        /// CurrChar. Control characters count as blanks, including '\n' from merged lines and the
        /// end-of-line '\0'. At the end of a line the loop therefore reads past '\0' and the
        /// resulting throw ends the scan.
        /// </summary>
        private void SkipBlanks()
        {
           do
           {
               GetChar();
           } while ((CurrChar >= '\0') && (CurrChar <= ' '));
        }

        /// <summary>
        /// Starts with the first letter already in CurrChar. The loop always reads one character
        /// too many, so PutChar returns the delimiter for the next token. Example: for "ab+",
        /// CurrIdent becomes "ab" and '+' is read next.
        /// </summary>
        private void GetIdent()
        {
            CurrIdent = string.Empty;
            while (IsLetterOrDigit(CurrChar))
            {
                CurrIdent += CurrChar;
                GetChar();
            }
            PutChar();
        }

        /// <summary>
        /// Starts after the opening quote and collects characters up to the next '"', with both
        /// quotes dropped and no escape handling. Without a closing quote, reading runs off the end
        /// and the token becomes EndOfLine.
        /// </summary>
        private void GetString()
        {
            CurrString = string.Empty;
            bool more = true;
            while (more)
            {
                if (GetChar() == '"')
                    more = false;
                else
                    CurrString += CurrChar;
            }
        }

        /// <summary>
        /// Works like GetString but with single quotes; the text goes to CurrValue and GetSymbol
        /// reports it as a Number.
        /// </summary>
        private void GetCharacter()
        {
            CurrValue = string.Empty;
            bool more = true;
            while (more)
            {
                if (GetChar() == '\'')
                    more = false;
                else
                    CurrValue += CurrChar;
            }
        }

        /// <summary>
        /// Digits, '.' and ':' all belong to the number, so "3.14" and "12:30" each give one token.
        /// </summary>
        private void GetNumber()
        {
            CurrValue = string.Empty;
            while (IsDigit(CurrChar) || CurrChar == '.' || CurrChar == ':')
            {
                CurrValue += CurrChar;
                GetChar();
            }
            PutChar();
        }

       /// <summary>
       /// Called once '$' has been consumed and the next character read. CurrValue keeps the
       /// prefix, so "$1F" gives "$1F", and a '$' with no hex digit after it gives just "$".
       /// </summary>
       private void GetHexNumber()
        {
            CurrValue = "$";
            while (HexDigits.Contains(CurrChar))
            {
                CurrValue += CurrChar;
                GetChar();
            }
            PutChar();
        }

        /// <summary>
        /// The same pattern for '%' binary literals: "%101" gives "%101", and any character other
        /// than 0 or 1 ends the number.
        /// </summary>
        private void GetBinNumber()
        {
            CurrValue = "%";
            while (CurrChar == '0' || CurrChar == '1')
            {
                CurrValue += CurrChar;
                GetChar();
            }
            PutChar();
        }

        /// <summary>
        /// Words are classified in a fixed order: type, keyword, operator, function, property
        /// (reported as Object), constant, then Ident, so the first table that holds a word wins. A
        /// digit starts a decimal number. Other characters go through the switch, and anything not
        /// listed gives None.
        /// </summary>
        public Symbol GetSymbol()
        {
            try
            {
                SkipBlanks();
                if (IsLetter(CurrChar))
                {
                    GetIdent();
                    if (IsType(CurrIdent))
                        CurrSymbol = Symbol.Type;
                    else if (IsKeyword(CurrIdent))
                        CurrSymbol = Symbol.Keyword;
                    else if (IsOperator(CurrIdent))
                        CurrSymbol = Symbol.Operator;
                    else if (IsFunction(CurrIdent))
                        CurrSymbol = Symbol.Function;
                    else if (IsProperty(CurrIdent))
                        CurrSymbol = Symbol.Object;
                    else if (IsConstant(CurrIdent))
                        CurrSymbol = Symbol.Constant;
                    else
                        CurrSymbol = Symbol.Ident;
                }
                else if (IsDigit(CurrChar))
                {
                    GetNumber();
                    CurrSymbol = Symbol.Number;
                }
                else
                {
                    switch (CurrChar)
                    {
                        case '"':
                            GetString();
                            CurrSymbol = Symbol.String;
                            break;
                        case '\'':
                            GetCharacter();
                            CurrSymbol = Symbol.Number;
                            break;
                        case '$':
                            GetChar();
                            GetHexNumber();
                            CurrSymbol = Symbol.Number;
                            break;
                        case '%':
                            GetChar();
                            GetBinNumber();
                            CurrSymbol = Symbol.Number;
                            break;
                        case ',':
                            CurrSymbol = Symbol.Comma;
                            break;
                        case ':':
                            CurrSymbol = Symbol.Colon;
                            break;
                        case '+':
                        case '-':
                        case '*':
                        case '/':
                            CurrSymbol = Symbol.Operator;
                            break;
                        // '>' takes a following '=' or '>', so ">=" and ">>" form one Operator;
                        // any other next character is put back.
                        case '>':
                            GetChar();
                            if (CurrChar != '=' && CurrChar != '>')
                                PutChar();
                            CurrSymbol = Symbol.Operator;
                            break;
                        // '<' likewise takes a following '>', '=' or '<', giving "<>", "<=" and
                        // "<<".
                        case '<':
                            GetChar();
                            if (CurrChar != '>' && CurrChar != '=' && CurrChar != '<')
                                PutChar();
                            CurrSymbol = Symbol.Operator;
                            break;
                        case '(':
                            CurrSymbol = Symbol.LeftPar;
                            break;
                        case ')':
                            CurrSymbol = Symbol.RightPar;
                            break;
                        case '[':
                            CurrSymbol = Symbol.LeftBrack;
                            break;
                        case ']':
                            CurrSymbol = Symbol.RightBrack;
                            break;
                        case '{':
                            CurrSymbol = Symbol.LeftBraces;
                            break;
                        case '}':
                            CurrSymbol = Symbol.RightBraces;
                            break;
                        default:
                            CurrSymbol = Symbol.None;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Reached when CodeLine.GetChar reads past the end-of-line '\0' and throws. This
                // is the only place EndOfLine is set, and it is the symbol callers' loops wait
                // for.
                CurrSymbol = Symbol.EndOfLine;
            }
            return CurrSymbol;
        }
    }
}
