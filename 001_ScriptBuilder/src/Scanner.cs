using System.Linq;

namespace ScriptBuilder
{
	/// <summary>
	/// Lexical analysis class for scanning source code tokens from text buffer
	/// </summary>
	public class Scanner : Reader
	{
		// ---> Constructors
		/// <summary>
		/// Class constructor
		/// </summary>
		public Scanner(string source = null) : base(source)
		{
		}

		// ---> Class properties
		/// <summary>
		/// Token value identified from scanner
		/// </summary>
		public Token CurrToken { get; protected set; } = Token.tokNONE;

		/// <summary>
		/// String value got from scanner <see cref="Token.tokSTRING"/>
		/// </summary>
		public string CurrString { get; protected set; } = string.Empty;

		/// <summary>
		/// Identifier got from scanner <see cref="Token.tokIDENT"/>
		/// </summary>
		/// <remarks>
		/// If then token specifies a directive or language specific
		/// keyword we will have valid and unique token as result.
		/// This property will also hold the converted identifier.
		/// </remarks>
		public string CurrIdent { get; protected set; } = string.Empty;

		/// <summary>
		/// Floating point constant value <see cref="Token.tokFLOAT"/>
		/// </summary>
		public double CurrFloat { get; protected set; } = 0.0;

		/// <summary>
		/// Fraction divisor of constant in scanner <see cref="Token.tokFLOAT"/>
		/// </summary>
		public double CurrDiv { get; protected set; } = 1.0;

		/// <summary>
		/// Integer constant value <see cref="Token.tokINT"/>
		/// </summary>
		public int CurrInt { get; protected set; } = 0;

		/// <summary>
		/// Preprocessor mode or normal mode scanner support
		/// </summary>
		public bool Preprocess { get; set; } = false;

		// ---> Converting methods
		/// <summary>
		/// Callback method for error message passing
		/// </summary>
		/// <param name="message">System message string</param>
		protected virtual void Error(string message)
		{
		}

		/// <summary>
		/// Identify current token as type class token
		/// </summary>
		/// <returns>True if successful</returns>
		public bool IsType()
		{
			// A type token missing from Types is not reported by IsType, even when Keywords maps a
			// word to it.
			return Types.Contains(CurrToken);
		}

		/// <summary>
		/// Check if the specified values for hours, minutes and seconds are valid and within
		/// the supported range for a date or time period. No matter of the time overflow semantic.
		/// </summary>
		/// <param name="hours">Hours value</param>
		/// <param name="minutes">Minutes value</param>
		/// <param name="seconds">Seconds value</param>
		/// <returns>True if the values specify a possible period</returns>
		private bool IsValidPeriod(int hours, int minutes, int seconds)
		{
			// ---> Check if we have valid hours, minutes and seconds stamp
			return hours >= 0 && hours <= 99
				&& minutes >= 0 && minutes <= 59
				&& seconds >= 0 && seconds <= 59;
		}

		/// <summary>
		/// Check if the specified values for hours, minutes and seconds are valid and within
		/// the supported range for a time.
		/// </summary>
		/// <param name="hours">Hours value</param>
		/// <param name="minutes">Minutes value</param>
		/// <param name="seconds">Seconds value</param>
		/// <returns>True if the values specify a valid time</returns>
		private bool IsValidTime(int hours, int minutes, int seconds)
		{
			// ---> Check if we have valid hours, minutes and seconds stamp
			return IsValidPeriod(hours, minutes, seconds)
				&& hours <= 23;
		}

		/// <summary>
		/// Encode a valid time period from hours, minutes and seconds into seconds.
		/// </summary>
		/// <param name="hours">Hours value</param>
		/// <param name="minutes">Minutes value</param>
		/// <param name="seconds">Seconds value</param>
		/// <returns>Encoded time period in seconds or -1 if error</returns>
		private int EncodeTime(int hours, int minutes, int seconds)
		{
			// ---> Encode to seconds and return result
			if (IsValidPeriod(hours, minutes, seconds))
				return hours * 60 * 60 + minutes * 60 + seconds;
			else
				return -1;
		}

