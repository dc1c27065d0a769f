/*
 * Declares the enumerations the builder shares: type, symbol, statement and scope kinds, access
 * and modifier values, bytecode opcodes, symbol-table entry kinds, internal and graphics
 * subcommands, and token values. Opcodes sit at 0x80 and above, which is how Bytecode tells them
 * from text bytes. InfoKind groups its values into 0x10, 0x20 and 0x30 ranges, each written as one
 * kind byte by Runtime.
 */
using System;

namespace ScriptBuilder
{
#region TypeKind

	/// <summary>
	/// Bytecode.EmitType writes something only for BOOL, CHAR, BYTE, WORD, SHORT, INT32, OBJECT,
	/// FLOAT and CLASS; for the other kinds it emits nothing.
	/// </summary>
	public enum TypeKind : int
	{
		tkVOID = 0,
		tkNUMERIC,
		tkINTEGER,
		tkBOOL,
		tkCHAR,
		tkBYTE,
		tkWORD,
    	tkSHORT,
		tkINT32,
		tkFLOATING,
    	tkFLOAT,
		tkCOMPOUND,
    	tkARRAY,
		tkCLASS,
    	tkOBJECT
   	}

#endregion

#region SymbolKind

	public enum SymbolKind : int
	{
    	skLABEL = 0,
		skCONST,
		skMACRO,
		skDEFINE,
    	skSYMBOL,
    	skTYPE,
		skCLASS,
    	skFIELD,
		skVARIABLE,
		skFUNCTION,
		skPARAMETER
		}

#endregion

#region StatementKind

	public enum StatementKind : int
	{
    	skIF = 0,
    	skFOR,
    	skLOOP,
		skWHILE,
    	skSELECT,
		skCLASS,
    	skFUNCTION
    	}

#endregion

#region ScopeKind

	public enum ScopeKind : int
	{
    	scTOP = 0,
    	scCLASS,
    	scFUNCTION
    	}

#endregion

#region AccessKind

	public enum AccessKind : int
	{
    	Any  = 0x00,
    	Simple = 0x01,
    	Located = 0x02
		}

  	/// <summary>
  	/// Public is the zero value, so a value with no bits set reads as Public and Private is the
  	/// only bit.
  	/// </summary>
  	[Flags]
	public enum Flags : int
	{
		Public = 0x00,
		Private = 0x01
		}

	/// <summary>
	/// Unlike Flags, None is zero here and Public and Private are separate nonzero values.
	/// </summary>
	public enum Modifier : int
	{
		None = 0x00,
		Public = 0x01,
		Private = 0x02
		}
#endregion

#region Operators

	/// <summary>
	/// Up to opUSING the values count up from 0x80 without gaps, so an opcode's index into the
	/// Mnemonic table is its value minus 128; opPROGEND is fixed at 0xFF, the body byte Finalize
	/// writes.
	/// </summary>
	public enum Opcode : int
	{
		// ----------------------
		// operator space
		// ----------------------
		opIF = 0x80,
		opTHEN,
		opELSE,
		opELSEIF,
		opENDIF,
		opCASE,
		opSELECT,
		opENDSELECT,
		opLOOP,
		opENDLOOP,
		opWHILE,
		opENDWHILE,
		opFOR,
		opTO,
		opSTEP,
		opENDFOR,
		opON,
		opGOTO,
		opCALL,
		opEXIT,
		opRETURN,
		opFUNCTION,
		opENDFUNCTION,
		opNEW,
		opCLASS,
		opENDCLASS,
		opINT,
		opTASK,
		opWAIT,
		opSLEEP,
		opEND,
		opCLS,
		opFONT,
		opCOLOR,
		opLOCATE,
		opGRAFIX,

		opOPEN,
		opFIND,
		opREAD,
		opWRITE,
		opINPUT,
		opPRINT,
		opFLUSH,
		opCLOSE,
		opINC,
		opDEC,
		opSEND,
		opRECV,
		opLOAD,
		opSTORE,
		opSOUND,
		opFORMAT,
		opINSERT,
		opDELETE,
		opSENDSMS,
		opRECVSMS,
		opSETSERIAL,

