/*
 * Builds the reserved-word table that maps the upper-case spellings of script keywords, data
 * types, built-in variables, intrinsic and formatting functions and preprocessor directives to
 * their Token values. The Scanner keeps one static instance of it. After GetIdent or GetDirective
 * has collected a complete identifier into CurrIdent, GetKeyword hands it to Find. Find
 * upper-cases the text and returns the mapped token, or tokIDENT when there is no entry. Because
 * each lookup matches a whole identifier, entries that share a prefix, such as SET and SETPWM, do
 * not interfere, and the order of registration does not matter.
 */
namespace ScriptBuilder
{
	/// <summary>
	/// Deriving from Dictionary gives keyed lookup on Ident values cast from the strings below.
	/// Find passes a plain upper-cased string straight to TryGetValue, so it relies on a string
	/// converting to Ident there as well.
	/// </summary>
	internal class Keywords : System.Collections.Generic.Dictionary<Ident, Token>
	{
		/// <summary>
		/// Wraps Dictionary.Add, so registering the same spelling twice throws ArgumentException.
		/// Scanner creates its table in a static field initializer, so such a duplicate would
		/// surface as a TypeInitializationException the first time Scanner is used. Every key is
		/// written in upper case to match the upper-cased text Find looks up.
		/// </summary>
		void SetAt(Ident ident, Token token)
		{
			// ---> Character sensitive reserved words (language keywords)
			base.Add(ident, token);
		}