		/// <summary>
		/// Check if the specified values for year, month and day are valid and within
		/// the supported range.
		/// </summary>
		/// <param name="year">Four digit year value</param>
		/// <param name="month">Month value</param>
		/// <param name="day">Day value</param>
		/// <returns>True if the values specify a valid date</returns>
		private bool IsValidDate(int year, int month, int day)
		{
			// ---> Days per month matrix
			byte[] days = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

			// ---> Check if we have valid date
			if (day >= 1 && month >= 1 && month <= 12
				&& year >= 2000 && year <= 2067)
			{
				// ---> Get days in requested month
				int maxdays = days[month - 1];
				// year % 4 alone is a correct leap rule here, since 2000 is a leap year and the
				// range stops before 2100.
				if (year % 4 == 0 && month == 2)
					// ---> Take care about Feb, 29th !
					maxdays++;

				// ---> Compare with the requested virtual day (month)
				return day <= maxdays;
			}

			// ---> No valid date
			return false;
		}

		/// <summary>
		/// Encode a valid date specified by year, month and day into seconds.
		/// </summary>
		/// <param name="year">Four digit year value</param>
		/// <param name="month">Month value</param>
		/// <param name="day">Day value</param>
		/// <returns></returns>
		private int EncodeDate(int year, int month, int day)
		{
			// ---> Offsets to next month in days
			int[] pos = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334 };

			// ---> Check if we have valid date
			if (IsValidDate(year, month, day))
			{
				// ---> Number of leap years to add after 1998
				int result = (year - 2000) * 365 + (year - 1997) / 4 + pos[month - 1] + day - 1;
				// Days from 1.1.2000. (year - 1997) / 4 counts earlier years' leap days: 0 for
				// 2000, 1 for 2001 to 2004. The current Feb 29 is added below. Example: 1.3.2000
				// is 59 + 1 = 60 days, 5,184,000 seconds. The 2067 cap keeps int: 31.12.2067 is
				// 24836 days, 2,145,830,400 seconds.
				if (year % 4 == 0 && month > 2)
					// ---> Take care about Feb, 29th !
					result++;

				// ---> Encode to seconds
				return result * 86400;
			}
			// GetNumeric stores this -1 as the constant's value after calling Error.
			return -1;
		}

		/// <summary>
		/// Check if the values specify a valid IP address.
		/// </summary>
		/// <param name="addr0">IP address byte 0</param>
		/// <param name="addr1">IP address byte 1</param>
		/// <param name="addr2">IP address byte 2</param>
		/// <param name="addr3">IP address byte 3</param>
		/// <returns>True if the values specify a valid address</returns>
		private bool IsValidAddress(int addr0, int addr1, int addr2, int addr3)
		{
			// ---> Check range of address bytes per address byte
			return addr0 >= 0 && addr0 <= 255
				&& addr1 >= 0 && addr1 <= 255
				&& addr2 >= 0 && addr2 <= 255
				&& addr3 >= 0 && addr3 <= 255;
		}

		/// <summary>
		/// Encode a valid IP address from four address bytes.
		/// </summary>
		/// <param name="addr0">IP address byte 0</param>
		/// <param name="addr1">IP address byte 1</param>
		/// <param name="addr2">IP address byte 2</param>
		/// <param name="addr3">IP address byte 3</param>
		/// <returns></returns>
		private int EncodeAddress(int addr0, int addr1, int addr2, int addr3)
		{
			// ---> Check if we have valid IP address
			if (IsValidAddress(addr0, addr1, addr2, addr3))
				// ---> Return address bytes as integer
				return addr0 << 24 | addr1 << 16 | addr2 << 8 | addr3;
			return -1;
		}

		/// <summary>
		/// Convert and copy valid identifier character sequence from source to string
		/// </summary>
		private void GetIdent()
		{
			// ---> Result is token identifier
			CurrToken = Token.tokIDENT;
			CurrIdent = string.Empty;

			// ---> Copy source letters while being valid identifier
			while (IsIdentifier())
			{
				CurrIdent += CurrChar.ToString();
				GetChar();
			}
			// The loop stops one character past the identifier; stepping back lets the next
			// GetToken read it again.
			PutChar();
		}