		opSETPWM,
		opSETDRIVE,
		opSETCLOCK,
		opSETUPLINK,
		opSETTRIGGER,
		opSETCOUNTER,
		opSETDISPLAY,
		opSETNETWORK,
		/// <summary>
		/// The opcodes Bytecode.EmitType writes for the simple type kinds.
		/// </summary>
		opBOOL,
		opCHAR,
		opBYTE,
		opWORD,
		opINT16,
		opINT32,
		opFLOAT,
		opERR,
		opMSG,
		opRXD,
		opADC,
		opPWM,
		opPORT,
		opREGS,
		opTICKS,
		opDATE,
		opYEAR,
		opMONTH,
		opDAY,
		opTIME,
		opHOUR,
		opMINUTE,
		opSECOND,
		opTIMER,
		opENABLED,
		opELAPSED,
		opCOUNTER,
		opINCR,
		opDRIVE,
		opSPEED,
		opSLOPE,
		opMOVE,
		opDEG,
		opRAD,
		opSIN,
		opCOS,
		opTAN,
		opATN,
		opSQR,
		opEXP,
		opLOG,
		opLO,
		opHI,
		opABS,
		opSIGN,
		opTRUNC,
		opROUND,
		opMIN,
		opMAX,
		opPOW,
		opLEN,
		opVAL,
		opPOS,
		opEOF,
		opSYSINFO,
		opCR,
		opNL,
		opESC,
		opCHR,
		opBIN,
		opHEX,
		opUSING,
		opPROGEND = 0xFF
		}

#endregion

#region InfoKind

	/// <summary>
	/// Stored by Runtime as a single kind byte; infPIN follows infPORT as 0x16, infCLASS, infARRAY
	/// and infVAR take 0x21 to 0x23, and infFLAG and infREG take 0x31 and 0x32.
	/// </summary>
	public enum InfoKind : int
	{
		infPROPERTIES = 0x10,
		infCOUNTER = 0x11,
		infTRIGGER = 0x12,
		infTIMER = 0x13,
		infDRIVE = 0x14,
		infPORT = 0x15,
		infPIN,
		infPWM = 0x17,
		infADC = 0x18,
		infVARIABLES = 0x20,
		infCLASS,
		infARRAY,
		infVAR,
		infREGISTERS = 0x30,
		infFLAG,
		infREG
		}

#endregion

#region Intern

	/// <summary>
	/// Bytecode writes these as the single digit '0' plus the value, so values must stay below 10.
	/// </summary>
	public enum Intern : int
	{
		itLOCK = 0x00,
		itUNLOCK,
		itWATCHDOG
    }

#endregion

#region Grafix

	/// <summary>
	/// Also written as one digit, '0' plus the value, so grDEFSYMBOL (8) becomes '8'.
	/// </summary>
	public enum Grafix : int
	{
		grSET = 0,
		grDRAW,
		grLINE,
		grFRAME,
		grSCROLL,
		grCIRCLE,
		grPICTURE,
		grBARGRAPH,
		grDEFSYMBOL
		}

#endregion Grafix

#region Token

	/// <summary>
	/// tokEOL is zero and every later member counts up by one, in blocks by prefix: tok, key, typ,
	/// var, fun, fmt and dir.
	/// </summary>
	public enum Token : int 
	{
		tokEOL = 0x00,
		tokNONE,
		tokIDENT,
		tokINT,
		tokCHAR,
		tokFLOAT,
		tokSTRING,

		tokADD,
		tokSUB,
		tokMUL,
		tokDIV,
		tokMOD,
		tokOR,
		tokXOR,
		tokAND,
		tokNOT,
		tokNEG,
		tokNEW,
		tokEQU,
		tokNEQ,
		tokLST,
		tokGRT,
		tokLEQ,
		tokGEQ,
		tokSHL,
		tokSHR,
		tokLPAR,
		tokRPAR,
		tokLBRAK,
		tokRBRAK,
		tokLBRAC,
		tokRBRAC,
		tokAS,
		tokDOT,
		tokCOMMA,
		tokCOLON,
		tokSHARP,
		tokASSIGN,

		keyIF,
		keyTHEN,
		keyELSE,
		keyELSEIF,
		keyENDIF,
		keyCASE,
		keySELECT,
		keyENDSELECT,
		keyLOOP,
		keyENDLOOP,
		keyWHILE,
		keyENDWHILE,
		keyFOR,
		keyTO,
		keySTEP,
		keyENDFOR,
		keyON,
		keyGOTO,
		keyCALL,
		keyEXIT,
		keyRETURN,
		keyFUNCTION,
		keyENDFUNCTION,
		keyCLASS,