		/// <summary>
		/// Fills the whole table in one pass. Scanner holds a single static readonly instance, so
		/// every scanner shares the result of this one run.
		/// </summary>
		public Keywords()
		{
			// ---> General language keywords
			SetAt((Ident)"AS", Token.tokAS);
			SetAt((Ident)"OR", Token.tokOR);
			SetAt((Ident)"AND", Token.tokAND);
			SetAt((Ident)"XOR", Token.tokXOR);
			SetAt((Ident)"MOD", Token.tokMOD);
			SetAt((Ident)"NOT", Token.tokNOT);

			SetAt((Ident)"NEG", Token.tokNEG);
			SetAt((Ident)"NEW", Token.tokNEW);

			// ELSE and ENDIF are separate keys from #ELSE and #ENDIF further down. A leading '#'
			// only reaches CurrIdent through GetDirective, which GetToken calls only in Preprocess
			// mode, so ordinary code reading ELSE always gets keyELSE.
			SetAt((Ident)"IF", Token.keyIF);
			SetAt((Ident)"THEN", Token.keyTHEN);
			SetAt((Ident)"ELSE", Token.keyELSE);
			SetAt((Ident)"ELSEIF", Token.keyELSEIF);
			SetAt((Ident)"ENDIF", Token.keyENDIF);

			SetAt((Ident)"CASE", Token.keyCASE);
			SetAt((Ident)"SELECT", Token.keySELECT);
			SetAt((Ident)"ENDSELECT", Token.keyENDSELECT);

			SetAt((Ident)"LOOP", Token.keyLOOP);
			SetAt((Ident)"ENDLOOP", Token.keyENDLOOP);

			SetAt((Ident)"WHILE", Token.keyWHILE);
			SetAt((Ident)"ENDWHILE", Token.keyENDWHILE);

			SetAt((Ident)"FOR", Token.keyFOR);
			SetAt((Ident)"TO", Token.keyTO);
			SetAt((Ident)"STEP", Token.keySTEP);
			SetAt((Ident)"ENDFOR", Token.keyENDFOR);

			SetAt((Ident)"ON", Token.keyON);
			SetAt((Ident)"GOTO", Token.keyGOTO);

			SetAt((Ident)"CALL", Token.keyCALL);
			SetAt((Ident)"EXIT", Token.keyEXIT);
			SetAt((Ident)"RETURN", Token.keyRETURN);

			SetAt((Ident)"FUNCTION", Token.keyFUNCTION);
			SetAt((Ident)"ENDFUNCTION", Token.keyENDFUNCTION);

			SetAt((Ident)"CLASS", Token.keyCLASS);
			SetAt((Ident)"PUBLIC", Token.keyPUBLIC);
			SetAt((Ident)"PRIVATE", Token.keyPRIVATE);
			SetAt((Ident)"ENDCLASS", Token.keyENDCLASS);

			SetAt((Ident)"TASK", Token.keyTASK);
			SetAt((Ident)"LOCK", Token.keyLOCK);
			SetAt((Ident)"UNLOCK", Token.keyUNLOCK);
			SetAt((Ident)"WATCHDOG", Token.keyWATCHDOG);
			SetAt((Ident)"END", Token.keyEND);

			SetAt((Ident)"WAIT", Token.keyWAIT);
			SetAt((Ident)"SLEEP", Token.keySLEEP);

			SetAt((Ident)"OPEN", Token.keyOPEN);
			SetAt((Ident)"FIND", Token.keyFIND);
			SetAt((Ident)"READ", Token.keyREAD);
			SetAt((Ident)"WRITE", Token.keyWRITE);
			SetAt((Ident)"PRINT", Token.keyPRINT);
			SetAt((Ident)"FLUSH", Token.keyFLUSH);
			SetAt((Ident)"CLOSE", Token.keyCLOSE);
			SetAt((Ident)"INPUT", Token.keyINPUT);
			SetAt((Ident)"OUTPUT", Token.keyOUTPUT);
			SetAt((Ident)"APPEND", Token.keyAPPEND);
			SetAt((Ident)"FROM", Token.keyFROM);

			SetAt((Ident)"CONST", Token.keyCONST);
			SetAt((Ident)"SYMBOL", Token.keySYMBOL);
			SetAt((Ident)"IMPORT", Token.keyIMPORT);
			SetAt((Ident)"INC", Token.keyINC);
			SetAt((Ident)"DEC", Token.keyDEC);
			SetAt((Ident)"SEND", Token.keySEND);
			SetAt((Ident)"RECV", Token.keyRECV);

			SetAt((Ident)"LOAD", Token.keyLOAD);
			SetAt((Ident)"STORE", Token.keySTORE);
			SetAt((Ident)"SOUND", Token.keySOUND);
			SetAt((Ident)"FORMAT", Token.keyFORMAT);
			SetAt((Ident)"INSERT", Token.keyINSERT);
			SetAt((Ident)"DELETE", Token.keyDELETE);

			SetAt((Ident)"SENDSMS", Token.keySENDSMS);
			SetAt((Ident)"RECVSMS", Token.keyRECVSMS);

			SetAt((Ident)"CLS", Token.keyCLS);
			SetAt((Ident)"FONT", Token.keyFONT);
			SetAt((Ident)"COLOR", Token.keyCOLOR);
			SetAt((Ident)"LOCATE", Token.keyLOCATE);

			SetAt((Ident)"SETPWM", Token.keySETPWM);
			SetAt((Ident)"SETDRIVE", Token.keySETDRIVE);
			SetAt((Ident)"SETCLOCK", Token.keySETCLOCK);
			SetAt((Ident)"SETSERIAL", Token.keySETSERIAL);
			SetAt((Ident)"SETUPLINK", Token.keySETUPLINK);
			SetAt((Ident)"SETTRIGGER", Token.keySETTRIGGER);
			SetAt((Ident)"SETCOUNTER", Token.keySETCOUNTER);
			SetAt((Ident)"SETDISPLAY", Token.keySETDISPLAY);
			SetAt((Ident)"SETNETWORK", Token.keySETNETWORK);
			// SET is matched only as a whole word. The scanner reads SETPWM to its end before
			// calling Find, so the shorter key never captures the longer ones.
			SetAt((Ident)"SET", Token.keySET);

			SetAt((Ident)"DRAW", Token.keyDRAW);
			SetAt((Ident)"LINE", Token.keyLINE);
			SetAt((Ident)"FRAME", Token.keyFRAME);
			SetAt((Ident)"SCROLL", Token.keySCROLL);
			SetAt((Ident)"CIRCLE", Token.keyCIRCLE);
			SetAt((Ident)"PICTURE", Token.keyPICTURE);
			SetAt((Ident)"BARGRAPH", Token.keyBARGRAPH);
			SetAt((Ident)"DEFSYMBOL", Token.keyDEFSYMBOL);

			// ---> Language specific data types
			SetAt((Ident)"BOOL", Token.typBOOL);
			// These eight type entries correspond to the eight tokens in Scanner.Types. A type
			// token added here must also be added there, or IsType will report false for it.
			SetAt((Ident)"CHAR", Token.typCHAR);
			SetAt((Ident)"BYTE", Token.typBYTE);
			SetAt((Ident)"WORD", Token.typWORD);
			// The script spellings differ from the token names: SHORT yields typINT16 and INT
			// yields typINT32.
			SetAt((Ident)"SHORT", Token.typINT16);
			SetAt((Ident)"INT", Token.typINT32);
			SetAt((Ident)"FLOAT", Token.typFLOAT);
			SetAt((Ident)"OBJECT", Token.typOBJECT);

			// ---> Internal language registers
			SetAt((Ident)"REGS", Token.varREGS);

			// ---> Internal language variables
			SetAt((Ident)"ERROR", Token.varERR);

			SetAt((Ident)"MSG0", Token.varMSG0);
			SetAt((Ident)"MSG1", Token.varMSG1);
			SetAt((Ident)"MSG2", Token.varMSG2);

			// Only RXD0, RXD1, RXD2, RXD8 and RXD9 are registered. A script name such as RXD5
			// finds no entry and comes back from Find as an ordinary tokIDENT.
			SetAt((Ident)"RXD0", Token.varRXD0);
			SetAt((Ident)"RXD1", Token.varRXD1);
			SetAt((Ident)"RXD2", Token.varRXD2);
			SetAt((Ident)"RXD8", Token.varRXD8);
			SetAt((Ident)"RXD9", Token.varRXD9);

			SetAt((Ident)"PWM0", Token.varPWM0);
			SetAt((Ident)"PWM1", Token.varPWM1);
			SetAt((Ident)"PWM2", Token.varPWM2);
			SetAt((Ident)"PWM3", Token.varPWM3);
			SetAt((Ident)"PWM4", Token.varPWM4);
			SetAt((Ident)"PWM5", Token.varPWM5);
			SetAt((Ident)"PWM6", Token.varPWM6);
			SetAt((Ident)"PWM7", Token.varPWM7);

			SetAt((Ident)"ADC0", Token.varADC0);
			SetAt((Ident)"ADC1", Token.varADC1);
			SetAt((Ident)"ADC2", Token.varADC2);
			SetAt((Ident)"ADC3", Token.varADC3);
			SetAt((Ident)"ADC4", Token.varADC4);
			SetAt((Ident)"ADC5", Token.varADC5);
			SetAt((Ident)"ADC6", Token.varADC6);
			SetAt((Ident)"ADC7", Token.varADC7);
			SetAt((Ident)"ADC8", Token.varADC8);
			SetAt((Ident)"ADC9", Token.varADC9);
			
			SetAt((Ident)"PORT0", Token.varPORT0);
			SetAt((Ident)"PORT1", Token.varPORT1);
			SetAt((Ident)"PORT2", Token.varPORT2);
			SetAt((Ident)"PORT3", Token.varPORT3);
			SetAt((Ident)"PORT4", Token.varPORT4);
			SetAt((Ident)"PORT5", Token.varPORT5);
			SetAt((Ident)"PORT6", Token.varPORT6);
			SetAt((Ident)"PORT7", Token.varPORT7);
			SetAt((Ident)"PORT8", Token.varPORT8);
			SetAt((Ident)"PORT9", Token.varPORT9);

			SetAt((Ident)"TICKS", Token.varTICKS);
			SetAt((Ident)"TICKS0", Token.varTICKS0);
			SetAt((Ident)"TICKS1", Token.varTICKS1);
			SetAt((Ident)"TICKS2", Token.varTICKS2);
			SetAt((Ident)"TICKS3", Token.varTICKS3);
			SetAt((Ident)"TICKS4", Token.varTICKS4);
			SetAt((Ident)"TICKS5", Token.varTICKS5);
			SetAt((Ident)"TICKS6", Token.varTICKS6);
			SetAt((Ident)"TICKS7", Token.varTICKS7);
			SetAt((Ident)"TICKS8", Token.varTICKS8);
			SetAt((Ident)"TICKS9", Token.varTICKS9);

			// Every spelling in this table is reserved in scripts. A user name written as Time,
			// Speed or Position is upper-cased by Find and returned as the built-in variable token
			// instead of tokIDENT.
			SetAt((Ident)"DATE", Token.varDATE);
			SetAt((Ident)"YEAR", Token.varYEAR);
			SetAt((Ident)"MONTH", Token.varMONTH);
			SetAt((Ident)"DAY", Token.varDAY);
			SetAt((Ident)"TIME", Token.varTIME);
			SetAt((Ident)"HOUR", Token.varHOUR);
			SetAt((Ident)"MINUTE", Token.varMINUTE);
			SetAt((Ident)"SECOND", Token.varSECOND);

			SetAt((Ident)"TIMER0", Token.varTIMER0);
			SetAt((Ident)"TIMER1", Token.varTIMER1);
			SetAt((Ident)"TIMER2", Token.varTIMER2);
			SetAt((Ident)"TIMER3", Token.varTIMER3);
			SetAt((Ident)"TIMER4", Token.varTIMER4);
			SetAt((Ident)"TIMER5", Token.varTIMER5);
			SetAt((Ident)"TIMER6", Token.varTIMER6);
			SetAt((Ident)"TIMER7", Token.varTIMER7);
			SetAt((Ident)"TIMER8", Token.varTIMER8);
			SetAt((Ident)"TIMER9", Token.varTIMER9);
			// The scanner reads letters and digits as one run, so a text like TIMER0ENABLED is a
			// single unknown identifier. ENABLED is only found when it stands as a word of its
			// own.
			SetAt((Ident)"ENABLED", Token.varENABLED);
			SetAt((Ident)"ELAPSED", Token.varELAPSED);

			SetAt((Ident)"COUNTER0", Token.varCOUNTER0);
			SetAt((Ident)"COUNTER1", Token.varCOUNTER1);
			SetAt((Ident)"COUNTER2", Token.varCOUNTER2);
			SetAt((Ident)"COUNTER3", Token.varCOUNTER3);
			SetAt((Ident)"COUNTER4", Token.varCOUNTER4);
			SetAt((Ident)"COUNTER5", Token.varCOUNTER5);
			SetAt((Ident)"COUNTER6", Token.varCOUNTER6);
			SetAt((Ident)"COUNTER7", Token.varCOUNTER7);
			SetAt((Ident)"COUNTER8", Token.varCOUNTER8);
			SetAt((Ident)"COUNTER9", Token.varCOUNTER9);
			SetAt((Ident)"INCR", Token.varINCR);

			SetAt((Ident)"DRIVE0", Token.varDRIVE0);
			SetAt((Ident)"DRIVE1", Token.varDRIVE1);
			SetAt((Ident)"POSITION", Token.varPOSITION);
			SetAt((Ident)"SPEED", Token.varSPEED);
			SetAt((Ident)"SLOPE", Token.varSLOPE);
			SetAt((Ident)"MOVE", Token.varMOVE);

			// ---> Language specific intrinsic functions
			SetAt((Ident)"DEG", Token.funDEG);
			SetAt((Ident)"RAD", Token.funRAD);
			SetAt((Ident)"SIN", Token.funSIN);
			SetAt((Ident)"COS", Token.funCOS);
			SetAt((Ident)"TAN", Token.funTAN);
			SetAt((Ident)"ATN", Token.funATN);
			SetAt((Ident)"SQR", Token.funSQR);
			SetAt((Ident)"EXP", Token.funEXP);
			SetAt((Ident)"LOG", Token.funLOG);
			SetAt((Ident)"POW", Token.funPOW);

			SetAt((Ident)"LEN", Token.funLEN);
			SetAt((Ident)"VAL", Token.funVAL);
			SetAt((Ident)"POS", Token.funPOS);

			SetAt((Ident)"LO", Token.funLO);
			SetAt((Ident)"HI", Token.funHI);

			SetAt((Ident)"MIN", Token.funMIN);
			SetAt((Ident)"MAX", Token.funMAX);
			SetAt((Ident)"ABS", Token.funABS);
			SetAt((Ident)"SIGN", Token.funSIGN);
			SetAt((Ident)"TRUNC", Token.funTRUNC);
			SetAt((Ident)"ROUND", Token.funROUND);

			// The word EOF maps to funEOF. Running out of input inside GetToken produces tokEOL
			// instead, never this token.
			SetAt((Ident)"EOF", Token.funEOF);
			SetAt((Ident)"SYSINFO", Token.funSYSINFO);

			// ---> Language specific formatting functions
			SetAt((Ident)"CR", Token.fmtCR);
			SetAt((Ident)"NL", Token.fmtNL);
			SetAt((Ident)"ESC", Token.fmtESC);
			SetAt((Ident)"CHR", Token.fmtCHR);
			SetAt((Ident)"BIN", Token.fmtBIN);
			SetAt((Ident)"HEX", Token.fmtHEX);
			SetAt((Ident)"USING", Token.fmtUSING);

			// ---> Language specific preprocessor directives
			SetAt((Ident)"#INCLUDE", Token.dirINCLUDE);
			// Directive keys keep the leading '#', just as GetDirective starts CurrIdent with '#'.
			// GetDirective then appends letters only, so a digit or underscore ends a directive
			// name; each directive spelling must therefore be letters after the hash.
			SetAt((Ident)"#TARGET", Token.dirTARGET);
			SetAt((Ident)"#DEFINE", Token.dirDEFINE);
			SetAt((Ident)"#ERROR", Token.dirERROR);
			SetAt((Ident)"#UNDEF", Token.dirUNDEF);
			SetAt((Ident)"#IFDEF", Token.dirIFDEF);
			SetAt((Ident)"#IFNDEF", Token.dirIFNDEF);
			SetAt((Ident)"#ELSE", Token.dirELSE);
			SetAt((Ident)"#ENDIF", Token.dirENDIF);
			SetAt((Ident)"#REGION", Token.dirREGION);
			SetAt((Ident)"#ENDREGION", Token.dirENDREGION);
		}

		/// <summary>
		/// Example: 'endWhile' becomes 'ENDWHILE' and returns keyENDWHILE, and 'counter3' returns
		/// varCOUNTER3. 'total' has no entry and returns tokIDENT, while its text stays in the
		/// scanner's CurrIdent. A null argument throws NullReferenceException from ToUpper; the
		/// scanner always passes CurrIdent, which is rebuilt by GetIdent or GetDirective before
		/// each call.
		/// </summary>
		public Token Find(string identifier)
		{
			Token token;
			// ---> Try to find the token in the indexed list
			//		It doesn't matter to use upper case or not
			// ---> Language specific tokens are always case insensitive
			if (TryGetValue(identifier.ToUpper(), out token))
				return token;
			else
				return Token.tokIDENT;
		}
	}
}