		/// <summary>
		/// Convert valid identifier character sequence to language keyword
		/// </summary>
		private void GetKeyword()
		{
			// ---> Check if we discovered a language specific keyword such as variables
			CurrToken = KeywordList.Find(CurrIdent);
		}

		/// <summary>
		/// Convert and copy valid constant character sequence from source and 
		/// evaluate integral binary number in base 2 (prefix: %)
		/// </summary>
		private void GetBinary()
		{
			// ---> Result is integer
			CurrToken = Token.tokINT;
			// Entered on the first character after '%'; no digits gives 0. Example: %101 is 5.
			CurrInt = 0;

			// ---> Generate constant digits while being valid binary digits
			while (IsChar('0') || IsChar('1'))
			{
				// ---> Fetch one digit at time
				CurrInt = CurrInt * 2 + (CurrChar - '0');
				GetChar();
			}
			PutChar();
		}

		/// <summary>
		/// Convert and copy valid constant character sequence from source and 
		/// evaluate integral decimal number in base 10
		/// </summary>
		private void GetDecimal()
		{
			// ---> Result is integer
			CurrToken = Token.tokINT;
			// No PutChar here: CurrChar stays on the first non-digit so GetNumeric can test for
			// '.' or ':', and GetNumeric steps back at its end. CurrDiv ends as 10 to the number
			// of digits read, leading zeros included, so '05' read as a fraction is 5 / 100.
			CurrDiv = 1.0;
			CurrInt = 0;

			// ---> Generate constant digits while being valid decimal digits
			while (IsDigit())
			{
				// ---> Fetch one digit at time
				CurrInt = CurrInt * 10 + (CurrChar - '0');
				CurrDiv *= 10;
				GetChar();
			}
		}

