using System.Linq;

namespace ScriptBuilder
  {
  /// <summary>
  /// Display names for opcodes; the table order must match the opcode numbering, starting at 128.
  /// </summary>
  public class Mnemonic
    {
    /// <summary>
    /// A trailing space marks a word that takes operands.
    /// </summary>
    public static string[] Strings =
      {
      "IF ",
      "THEN ",
      "ELSE",
      "ELSEIF ",
      "ENDIF",
      "CASE ",
      "SELECT ",
      "ENDSELECT",
      "LOOP",
      "ENDLOOP",
      "WHILE ",
      "ENDWHILE",
      "FOR ",
      "TO ",
      "STEP ",
      "ENDFOR",
      "ON ",
      "GOTO L",
      "CALL ",
      "EXIT",
      "RETURN ",
      "FUNCTION ",
      "ENDFUNCTION ",
      "NEW ",
      "CLASS ",
      "ENDCLASS ",
      "INT", // INTERRUPT
      "TASK ",
      "WAIT ",
      "SLEEP ",
      "END",
      "CLS",
      "FONT ",
      "COLOR ",
      "LOCATE ",
      "GRAFIX ",
      "OPEN ",
      "FIND ",
      "READ ",
      "WRITE ",
      "INPUT ",
      "PRINT ",
      "FLUSH ",
      "CLOSE ",
      "INC ",
      "DEC ",
      "SEND ",
      "RECV ",
      "LOAD ",
      "STORE ",
      "SOUND ",
      "FORMAT ",
      "INSERT ",
      "DELETE ",
      "SENDSMS ",     // invokes gsm_sendSMS(number,message)
      "RECVSMS ",     // invokes gsm_recvSMS(number,message)
      "SETSERIAL ",   // invokes serial_setOutput(...),serial_setInput(...)
      "SETPWM ",      // invoke pwm_init(...)
      "SETDRIVE ",    // invokes drive_setOutput(port)
      "SETCLOCK ",    // invokes timer_setClock(...)
      "SETUPLINK ",   // invokes IrDA_setOutput(port),IrDA_setInput(port),IrDA_setCarrier(prediv)
      "SETTRIGGER ",  // invokes ducer_setInput(port)
      "SETCOUNTER ",  // invokes counter_setInput(port)
      "SETDISPLAY ",  // invokes lcd_init
      "SETNETWORK ",  // invokes net_init()
      //-----------------
      "BOOL ",
      "CHAR ",
      "BYTE ", // sorted to prevent false positives from expression parser
      "WORD ",
      "SHORT ",
      "INT ",
      "FLOAT ",
      //-----------------
      "ERROR",  // Error!
      "MSG",    // Message
      "RXD",    // RxD
      "ADC",    // ADC
      "PWM",    // PWM
      "PORT",   // A-G
      "REGS",   // R0-Rmax
      //-----------------
      "TICKS",  // SYSVAR
      "DATE",
      "YEAR",
      "MONTH",
      "DAY",
      "TIME",
      "HOUR",
      "MINUTE",
      "SECOND",
      "TIMER",
      //-----------------
      "ENABLED", // OBJECT
      "ELAPSED", // OBJECT
      //-----------------
      "COUNTER",
      "INCR",
      "DRIVE",
      "SPEED",
      "SLOPE",
      "MOVE",
      //-----------------
      "DEG", // FUNCTION
      "RAD", // FUNCTION
      "SIN", // FUNCTION
      "COS", // FUNCTION
      "TAN", // FUNCTION
      "ATN", // FUNCTION
      "SQR", // FUNCTION
      "EXP", // FUNCTION
      "LOG", // FUNCTION
      "LO", // FUNCTION
      "HI", // FUNCTION
      "ABS", // FUNCTION
      "SIGN", // FUNCTION
      "TRUNC", // FUNCTION
      "ROUND", // FUNCTION
      "MIN", // FUNCTION
      "MAX", // FUNCTION
      "POW", // FUNCTION
      "LEN", // FUNCTION
      "VAL", // FUNCTION
      "POS", // FUNCTION
      "EOF", // FUNCTION
      "SYSINFO", // FUNCTION
      //-----------------
      "CR", // STREAM
      "NL", // STREAM
      "ESC", // STREAM
      "CHR", // FUNCTION / STREAM
      "BIN", // FUNCTION / STREAM
      "HEX", // FUNCTION / STREAM
      "USING", // BUILTIN FUNC
      //-----------------
      "PROGEND"
      };

    public string this[int index]
      {
      get
        {
        // Out-of-range indexes give an empty string.
        if(index>=0 && index<Strings.Length) return Strings[index];
        return string.Empty;
        }
      }

    public static string GetMnemonic(Opcode op)
      {
      // Opcode 128 maps to the first entry; values below 128 or past the table throw.
      return Strings[(int)op-128];
      }

    public Mnemonic()
      {
      }
    }
  }