		keyPUBLIC,
		keyPRIVATE,
		keyENDCLASS,
		keyTASK,
		keyLOCK,
		keyUNLOCK,
		keyWATCHDOG,
		keyEND,
		keyWAIT,
		keySLEEP,

		keyOPEN,
		keyFIND,
		keyREAD,
		keyWRITE,
		keyPRINT,
		keyFLUSH,
		keyCLOSE,
		keyFORMAT,
		keyINSERT,
		keyDELETE,
		keyINPUT,
		keyOUTPUT,
		keyAPPEND,
		keyFROM,

		keyCONST,
		keySYMBOL,
		keyIMPORT,
		keyINC,
		keyDEC,
		keySEND,
		keyRECV,
		keyLOAD,
		keySTORE,
		keySOUND,
		keySENDSMS,
		keyRECVSMS,

		keySETPWM,
		keySETDRIVE,
		keySETCLOCK,
		keySETUPLINK,
		keySETSERIAL,
		keySETTRIGGER,
		keySETCOUNTER,
		keySETDISPLAY,
		keySETNETWORK,

		keyCLS,
		keyFONT,
		keyCOLOR,
		keyLOCATE,
		keySET,
		keyDRAW,
		keyLINE,
		keyFRAME,
		keySCROLL,
		keyCIRCLE,
		keyPICTURE,
		keyBARGRAPH,
		keyDEFSYMBOL,

		typVOID,
		typBOOL,
		typCHAR,
		typBYTE,
		typWORD,
		typINT16,
		typINT32,
		typFLOAT,
		typOBJECT,
		
		varERR,
		varREGS,
		varMSG0,
		varMSG1,
		varMSG2,
		varRXD0,
		varRXD1,
		varRXD2,
		varRXD3,
		varRXD4,
		varRXD5,
		varRXD6,
		varRXD7,
		varRXD8,
		varRXD9,

		varPWM0,
		varPWM1,
		varPWM2,
		varPWM3,
		varPWM4,
		varPWM5,
		varPWM6,
		varPWM7,
		varPWM8,
		varPWM9,
		varADC0,
		varADC1,
		varADC2,
		varADC3,
		varADC4,
		varADC5,
		varADC6,
		varADC7,
		varADC8,
		varADC9,
		varTICKS,
		varTICKS0,
		varTICKS1,
		varTICKS2,
		varTICKS3,
		varTICKS4,
		varTICKS5,
		varTICKS6,
		varTICKS7,
		varTICKS8,
		varTICKS9,
		varPORT0,
		varPORT1,
		varPORT2,
		varPORT3,
		varPORT4,
		varPORT5,
		varPORT6,
		varPORT7,
		varPORT8,
		varPORT9,
		varTIMER0,
		varTIMER1,
		varTIMER2,
		varTIMER3,
		varTIMER4,
		varTIMER5,
		varTIMER6,
		varTIMER7,
		varTIMER8,
		varTIMER9,
		varENABLED,
		varELAPSED,
		varCOUNTER0,
		varCOUNTER1,
		varCOUNTER2,
		varCOUNTER3,
		varCOUNTER4,
		varCOUNTER5,
		varCOUNTER6,
		varCOUNTER7,
		varCOUNTER8,
		varCOUNTER9,
		varINCR,
		varDRIVE0,
		varDRIVE1,
		varSPEED,
		varSLOPE,
		varMOVE,
		varPOSITION,
		varDATE,
		varYEAR,
		varMONTH,
		varDAY,
		varTIME,
		varHOUR,
		varMINUTE,
		varSECOND,

		funDEG,
		funRAD,
		funSIN,
		funCOS,
		funTAN,
		funATN,
		funSQR,
		funEXP,
		funLOG,
		funPOW,
		funLO,
		funHI,
		funMIN,
		funMAX,
		funABS,
		funSIGN,
		funTRUNC,
		funROUND,
		funLEN,
		funVAL,
		funPOS,
		funEOF,
		funSYSINFO,

		fmtCR,
		fmtNL,
		fmtESC,
		fmtCHR,
		fmtBIN,
		fmtHEX,
		fmtUSING,

		dirIFDEF,
		dirIFNDEF,
		dirELSE,
		dirENDIF,
		dirUNDEF,
		dirDEFINE,
		dirERROR,
		dirTARGET,
		dirINCLUDE,
		dirREGION,
		dirENDREGION
			
		}

#endregion Token			
	}