		/// <summary>
		/// Convert and copy valid constant character sequence from source and
		/// evaluate integral or floating point number, or time, or date
		/// </summary>
		private void GetNumeric()
		{
			// ---> Default result is integer
			CurrToken = Token.tokINT;

			// ---> Floating point constant?
			if (IsChar('.'))
			{
				// ---> Check next position for digit
				if (IsDigit(NextChar()))
				{
					// ---> Integer value is day
					int day = CurrInt;
					// On entry CurrInt holds the integer part and CurrChar the character after it.
					// The first number serves as the day of a date or the first byte of an
					// address.
					int addr0 = CurrInt;
					CurrFloat = CurrInt;

					// ---> Take fractional digit after sign
					GetChar();
					// GetChar steps from the '.' onto the first digit, where GetDecimal has to
					// start.
					GetDecimal();

					// ---> Date constant?
					if (IsChar('.') && IsDigit(NextChar()))
					{
						// ---> Integer value is month
						int mon = CurrInt;
						int addr1 = CurrInt;

						// ---> Take fractional digit after sign
						GetChar();
						GetDecimal();

						// ---> Address constant?
						if (IsChar('.') && IsDigit(NextChar()))
						{
							// ---> Integer value is third address byte
							int addr2 = CurrInt;

							// ---> Take fractional digit after sign
							GetChar();
							GetDecimal();
							int addr3 = CurrInt;

							// ---> Check valid address constant
							if (!IsValidAddress(addr0, addr1, addr2, addr3))
								Error("Invalid address constant - use: xx.xx.xx.xx");
							CurrInt = EncodeAddress(addr0, addr1, addr2, addr3);
							CurrToken = Token.tokINT;
						}
						else
						{
							// ---> Integer value is year
							int yy = CurrInt;

							// ---> Check valid date constant
							if (!IsValidDate(yy, mon, day))
								Error("Invalid date constant - use: dd.mm.yyyy");
							// Error only reports: an invalid date such as 30.2.2020 still gives
							// tokINT with -1.
							CurrInt = EncodeDate(yy, mon, day);
							CurrToken = Token.tokINT;
						}
					}
					else
					{
						// ---> Adjust fractional digits and make floating point constant
						CurrFloat += CurrInt / CurrDiv;
						// Example: 3.25 gives CurrFloat 3, then 25 / 100 is added.
						CurrToken = Token.tokFLOAT;
					}
				}
				else
					Error("Invalid floating point constant.");
			}
			// ---> Time constant?
			else if (IsChar(':'))
			{
				// ---> Check next position for digit
				if (IsDigit(NextChar()))
				{
					// ---> Integer value could be hours or minutes
					int hrs = CurrInt;
					// hh:mm and hh:mm:ss give seconds as tokINT; mm:ss.f and hh:mm:ss.f give
					// seconds with a fraction as tokFLOAT. A ':' not followed by a digit leaves
					// the number as tokINT and the colon for the next token.
					int min = 0;
					int sec = 0;
					bool separator = false;

					// ---> Take integer value after separator
					GetChar();
					GetDecimal();
					min = CurrInt;

					// ---> Found seconds separator
					if (IsChar(':') && IsDigit(NextChar()))
					{
						// ---> Take integer value after separator
						GetChar();
						GetDecimal();
						sec = CurrInt;
						separator = true;
					}

					// ---> Fractional digits available?
					if (IsChar('.') && IsDigit(NextChar()))
					{
						// ---> 00:mm.fraction, first integer encountered was minutes
						if (!separator) { sec = min; min = hrs; hrs = 0; }

						// ---> Take integer value after separator
						GetChar();
						GetDecimal();

						// ---> Timestamp = hh:mm:ss.fractional
						CurrFloat = EncodeTime(hrs, min, sec);
						// The fractional form allows hours up to 99, the integer form below only
						// up to 23. CurrDiv > 1000 means more than three fractional digits.
						// Example: 1:30.5 is shifted to 0 h, 1 min, 30 s and gives 90.5.
						if (CurrFloat < 0 || CurrDiv > 1000)
							Error("Invalid time constant - use: [hh:]mm:ss.ms");
						CurrFloat += CurrInt / CurrDiv;
						CurrToken = Token.tokFLOAT;
					}
					else
					{
						// ---> Valid timestamp?
						if (!IsValidTime(hrs, min, sec))
							Error("Invalid time constant - use: hh:mm[:ss]");
						// Example: 12:30 gives 12 * 3600 + 30 * 60 = 45000.
						CurrInt = EncodeTime(hrs, min, sec);
						CurrToken = Token.tokINT;
					}
				}
				// ---> ST uses ':' as assignment operator
			}
			// ---> Step back one char as potential terminator
			PutChar();
		}

		/// <summary>
		/// Convert and copy valid constant character sequence from source and 
		/// evaluate integral sedecimal number in base 16
		/// </summary>
		private void GetSedecimal()
		{
			// ---> Result is integer
			CurrToken = Token.tokINT;
			CurrInt = 0;

			// ---> Generate constant digits while being valid sedecimal digits
			//		on special request: a-f <=> 10-15, A-F <=> 10-15
			while (IsDigit() || IsCharIn('a', 'f') || IsCharIn('A', 'F'))
			{
				if (IsDigit())
					CurrInt = (CurrInt << 4) + (CurrChar - '0');
				else if (IsCharIn('a', 'f'))
					CurrInt = (CurrInt << 4) + (CurrChar - 'a' + 10);
				else if (IsCharIn('A', 'F'))
					CurrInt = (CurrInt << 4) + (CurrChar - 'A' + 10);
				GetChar();
			}
			PutChar();
		}

