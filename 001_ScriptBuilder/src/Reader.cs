using System.Text.RegularExpressions;

namespace ScriptBuilder
{
	/// <summary>
	/// Sequential character oriented source code access class
	/// </summary>
	public class Reader
	{
		// ---> Class constants
		/// <summary>
		/// This character is used as EOF (End Of File) character
		/// during character oriented parsing
		/// </summary>
		public const char ETX = '\x03';

		/// <summary>
		/// This character is used as leading character during command
		/// lines calls when arguments are specified as a string
		/// </summary>
		public const char Space = ' ';

		/// <summary>
		/// This character is used as template delimiter
		/// </summary>
		public const char Delimiter = ' ';

		/// <summary>
		/// Internal constant for invalid characters
		/// </summary>
		const char NoChar = (char)0xffff;

		// ---> Class properties
		/// <summary>
		/// Source code buffer
		/// </summary>
		string TextBuffer { get; set; } = string.Empty;

		/// <summary>
		/// Last accessed character
		/// </summary>
		public char CurrChar { get; private set; } = '\0';

		/// <summary>
		/// Character source code parse position
		/// </summary>
		public int CurrPos { get; set; } = 0;

		// ---> Constructors

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="text">Source code buffer</param>
		public Reader(string text = null)
		{
			// ---> Save the source code
			if (text != null) Text = text;
		}

		// ---> Class properties

		/// <summary>
		/// Source code buffer length
		/// </summary>
		public int Length { get { return TextBuffer.Length; } }

		/// <summary>
		/// Source code buffer access
		/// </summary>
		public string Text
		{
			get { return TextBuffer; }
			// The stored text always gets one trailing Space. Scanning loops read one character
			// past a token and then step back with PutChar; the pad makes that extra read hit a
			// blank instead of the buffer end, where GetChar throws. The getter returns the padded
			// text, so Length is one more than the text passed in.
			set
			{
				// ---> We always need the EOF character
				TextBuffer = value + Space;

				// ---> Reset source code parse position
				CurrPos = 0;
			}
		}

		// ---> String buffer management methods

		/// <summary>
		/// Remove leading and trailing characters of the source code
		/// </summary>
		/// <param name="chars">Leading and trailing characters</param>
		/// <returns>New source code string</returns>
		public string Trim(params char[] chars)
		{
			// ---> 'Cut' off leading and trailing blanks (default)
			return TextBuffer.Trim(chars);
		}

		/// <summary>
		/// Reduce source code by removing trailing characters
		/// </summary>
		/// <param name="chars">Trailing characters</param>
		public void Reduce(params char[] chars)
		{
			// ---> 'Cut' off trailing blanks
			TextBuffer = TextBuffer.TrimEnd(chars) + Space;
		}

		/// <summary>
		/// Append raw source code to source code buffer
		/// </summary>
		/// <param name="textbuffer">Raw source code</param>
		public void Append(string textbuffer)
		{
			// Blanks on both sides keep the appended text from joining the token at the old end of
			// the buffer and keep a trailing pad in place. Each call adds two extra characters.
			TextBuffer += Space + textbuffer + Space;
		}

		/// <summary>
		/// Insert raw source code into source code buffer at specified location
		/// </summary>
		/// <param name="index">Index of the buffer to insert at</param>
		/// <param name="substring">Raw source code to insert</param>
		public void Insert(int index, string substring)
		{
			// An index equal to Length is ignored, so nothing can be placed after the trailing
			// pad. The read position moves to the insert point, so the inserted text is scanned
			// next.
			if (index >= 0 && index < TextBuffer.Length)
			{
				// ---> Simply insert
				TextBuffer = TextBuffer.Insert(index, substring);
				CurrPos = index;
			}
		}

		/// <summary>
		/// Remove source code at specified location and length
		/// </summary>
		/// <param name="index">Index of the buffer to move at</param>
		/// <param name="length">Length of the buffer to remove</param>
		public void Remove(int index, int length = -1)
		{
			// length == -1 removes everything from index on, including the trailing pad; an index
			// past Length throws from string.Remove.
			if (index >= 0 && length == -1)
			{
				// ---> Remaining chars
				TextBuffer = TextBuffer.Remove(index);
				CurrPos = index;
			}
			else
			{
				if (index >= 0 && index + length <= TextBuffer.Length)
				{
					// ---> Found valid offset
					TextBuffer = TextBuffer.Remove(index, length);
					CurrPos = index;
				}
			}
		}

		// ---> Text parsing methods

		/// <summary>
		/// Jump back from the current position
		/// </summary>
		/// <param name="count">Number of backward chars</param>
		public void Rewind(int count = -1)
		{
			// The default -1 and any count at or beyond CurrPos both move to the top of the
			// buffer.
			if (count >= 0 && count < CurrPos)
				// ---> Backup number of characters
				CurrPos -= count;
			else
				// ---> Top of source reached
				CurrPos = 0;
		}

		/// <summary>
		/// Jump forward from the current position
		/// </summary>
		/// <param name="count">Number of forward chars</param>
		public void Forward(int count = 1)
		{
			// Clamps at Length; the next GetChar then throws, which callers take as end of file.
			if (CurrPos + count < Length)
				// ---> Forward number of characters
				CurrPos += count;
			else
				// ---> End of source reached
				CurrPos = Length;
		}

		/// <summary>
		/// Throwing an exception as general purpose file-not-ok signal.
		/// </summary>
		/// <returns>Next character</returns>
		public char GetChar()
		{
			// ---> Range check the access to the source code
			if (CurrPos < TextBuffer.Length)
			{
				// ---> Update current character
				CurrChar = TextBuffer[CurrPos++];
				return CurrChar;
			}
			else
				throw new System.Exception(string.Empty);
		}