		/// <summary>
		/// Convert and copy valid string character sequence from source to string
		/// </summary>
		private void GetString()
		{
			// ---> Result is string
			CurrToken = Token.tokSTRING;
			// Entered on the opening quote. There is no escape sequence, so a string cannot hold a
			// double quote. The closing quote is consumed, so no PutChar follows.
			CurrString = string.Empty;

			try
			{
				// ---> Copy source letters while not reaching double quote char (")
				bool end = false;
				while (!end)
				{
					switch (GetChar())
					{
						// ---> End of string reached?
						case '"':
							end = true;
							break;
						default:
							CurrString += CurrChar.ToString();
							break;
					}
				}
			}
			catch (System.Exception)
			{
				// Reached when GetChar throws at the buffer end; CurrString keeps what was read,
				// trailing pad included.
				Error("Missing end of string (\").");
			}
		}

		/// <summary>
		/// Convert and copy valid character constant from source to integer
		/// </summary>
		private void GetCharacter()
		{
			// ---> Result is character equal to an integer
			CurrToken = Token.tokCHAR;
			// The value is the UTF-16 code of the character. '' and 'ab' are errors; for 'ab'
			// CurrInt holds the last character.
			CurrInt = 0;

			// An exception thrown by an Error override inside this try is caught below and
			// reported again as a missing apostrophe.
			try
			{
				// ---> Copy source letters while not reaching apostrophe char (')
				bool end = false;
				int count = 0;
				while (!end)
				{
					switch (GetChar())
					{
						// ---> Valid end of character found?
						case '\'':
							end = true;
							break;
						default:
							// ---> Use ASCII char value
							CurrInt = CurrChar;
							count++;
							break;
					}
				}

				// ---> We must have exactly one character
				if (count != 1)
					Error("Invalid char constant - use: '<single char>'.");
			}
			catch (System.Exception)
			{
				Error("Missing end of char (').");
			}
		}

		/// <summary>
		/// Fetch valid preprocessor directive from source and convert to keyword token.
		/// </summary>
		private void GetDirective()
		{
			// ---> Result is keyword
			CurrToken = Token.tokIDENT;
			// Entered on the '#'. Only letters follow, so a digit or '_' ends the name. An unknown
			// directive stays tokIDENT with its '#' kept.
			CurrIdent = "#";

			// ---> Take over hash
			GetChar();

			// ---> Copy source letters while being valid identifier
			while (IsLetter())
			{
				CurrIdent += CurrChar.ToString();
				GetChar();
			}
			PutChar();
		}

		// ---> Conversion methods