		/// <summary>
		/// Restore (Putback) the last read character in source code
		/// </summary>
		public void PutChar()
		{
			// ---> Back to last character we read
			if (CurrPos > 0)
				CurrPos -= 1;
		}

		/// <summary>
		/// Returns the next char without incrementing the character source index
		/// </summary>
		/// <returns>Next character in character source</returns>
		public char NextChar()
		{
			// Peeks without moving, returning '\0' where GetChar would throw.
			if (CurrPos < TextBuffer.Length)
				// ---> This should avoid range violation errors if out of range
				return TextBuffer[CurrPos];
			else
				// ---> Top exceeded
				return '\0';
		}

		/// <summary>
		/// Skip all white space characters in source. <see cref="IsWhiteSpace"/>
		/// </summary>
		public virtual void SkipBlanks()
		{
			// Always reads at least one character. Afterwards CurrChar is the first non-blank and
			// CurrPos points one past it, which is where the scanner's Get methods expect to
			// start. Blanks running to the buffer end make GetChar throw.
			do GetChar(); while (IsWhiteSpace());
		}

		/// <summary>
		/// Check if current character is equal to the specified character value
		/// </summary>
		/// <param name="ch">Character value to compare with</param>
		/// <returns>True if current character is equal to the specified character value</returns>
		public bool IsChar(char ch)
		{
			return CurrChar == ch;
		}

		/// <summary>
		/// Check if current character is equal to one of the specified characters 
		/// </summary>
		/// <param name="chars">Characters string</param>
		/// <returns>True if current character is one of the characters in the string</returns>
		public bool IsChars(string chars)
		{
			return chars.IndexOf(CurrChar) >= 0;
		}

		/// <summary>
		/// Check if current character is between two character values
		/// </summary>
		/// <param name="lo">Lower limit</param>
		/// <param name="hi">Upper limit</param>
		/// <returns>True if current character is between limits</returns>
		public bool IsCharIn(char lo, char hi)
		{
			return (CurrChar >= lo) && (CurrChar <= hi);
		}

		/// <summary>
		/// Check if next character is equal to the specified character value
		/// </summary>
		/// <param name="ch">Character value to compare with</param>
		/// <returns>True if next character is equal to the specified character value</returns>
		public bool IsNextChar(char ch)
		{
			return NextChar() == ch;
		}

		/// <summary>
		/// Check if current character is a decimal digit
		/// </summary>
		/// <param name="ch">Optional character to check</param>
		/// <returns>True if character is a decimal digit</returns>
		public bool IsDigit(char ch = NoChar)
		{
			// ---> Test for number
			if (ch == NoChar) ch = CurrChar;
			// NoChar (0xFFFF) marks a call without argument, so these checks then fall back to
			// CurrChar.
			return char.IsDigit(ch);
		}

		/// <summary>
		/// Check if current character is a letter
		/// </summary>
		/// <param name="ch">Optional character to check</param>
		/// <returns>True if character is a letter</returns>
		public bool IsLetter(char ch = NoChar)
		{
			// ---> Test for character
			if (ch == NoChar) ch = CurrChar;
			return char.IsLetter(ch);
		}

		/// <summary>
		/// Check if current character is a valid identifier
		/// </summary>
		/// <param name="ch">Optional character to check</param>
		/// <returns>True if character is a valid identifer</returns>
		public bool IsIdent(char ch = NoChar)
		{
			// ---> Test for identifier
			if (ch == NoChar) ch = CurrChar;
			// Start character of an identifier: a letter or underscore, never a digit.
			// IsIdentifier also allows digits for the characters that follow.
			return char.IsLetter(ch) || ch == '_';
		}

		/// <summary>
		/// Check if current character is a digit or a valid identifier
		/// </summary>
		/// <param name="ch">Optional character to check</param>
		/// <returns>True if character is a digit or identifer</returns>
		public bool IsIdentifier(char ch = NoChar)
		{
			// ---> Test for identifier
			if (ch == NoChar) ch = CurrChar;
			return char.IsDigit(ch) || IsIdent(ch);
		}

		/// <summary>
		/// Check if current character is a white space character
		/// </summary>
		/// <param name="ch">Optional character to check</param>
		/// <returns>True if character is a white space</returns>
		public bool IsWhiteSpace(char ch = NoChar)
		{
			// ---> Test for a character representing white space
			if (ch == NoChar) ch = CurrChar;
			// ETX counts as blank, so SkipBlanks passes over it instead of scanning it as a token.
			return char.IsWhiteSpace(ch) || ch == ETX;
		}

		/// <summary>
		/// Compare source code to specified regular expression.
		/// The source code is compared starting from the offset specified
		/// relative to the beginning of the source code buffer.
		/// </summary>
		/// <param name="regexpr">Regular expression for comparison</param>
		/// <param name="offset">Start comparison at current position minus offset</param>
		/// <returns>True if source code starting with the offset matches the regular expression</returns>
		public bool IsRegularExpr(string regexpr, int offset = -1)
		{
			// ---> Instantiate regular expression
			Regex regex = new Regex(regexpr);

			// ---> Beginning of the source code but only with valid offset
			int currpos = CurrPos + offset;
			// With the default offset -1, matching starts at CurrChar, the character last read,
			// because CurrPos already points past it. The start is clamped to 0, and TrimEnd drops
			// the trailing pad. IsMatch accepts a match anywhere unless the pattern is anchored.
			if (currpos < 0) currpos = 0;

			// ---> Compare the NCR only without trailing whitespaces that we have added
			return regex.IsMatch(TextBuffer.Substring(currpos).TrimEnd());
		}
	}
}