		/// <summary>
		/// Scan input source code for next valid token and set token pointer to position
		/// </summary>
		/// <param name="pos">Position in character source</param>
		/// <returns>Encountered token</returns>
		/// <remarks>
		/// Source code parse position is moved forward from letters and whitespaces.
		/// It remains at the final delimiter or closing bracket.
		/// </remarks>
		public Token GetToken(int pos = -1)
		{
			// ---> Find token at given position
			if (pos >= 0)
				CurrPos = pos;
			// Any exception here ends the token as tokEOL: GetChar at the buffer end, and also one
			// thrown by an Error override.
			try
			{
				// ---> Check for white spaces and leading comment chars
				SkipBlanks();

				// ---> Parser branching for identifiers
				if (IsIdent())
				{
					GetIdent();
					GetKeyword();
				}
				// ---> Parser branching for integer constants
				else if (IsDigit())
				{
					GetDecimal();
					// GetDecimal reads the integer part; GetNumeric then picks integer, float,
					// date, time or address from what follows.
					GetNumeric();
				}
				// ---> Parser branching for binary constants
				else if (IsChar('%'))
				{
					// ---> Take over prefix
					GetChar();
					GetBinary();
				}
				// ---> Parser branching for sedecimal constants
				else if (IsChar('$'))
				{
					// ---> Take over prefix
					GetChar();
					GetSedecimal();
				}
				// ---> Parser branching for LIT constants
				else if (IsChar('"'))
				{
					GetString();
				}
				// ---> Parser branching for LIT constants
				else if (IsChar('\''))
				{
					GetCharacter();
				}
				// ---> Parser branching for preprocessor directives
				else if (IsChar('#'))
				{
					// ---> Enable preprocessor parser?
					if (Preprocess)
					{
						GetDirective();
						GetKeyword();
					}
					// ---> No preprocessor parse support: Left over '#` character is leading data band char
					else
						CurrToken = Token.tokSHARP;
				}
				// ---> Parser branching for possible single char assignment operators
				else if (IsChar('='))
				{
					// SkipBlanks already consumed the first character, so only the second of a
					// two-character operator needs GetChar.
					if (IsNextChar('='))
					{
						GetChar();
						CurrToken = Token.tokEQU;
					}
					else
						CurrToken = Token.tokASSIGN;
				}
				// ---> Parser branching for possible single char less than operators
				else if (IsChar('<'))
				{
					if (IsNextChar('<'))
					{
						GetChar();
						CurrToken = Token.tokSHL;
					}
					else if (IsNextChar('>'))
					{
						GetChar();
						CurrToken = Token.tokNEQ;
					}
					else if (IsNextChar('='))
					{
						GetChar();
						CurrToken = Token.tokLEQ;
					}
					else
						CurrToken = Token.tokLST;
				}
				// ---> Parser branching for possible single char greater than operators
				else if (IsChar('>'))
				{
					if (IsNextChar('>'))
					{
						GetChar();
						CurrToken = Token.tokSHR;
					}
					else if (IsNextChar('='))
					{
						GetChar();
						CurrToken = Token.tokGEQ;
					}
					else
						CurrToken = Token.tokGRT;
				}
				// ---> Parser branching for possible comment introduction
				else if (IsChar('/'))
				{
					if (IsNextChar('/'))
					{
						// The rest of the line is not skipped here; CurrPos stays just after the
						// second slash.
						GetChar();
						CurrToken = Token.tokEOL;
					}
					else
						CurrToken = Token.tokDIV;
				}
				// ---> Parser branching for other single char operator symbols
				else
					switch (CurrChar)
					{
						case '+': CurrToken = Token.tokADD; break;
						case '-': CurrToken = Token.tokSUB; break;
						case '*': CurrToken = Token.tokMUL; break;
						// '.' and ':' reach this switch only when they do not follow digits, so
						// '.5' is tokDOT followed by the integer 5.
						case '.': CurrToken = Token.tokDOT; break;
						case ',': CurrToken = Token.tokCOMMA; break;
						case ':': CurrToken = Token.tokCOLON; break;
						// ---> Parser branching for delimiters
						case '(': CurrToken = Token.tokLPAR; break;
						case ')': CurrToken = Token.tokRPAR; break;
						case '[': CurrToken = Token.tokLBRAK; break;
						case ']': CurrToken = Token.tokRBRAK; break;
						case '{': CurrToken = Token.tokLBRAC; break;
						case '}': CurrToken = Token.tokRBRAC; break;

						default: CurrToken = Token.tokNONE; break;
					}
			}
			// ---> EOF reached
			catch (System.Exception)
			{
				CurrToken = Token.tokEOL;
			}
			return CurrToken;
		}

		/// <summary>
		/// Treat remaining source code after current token position as a token
		/// </summary>
		/// <param name="pos">Position in character source</param>
		/// <returns>Token value</returns>
		public string GetTokens(int pos = -1)
		{
			// ---> Find tokens at given position
			if (pos >= 0)
				CurrPos = pos;
			try
			{
				// ---> Common terminator
				CurrToken = Token.tokSTRING;
				CurrString = string.Empty;
				// Ends only when GetChar throws at the buffer end, leaving CurrPos at Length.
				while (true)
					CurrString += GetChar().ToString();
			}
			// ---> EOF reached
			catch (System.Exception)
			{
			}
			// TrimEnd drops the trailing pad and any other trailing whitespace.
			return CurrString.TrimEnd();
		}

		// ---> Language specific data types
		private static readonly Token[] Types = {
			Token.typBOOL, Token.typBYTE, Token.typCHAR, Token.typINT16,
			Token.typINT32, Token.typWORD, Token.typFLOAT, Token.typOBJECT
		};

		// ---> Keyword token identification list
		private static readonly Keywords KeywordList = new Keywords();
	}
}
