/*
 * Translates script source into bytecode one line at a time. ParseLine prepares the state for a
 * line: a new Bytecode numbered from a running counter, the line's scope and its text for the
 * Scanner base class. It then descends through Statements, Statement or Declaration, the statement
 * methods, and Expression, Term and Factor, calling Code.Emit as each construct is recognised.
 * Expression methods return a Type that callers check against a TypeKind or an expected Type, and
 * failures go through Error to Compiler.Error with the current file and row. Block openers push
 * onto the Flow stack, which persists across lines; the matching END forms pop it, and CheckFlow
 * reports blocks that were never closed.
 */
using System;
using System.Collections.Generic;

namespace ScriptBuilder
{
    public class Parser : Scanner
    {
        /// <summary>
        /// Owning compiler. It receives every error report and supplies the target limits checked
        /// here: Target.MaxArrayLength for array sizes and Target.MaxCodeSize after each statement.
        /// </summary>
        private Compiler Compiler { get; set; } = null;

        /// <summary>
        /// Stack of open block statements. It is created once in the constructor rather than per
        /// line, so a FOR pushed on one line can be matched by an ENDFOR popped on a later line.
        /// </summary>
        private FlowControl Flow { get; set; } = null;

        /// <summary>
        /// Bytecode for the line being parsed. BeginLine replaces it for every line and also stores
        /// it on the Line, so earlier lines keep their own code after this field moves on.
        /// </summary>
        private Bytecode Code { get; set; } = null;

        /// <summary>
        /// Scope of the current line, copied from Line.Scope. All symbol lookups (variables,
        /// functions, classes, parameters) start here.
        /// </summary>
        private Scope Scope { get; set; } = null;

        /// <summary>
        /// Source line being parsed. Error reads its Module.FileName and Row, so it must be set
        /// before anything can report an error.
        /// </summary>
        private Line Line { get; set; } = null;

        /// <summary>
        /// True while the statements after THEN on a single-line IF are parsed. Block openers store
        /// it in their Statement, closers pass it to Flow.Pop, and declarations and block IFs
        /// report an error while it is set.
        /// </summary>
        private bool Conditional = false;

        /// <summary>
        /// Running number given to each new Bytecode. It starts at 1 and is post-incremented in
        /// BeginLine, so the first parsed line gets 1 and the next gets 2, counting across every
        /// line this Parser handles.
        /// </summary>
        private int CodeLine = 1;

        /// <summary>
        /// The Scanner base is constructed with no text. Each line's text is assigned later through
        /// Text in BeginLine, so no tokens can be read until ParseLine has run.
        /// </summary>
        public Parser(Compiler parent)
          : base(null)
        {
            Compiler = parent;
            Flow = new FlowControl();
        }

        #region Helper Functions
        /// <summary>
        /// Resets all per-line state. The order matters: the Bytecode is created and attached to
        /// the Line before Text is set, so the first GetToken reads the new line. Conditional is
        /// cleared so a single-line IF on the previous line cannot affect this one. Example: with
        /// CodeLine at 5, this line gets Bytecode(5) and CodeLine becomes 6.
        /// </summary>
        private void BeginLine(Line line)
        {
            Code = new Bytecode(CodeLine++);
            Line = line;
            Line.Code = Code;
            Text = Line.Text;
            Scope = Line.Scope;
            Conditional = false;
        }

        /// <summary>
        /// Finishes the current Bytecode once the whole line has been parsed. ParseLine calls it
        /// after Statements returns; VariableDeclaration calls Code.FixupLine directly when it
        /// splits class fields into separate code lines.
        /// </summary>
        private void FixupLine()
        {
            Code.FixupLine();
        }

        /// <summary>
        /// Every error, including ones raised inside the Scanner base, is tagged with the current
        /// line's module file name and row. This depends on Line being set, so it is only valid
        /// after BeginLine.
        /// </summary>
        protected override void Error(string message)
        {
            Compiler.Error(message, Line.Module.FileName, Line.Row);
        }

        /// <summary>
        /// Formats an integer into a message with a {0} placeholder, for example the maximum array
        /// length in "Invalid array size (1..{0}).".
        /// </summary>
        private void Error(string message, int value)
        {
            Error(message, value.ToString());
        }

        /// <summary>
        /// Fills a single {0} placeholder, e.g. "Variable '{0}' was not declared." with the
        /// identifier "count" gives "Variable 'count' was not declared.".
        /// </summary>
        private void Error(string message, string insert)
        {
            Error(string.Format(message, insert));
        }

        /// <summary>
        /// Fills {0} with a name and {1} with a number, as in the "only takes {1} parameters"
        /// message in FunctionCall.
        /// </summary>
        private void Error(string message, string insert, int value)
        {
            Error(string.Format(message, insert, value));
        }

        /// <summary>
        /// Fills two name placeholders, as in "Can't access private method '{0}.{1}'." with the
        /// class and member names.
        /// </summary>
        private void Error(string message, string insert1, string insert2)
        {
            Error(string.Format(message, insert1, insert2));
        }

        /// <summary>
        /// The token is consumed and the character emitted only on a match. On a mismatch,
        /// "&lt;ch&gt; expected." is reported and the current token is left in place, so the caller
        /// keeps parsing from the same token and may produce a follow-up error.
        /// </summary>
        private void Expect(Token token, char ch)
        {
            if (CurrToken == token)
            {
                GetToken();
                Code.Emit(ch);
            }
            else
                Error(ch.ToString() + " expected.");
        }

        /// <summary>
        /// Works like the character form but emits an opcode, and names the opcode's mnemonic in
        /// the message. ForStatement uses it for TO.
        /// </summary>
        private void Expect(Token token, Opcode code)
        {
            if (CurrToken == token)
            {
                GetToken();
                Code.Emit(code);
            }
            else
                Error(Mnemonic.GetMnemonic(code) + " expected.");
        }

        /// <summary>
        /// Keyword form. It emits nothing on a match, so the keyword leaves no trace in the code;
        /// ElseIfStatement uses it for THEN.
        /// </summary>
        private void Expect(Token token, string keyword)
        {
            if (CurrToken != token)
                Error(keyword + " expected.");
            else
                GetToken();
        }
        #endregion

        #region Labels
        /// <summary>
        /// Resolves a GOTO or jump target. It uses Scope.Find rather than Lookup and emits a
        /// reference to the label's Line. The identifier is consumed whether or not the label is
        /// found, so lists like "ON x GOTO a, b" stay in step after an error. Nothing is consumed
        /// when the token is not an identifier, and null is returned on any failure.
        /// </summary>
        private Label Label()
        {
            if (CurrToken == Token.tokIDENT)
            {
                Label label = Scope.Find(CurrIdent) as Label;

                if (label != null)
                {
                    Code.EmitLabel(label.Line);
                    GetToken();
                    return label;
                }
                else
                    Error("Label '{0}' was not found or is not reachable.", CurrIdent);

                GetToken();
            }
            else
                Error("Label name expected.");
            return null;
        }
        #endregion

        #region Classes
        private Class Class()
        {
            if (CurrToken == Token.tokIDENT)
            {
                // Inside a function, class lookup starts from the enclosing scope, so names local
                // to the function do not hide class names. A constructor of the same name found
                // first (in the class scope) is passed over for the class in the parent scope.
                Scope scope = Scope;

                if (Scope.IsFunction)
                    scope = Scope.Parent;

                // The lookup tries the chosen scope, then that scope's parent. When there is no
                // parent, the ?. yields null, cls stays null and "was not declared" is reported.
                Class cls = scope.Lookup(CurrIdent) as Class ?? scope.Parent?.Lookup(CurrIdent) as Class;

                // On success the class id is emitted and the name consumed. On failure the name is
                // still consumed, so NEW or CLASS parsing moves past it.
                if (cls != null)
                {
                    Code.EmitClass(cls.Id);
                    GetToken();
                    return cls;
                }
                else
                    Error("Class '{0}' was not declared.", CurrIdent);

                GetToken();
            }
            else
                Error("Class name expected.");
            return null;
        }

        /// <summary>
        /// Parses the part of a NEW expression after the keyword. If the class scope has a
        /// constructor, a '.' and the constructor's id are emitted and the argument list is checked
        /// by FunctionCall. Otherwise only an empty "()" is accepted. The result is the class Type,
        /// or Type.Void when the class is unknown; in that case no parentheses are consumed.
        /// </summary>
        private Type Instance()
        {
            Class cls = Class();

            if (cls != null)
            {
                Scope scope = cls.Scope;
                Type type = cls.Type;
                Function ctor = scope.Constructor();

                if (ctor != null)
                {
                    Code.Emit('.');
                    Code.EmitFunction(ctor.Id);
                    FunctionCall(ctor);
                }
                else
                {
                    if (CurrToken == Token.tokLPAR)
                    {
                        Expect(Token.tokLPAR, '(');
                        Expect(Token.tokRPAR, ')');
                    }
                    else
                        Error("( expected.");
                }

                return type;
            }

            return Type.Void;
        }

        /// <summary>
        /// Reads the current token as a type name but does not consume it. VariableDeclaration and
        /// FunctionDeclaration call GetToken afterwards. A symbol whose type is void is reported
        /// but still emitted and returned; an unknown name returns Type.Void and emits nothing.
        /// </summary>
        private Type TypeName()
        {
            Symbol symbol = Scope.Lookup(CurrIdent);
 
            if (symbol != null)
            {
                Type type = symbol.Type;

                if (type.IsVoid)
                    Error("Unkown type name.");

                Code.EmitType(type);
                return type;
            }

            Error("Type identifier expected.");
            return Type.Void;
        }

        /// <summary>
        /// Parses any chain of ".member" and "[index]" after a variable, in any order (e.g.
        /// a.items[2].name). It is entered with the variable's identifier still current, which the
        /// first GetToken consumes. type follows the element reached so far, and access is
        /// downgraded: any member or subscript clears IsSimple, and a method call also clears
        /// IsLocated, since a call result has no address.
        /// </summary>
        private Type Selector(Variable variable, Access access)
        {
            Ident ident = variable.Ident;
            Type type = variable.Type;

            GetToken();
 
            while (true)
            {
                if (CurrToken == Token.tokDOT)
                {
                    Code.EmitDot('.');
                    GetToken();

                    // A dot is only accepted on a class-typed value, and an array of objects must
                    // be subscripted before its members can be reached.
                    if (type.IsClass)
                    {
                        if (type.IsArray)
                            Error("Variable '{0}' is missing an array subscription.", ident);

                        if (CurrToken == Token.tokIDENT)
                        {
                            Symbol symbol = type.GetField(CurrIdent);
 
                            Function function = symbol as Function;
                            if (function != null)
                            {
                                // A private method is reported but still emitted and parsed, so
                                // the rest of the expression keeps its token positions.
                                if (!Scope.CheckAccess(symbol))
                                    Error("Can't access private method '{0}.{1}'.", type.Ident, symbol.Ident);
                                Code.EmitFunction(function.Id);
                                GetToken();
                                type = FunctionCall(function);
                                access.IsLocated = false;
                                access.IsSimple = false;
                            }
                            else
                            {
                                Variable field = symbol as Variable;
                                if (field != null)
                                {
                                    if (!Scope.CheckAccess(symbol))
                                        Error("Can't access private member '{0}.{1}'.", type.Ident, symbol.Ident);
                                    Code.EmitField(field.Id);
                                    GetToken();
                                    type = field.Type;
                                    access.IsSimple = false;
                                    // ident is used only to build readable names for later error
                                    // messages.
                                    ident += "." + CurrIdent;
                                }
                                else
                                    Error("Identifier '{0}' is not a member of class '{1}'.", CurrIdent, type.Ident);
                            }
                        }
                        else
                            Error("Class member expected.");
                    }
                    else
                        Error("Class type expected, but '{0}' found.", type.Ident);
                }
                else if (CurrToken == Token.tokLBRAK)
                {
                    Code.Emit('[');
                    GetToken();

                    // Subscripting steps type down to the element type. The readable name records
                    // the declared size, not the index: for a char array of size 10, "buf[i]"
                    // becomes "buf[10]" with type char.
                    if (type.IsArray)
                    {
                        int size = type.Size;
                        type = type.GetBase();
                        access.IsSimple = false;
                        ident += "[" + size.ToString() + "]";
                    }
                    else
                        Error("Variable '{0}' was not declared as array.", ident);

                    // The index is parsed as an integer expression even when the variable is not
                    // an array, so the closing bracket is still matched.
                    Expression(TypeKind.tkINTEGER);
                    Expect(Token.tokRBRAK, ']');
                }
                else
                    break;
            }

            return type;
        }

        #endregion

        #region Variable Parsing
        /// <summary>
        /// Resolves an identifier as a Variable and emits it as a field or a plain variable
        /// depending on IsField. Selector then parses any trailing members or subscripts. The
        /// access object is shared with the caller: Required is checked against the flags
        /// afterwards, and the caller can read the final flags (Assignment does). On an unknown
        /// name the identifier is consumed and Type.Void is returned.
        /// </summary>
        private Type Variable(Access access)
        {
            Type type = Type.Void;

            if (CurrToken == Token.tokIDENT)
            {
                Variable variable = Scope.Lookup(CurrIdent) as Variable;
                if (variable != null)
                {
                    // Both flags start true for a bare name. Selector can only clear them, so a
                    // plain "x" satisfies every AccessKind.
                    access.IsSimple = true;
                    access.IsLocated = true;

                    if (variable.IsField)
                        Code.EmitField(variable.Id);
                    else
                        Code.EmitVariable(variable.Id);

                    type = Selector(variable, access);

                    // Simple rejects any selector, so "FOR obj.i = ..." fails. Located rejects a
                    // value ending in a method call, so it cannot be used as an INPUT or LOAD
                    // target.
                    if (access.Required == AccessKind.Simple && !access.IsSimple)
                        Error("Simple variable required.");
                    if (access.Required == AccessKind.Located && !access.IsLocated)
                        Error("Variable with valid address required.");
                }
                else
                {
                    Error("Variable '{0}' was not declared.", CurrIdent);
                    GetToken();
                }
            }
            else
                Error("Variable name expected.");

            return type;
        }
        
        /// <summary>
        /// Parses a comma-separated list of variables that must each have an address. LOAD, STORE,
        /// INPUT, SEND and RECV use it for their target lists.
        /// </summary>
        private void Variables()
        {
            for (;;)
            {
                Variable(Access.Located);

                if (CurrToken == Token.tokCOMMA)
                    Expect(Token.tokCOMMA, ',');
                else
                    break;
            }
        }

        /// <summary>
        /// ERR is read as a short with no index or property; only the opcode is emitted.
        /// </summary>
        private Type ErrVariable()
        {
            Code.Emit(Opcode.opERR);
            GetToken();
            return Type.Short;
        }

        /// <summary>
        /// The MSG index is the token's distance from varMSG0, so varMSG2 emits opMSG with 2. This
        /// relies on the MSG tokens being consecutive in the Token enum; the RXD, ADC, PWM, PORT,
        /// TICKS, DRIVE, TIMER and COUNTER readers rely on the same layout.
        /// </summary>
        private Type MsgVariable()
        {
            Code.Emit(Opcode.opMSG, (int)CurrToken - (int)Token.varMSG0);
            GetToken();
            return Type.Word;
        }

        private Type DayVariable()
        {
            Code.Emit(Opcode.opDAY);
            GetToken();
            return Type.Byte;
        }

        /// <summary>
        /// A bare DATE is an Int. DATE.DAY, DATE.MONTH or DATE.YEAR is a Word, emitted as '.' plus
        /// the part's opcode. An unknown part is reported without being consumed, but the method
        /// still returns Word.
        /// </summary>
        private Type DateVariable()
        {
            Code.Emit(Opcode.opDATE);

            if (GetToken() == Token.tokDOT)
            {
                GetToken();

                switch (CurrToken)
                {
                    case Token.varDAY:
                        Code.Emit('.');
                        Code.Emit(Opcode.opDAY);
                        GetToken();
                        break;
                    case Token.varMONTH:
                        Code.Emit('.');
                        Code.Emit(Opcode.opMONTH);
                        GetToken();
                        break;
                    case Token.varYEAR:
                        Code.Emit('.');
                        Code.Emit(Opcode.opYEAR);
                        GetToken();
                        break;
                    default:
                        Error("DAY, MONTH or YEAR expected.");
                        break;
                }
                return Type.Word;
            }
            return Type.Int;
        }

        /// <summary>
        /// A bare TIME is an Int. TIME.HOUR, TIME.MINUTE or TIME.SECOND emits '.' plus the part's
        /// opcode and is typed Byte, including after an unknown part is reported.
        /// </summary>
        private Type TimeVariable()
        {
            Code.Emit(Opcode.opTIME);

            if (GetToken() == Token.tokDOT)
            {
                GetToken();

                switch (CurrToken)
                {
                    case Token.varHOUR:
                        Code.Emit('.');
                        Code.Emit(Opcode.opHOUR);
                        GetToken();
                        break;
                    case Token.varMINUTE:
                        Code.Emit('.');
                        Code.Emit(Opcode.opMINUTE);
                        GetToken();
                        break;
                    case Token.varSECOND:
                        Code.Emit('.');
                        Code.Emit(Opcode.opSECOND);
                        GetToken();
                        break;
                    default:
                        Error("HOUR, MINIUTE or SECOND expected.");
                        break;
                }
                return Type.Byte;
            }
            return Type.Int;
        }

        /// <summary>
        /// RXD0..RXD9 become opRXD with the channel offset, read as a short.
        /// </summary>
        private Type RxdVariable()
        {
            Code.Emit(Opcode.opRXD, (int)CurrToken - (int)Token.varRXD0);
            GetToken();
            return Type.Short;
        }

        /// <summary>
        /// ADC0..ADC9 become opADC with the channel offset, typed short.
        /// </summary>
        private Type AdcVariable()
        {
            Code.Emit(Opcode.opADC, (int)CurrToken - (int)Token.varADC0);
            GetToken();
            return Type.Short;
        }

        /// <summary>
        /// PWM channels are emitted as opPWM with the token's offset from varPWM0.
        /// </summary>
        private Type PwmVariable()
        {
            Code.Emit(Opcode.opPWM, (int)CurrToken - (int)Token.varPWM0);
            GetToken();
            return Type.Short;
        }

        /// <summary>
        /// Emits opPORT with the port offset, then an optional ".bit". The bit must be an integer
        /// literal from 0 to 15. For example, PORT3.7 emits opPORT 3, '.', 7. An out-of-range bit
        /// is reported and not emitted, but still consumed. The result is Word whether or not a bit
        /// is selected.
        /// </summary>
        private Type PortVariable()
        {
            Code.Emit(Opcode.opPORT, (int)CurrToken - (int)Token.varPORT0);

            if (GetToken() == Token.tokDOT)
            {
                Code.Emit('.');

                if (GetToken() == Token.tokINT)
                {
                    if (CurrInt < 0 || CurrInt > 15)
                        Error("Invalid portbit number (0..15).");
                    else
                        Code.Emit(CurrInt);
                    GetToken();
                }
                else
                    Error("Portbit number expected.");
            }
            return Type.Word;
        }

        /// <summary>
        /// REGS must be subscripted with an integer expression, e.g. REGS[i], and may add a literal
        /// ".bit" from 0 to 15 as PortVariable does. A missing '[' is reported and Short is still
        /// returned.
        /// </summary>
        private Type RegsVariable()
        {
            Code.Emit(Opcode.opREGS);

            if (GetToken() == Token.tokLBRAK)
            {
                Code.Emit('[');
                GetToken();
                Expression(TypeKind.tkINTEGER);
                Expect(Token.tokRBRAK, ']');

                if (CurrToken == Token.tokDOT)
                {
                    Code.Emit('.');

                    if (GetToken() == Token.tokINT)
                    {
                        if (CurrInt < 0 || CurrInt > 15)
                            Error("Invalid register bit number (0..15).");
                        else
                            Code.Emit(CurrInt);
                        GetToken();
                    }
                    else
                        Error("Register bit number expected.");
                }
            }
            else
                Error("[ expected.");
            return Type.Short;
        }

        /// <summary>
        /// A bare TICKS emits opTICKS without an operand. TICKS0..TICKS9 add the offset from
        /// varTICKS0. Both are typed Int.
        /// </summary>
        private Type TicksVariable()
        {
            if (CurrToken == Token.varTICKS)
                Code.Emit(Opcode.opTICKS);
            else
                Code.Emit(Opcode.opTICKS, (int)CurrToken - (int)Token.varTICKS0);
            GetToken();
            return Type.Int;
        }

        /// <summary>
        /// A DRIVE0 or DRIVE1 reference must be followed by a property. MOVE, SPEED and SLOPE emit
        /// '.' plus their opcode; POSITION only consumes the keyword, leaving just the opDRIVE
        /// reference. A missing dot or an unknown property is reported, and Int is returned in
        /// every case.
        /// </summary>
        private Type DriveVariable()
        {
            Code.Emit(Opcode.opDRIVE, (int)CurrToken - (int)Token.varDRIVE0);

            if (GetToken() == Token.tokDOT)
            {
                GetToken();

                switch (CurrToken)
                {
                    case Token.varMOVE:
                        Code.Emit('.');
                        Code.Emit(Opcode.opMOVE);
                        GetToken();
                        break;
                    case Token.varSPEED:
                        Code.Emit('.');
                        Code.Emit(Opcode.opSPEED);
                        GetToken();
                        break;
                    case Token.varSLOPE:
                        Code.Emit('.');
                        Code.Emit(Opcode.opSLOPE);
                        GetToken();
                        break;
                    case Token.varPOSITION:
                        GetToken();
                        break;
                    default:
                        Error("SLOPE, MOVE, SPEED or POSITION expected.");
                        break;
                }
            }
            else
                Error("SLOPE, MOVE, SPEED or POSITION expected.");

            return Type.Int;
        }

        /// <summary>
        /// A bare TIMERn is a Float. TIMERn.ENABLED or TIMERn.ELAPSED is a Bool. TimerAssign relies
        /// on this split to decide whether a float value is accepted. The ELAPSED check only looks
        /// at the next token and leaves '=' for the caller.
        /// </summary>
        private Type TimerVariable()
        {
            Code.Emit(Opcode.opTIMER, (int)CurrToken - (int)Token.varTIMER0);

            if (GetToken() == Token.tokDOT)
            {
                GetToken();

                switch (CurrToken)
                {
                    case Token.varENABLED:
                        Code.Emit('.');
                        Code.Emit(Opcode.opENABLED);
                        GetToken();
                        break;
                    case Token.varELAPSED:
                        Code.Emit('.');
                        Code.Emit(Opcode.opELAPSED);

                        // A read-only property is caught here, at the point where the '=' becomes
                        // visible.
                        if (GetToken() == Token.tokASSIGN)
                            Error("ELAPSED is a read only property.");
                        break;
                    default:
                        Error("ENABLED or ELAPSED expected.");
                        break;
                }
                return Type.Bool;
            }
            return Type.Float;
        }

        /// <summary>
        /// COUNTERn may be followed by ".INCR"; any other property is reported. The result is Int
        /// with or without the property.
        /// </summary>
        private Type CounterVariable()
        {
            Code.Emit(Opcode.opCOUNTER, (int)CurrToken - (int)Token.varCOUNTER0);

            if (GetToken() == Token.tokDOT)
            {
                GetToken();

                switch (CurrToken)
                {
                    case Token.varINCR:
                        Code.Emit('.');
                        Code.Emit(Opcode.opINCR);
                        GetToken();
                        break;
                    default:
                        Error("INCR expected.");
                        break;
                }
            }
            return Type.Int;
        }
        #endregion

        #region Variable Parameter
        /// <summary>
        /// Reads an array variable that must have an address, e.g. for LEN, INSERT or DELETE. A
        /// non-array type is reported but still returned, so callers can continue their own checks.
        /// </summary>
        private Type ArrayVariable()
        {
            Type type = Variable(Access.Located);

            if (!type.IsArray)
                Error("Variable of array type expected.");

            return type;
        }

        /// <summary>
        /// Like ArrayVariable, but requires a char array, which is how strings are stored in
        /// variables.
        /// </summary>
        private Type StringVariable()
        {
            Type type = Variable(Access.Located);

            if (!type.IsCharArray)
                Error("Variable of type char array expected.");

            return type;
        }

        /// <summary>
        /// Emits a string literal and types it as a char array built from Type.Char and
        /// CurrString.Length, so a literal can be checked where a char array is expected.
        /// </summary>
        private Type StringConstant()
        {
            Code.Emit(CurrString);
            GetToken();
            return new Type(Type.Char, CurrString.Length);
        }

        /// <summary>
        /// Accepts either a string literal or a char-array variable, whichever the current token
        /// begins.
        /// </summary>
        private Type StringParameter()
        {
            if (CurrToken == Token.tokSTRING)
                return StringConstant();
            else
                return StringVariable();
        }

        /// <summary>
        /// Checks that an array argument has the same Kind as the expected base type, e.g. an int
        /// array where int elements are required. No size comparison is made here.
        /// </summary>
        private Type ArrayParameter(Type basetype)
        {
            Type type = ArrayVariable();

            if (!(type.Kind == basetype.Kind))
                Error("Variable of type {0} array expected.", basetype.Ident);

            return type;
        }
        #endregion

        #region System calls
        /// <summary>
        /// Parses a one-argument built-in, which Factor calls after matching the function token.
        /// The result is Int except that ABS of a float is Float, and DEG, RAD, SIN, COS, TAN, ATN,
        /// SQR, EXP and LOG are always Float. LO, HI and EOF take integers; SIGN, TRUNC and ROUND
        /// accept floats but still yield Int. SYSINFO allows an optional second integer argument.
        /// </summary>
        private Type SystemCall1(Opcode syscall)
        {
            Type type = Type.Int;

            Code.Emit(syscall);
            GetToken();
            Expect(Token.tokLPAR, '(');
            switch (syscall)
            {
                case Opcode.opLO:
                case Opcode.opHI:
                case Opcode.opEOF:
                    Expression(TypeKind.tkINTEGER);
                    break;
                case Opcode.opABS:
                    if (Expression(TypeKind.tkNUMERIC).IsFloat)
                        type = Type.Float;
                    break;
                case Opcode.opSIGN:
                case Opcode.opTRUNC:
                case Opcode.opROUND:
                    Expression(TypeKind.tkNUMERIC);
                    break;
                case Opcode.opDEG:
                case Opcode.opRAD:
                case Opcode.opSIN:
                case Opcode.opCOS:
                case Opcode.opTAN:
                case Opcode.opATN:
                case Opcode.opSQR:
                case Opcode.opEXP:
                case Opcode.opLOG:
                    Expression(TypeKind.tkNUMERIC);
                    type = Type.Float;
                    break;
                case Opcode.opSYSINFO:
                    Expression(TypeKind.tkINTEGER);
                    if (CurrToken == Token.tokCOMMA)
                    {
                        Expect(Token.tokCOMMA, ',');
                        Expression(TypeKind.tkINTEGER);
                    }
                    break;
                // Factor only passes the opcodes listed above, so this branch guards against a new
                // function token being mapped here without a case.
                default:
                    Error("Internal compiler error!");
                    break;
            }
            Expect(Token.tokRPAR, ')');
            return type;
        }

        /// <summary>
        /// Parses MIN, MAX and POW. The result is Float if either argument is float, otherwise Int.
        /// Example: MAX(3, 2.5) gives Float, MIN(3, 4) gives Int. The first argument is parsed
        /// before the switch and the second inside it, so the opcode check happens after the first
        /// argument.
        /// </summary>
        private Type SystemCall2(Opcode syscall)
        {
            Type type = Type.Int;
            Code.Emit(syscall);
            GetToken();
            Expect(Token.tokLPAR, '(');
            if (Expression(TypeKind.tkNUMERIC).IsFloat)
                type = Type.Float;
            Expect(Token.tokCOMMA, ',');
            switch (syscall)
            {
                case Opcode.opMIN:
                case Opcode.opMAX:
                case Opcode.opPOW:
                    if (Expression(TypeKind.tkNUMERIC).IsFloat)
                        type = Type.Float;
                    break;
                default:
                    Error("Internal compiler error!");
                    break;
            }
            Expect(Token.tokRPAR, ')');
            return type;
        }

        /// <summary>
        /// Parses built-ins that take strings or arrays and return Int. LEN takes a string literal
        /// or any array variable. VAL takes a string and an optional integer. POS takes a
        /// char-array variable, then a string literal or char-array variable, then an optional
        /// integer.
        /// </summary>
        private Type SystemCall3(Opcode syscall)
        {
            Code.Emit(syscall);
            GetToken();
            Expect(Token.tokLPAR, '(');
            switch (syscall)
            {
                case Opcode.opLEN:
                    if (CurrToken == Token.tokSTRING)
                        StringConstant();
                    else
                        ArrayVariable();
                    break;
                case Opcode.opVAL:
                    if (CurrToken == Token.tokSTRING)
                        StringConstant();
                    else
                        StringVariable();
                    if (CurrToken == Token.tokCOMMA)
                    {
                        Expect(Token.tokCOMMA, ',');
                        Expression(TypeKind.tkINTEGER);
                    }
                    break;
                case Opcode.opPOS:
                    StringVariable();
                    Expect(Token.tokCOMMA, ',');
                    if (CurrToken == Token.tokSTRING)
                        StringConstant();
                    else
                        StringVariable();
                    if (CurrToken == Token.tokCOMMA)
                    {
                        Expect(Token.tokCOMMA, ',');
                        Expression(TypeKind.tkINTEGER);
                    }
                    break;
                default:
                    Error("Internal compiler error!");
                    break;
            }
            Expect(Token.tokRPAR, ')');
            return Type.Int;
        }

        /// <summary>
        /// Parses an argument list against the callee's Params, starting at the token after the
        /// name. index counts arguments seen. Arguments past the declared count are skipped up to
        /// ')' or end of line, so they count as one. Example: f(a, b, c) with one parameter parses
        /// a, skips b and c, ends with index 2 and reports "only takes one parameter".
        /// function.Type is returned even after errors.
        /// </summary>
        private Type FunctionCall(Function function)
        {
            if (CurrToken == Token.tokLPAR)
            {
                List<Parameter> param = function.Scope.Params;
                int index = 0;

                Expect(Token.tokLPAR, '(');
                if (CurrToken != Token.tokRPAR)
                {
                    for (;;)
                    {
                        // Arguments are checked against the declared parameter at the same
                        // position: char arrays take a string, other arrays take an array of the
                        // same base kind, objects and classes take a compatible instance, and
                        // everything else takes a numeric expression.
                        if (index < param.Count)
                        {
                            Parameter parameter = param[index];
                            Type type = parameter.Type;

                            if (type.IsCharArray)
                                StringParameter();
                            else if (type.IsArray)
                                ArrayParameter(type.GetBase());
                            else if (type.IsObject || type.IsClass)
                                Expression(type);
                            else
                                Expression(TypeKind.tkNUMERIC);
                        }
                        else
                        {
                            // Consumes the surplus argument and everything after it, commas
                            // included, until ')' or end of line. Their types are never checked.
                            do
                            {
                                GetToken();
                            }
                            while (CurrToken != Token.tokRPAR && CurrToken != Token.tokEOL);
                        }

                        index++;

                        if (CurrToken == Token.tokCOMMA)
                            Expect(Token.tokCOMMA, ',');
                        else
                            break;
                    }
                    
                    if (index > param.Count)
                    {
                        if (param.Count == 0)
                            Error("Function '{0}' excepts no parameters.", function.Ident);
                        else if (param.Count == 1)
                            Error("Function '{0}' only takes one parameter.", function.Ident);
                        else
                            Error("Function '{0}' only takes {1} parameters.", function.Ident, param.Count);
                    }
                }

                // Parameters left without an argument are checked here. Only array parameters
                // without a default are errors; scalar parameters may be omitted. A call such as
                // f() reaches this loop with index 0 and checks every parameter.
                while (index < param.Count)
                {
                    Parameter parameter = param[index++];
                    Type type = parameter.Type;

                    if (type.IsArray && !parameter.IsDefault)
                        Error("Function parameter '{0}' requires a value.", parameter.Ident);
                }

                Expect(Token.tokRPAR, ')');
            }
            else
                Error("( expected.");

            return function.Type;
        }
        #endregion

        /// <summary>
        /// Resolves a function name and emits its id. When the name is not a function and expected
        /// is false, nothing is consumed or reported and null is returned, so Factor can reparse
        /// the same identifier as a variable. ON ... CALL passes true to report and consume unknown
        /// names.
        /// </summary>
        private Function Function(bool expected = false)
        {
            if (CurrToken == Token.tokIDENT)
            {
                Function function = Scope.Lookup(CurrIdent) as Function;

                if (function != null)
                {
                    Code.EmitFunction(function.Id);
                    GetToken();
                    return function;
                }

                if (expected)
                {
                    Error("Function '{0}' was not declared.", CurrIdent);
                    GetToken();
                }
            }
            else
                Error("Function name expected.");

            return null;
        }

        #region Arithmetic parsing
        /// <summary>
        /// Parses the innermost level of an expression and returns its type. Literals emit their
        /// value. System variables and built-ins go to their readers. Unary +, -, ~ and ! emit
        /// their sign (none for +) and recurse, keeping the operand's type, so "-2.5" stays Float.
        /// NEW creates an instance. A parenthesised group is parsed as a full Condition, so it may
        /// contain a comparison, and it is typed Bool whatever it holds.
        /// </summary>
        private Type Factor()
        {
            switch (CurrToken)
            {
                case Token.tokIDENT:
                    // An identifier is tried as a function first. Function() consumes nothing when
                    // it fails, so the variable path starts from the same token.
                    Function func = Function();

                    if (func != null)
                        return FunctionCall(func);

                    return Variable(Access.Any);
                case Token.varERR:
                    return ErrVariable();
                case Token.varREGS:
                    return RegsVariable();
                case Token.varDAY:
                    return DayVariable();
                case Token.varTIME:
                    return TimeVariable();
                case Token.varDATE:
                    return DateVariable();
                case Token.varMSG0:
                case Token.varMSG1:
                case Token.varMSG2:
                    return MsgVariable();
                case Token.varRXD0:
                case Token.varRXD1:
                case Token.varRXD2:
                case Token.varRXD3:
                case Token.varRXD4:
                case Token.varRXD5:
                case Token.varRXD6:
                case Token.varRXD7:
                case Token.varRXD8:
                case Token.varRXD9:
                    return RxdVariable();
                case Token.varADC0:
                case Token.varADC1:
                case Token.varADC2:
                case Token.varADC3:
                case Token.varADC4:
                case Token.varADC5:
                case Token.varADC6:
                case Token.varADC7:
                case Token.varADC8:
                case Token.varADC9:
                    return AdcVariable();
                case Token.varPWM0:
                case Token.varPWM1:
                case Token.varPWM2:
                case Token.varPWM3:
                case Token.varPWM4:
                case Token.varPWM5:
                case Token.varPWM6:
                case Token.varPWM7:
                case Token.varPWM8:
                case Token.varPWM9:
                    return PwmVariable();
                case Token.varPORT0:
                case Token.varPORT1:
                case Token.varPORT2:
                case Token.varPORT3:
                case Token.varPORT4:
                case Token.varPORT5:
                case Token.varPORT6:
                case Token.varPORT7:
                case Token.varPORT8:
                case Token.varPORT9:
                    return PortVariable();
                case Token.varTICKS:
                case Token.varTICKS0:
                case Token.varTICKS1:
                case Token.varTICKS2:
                case Token.varTICKS3:
                case Token.varTICKS4:
                case Token.varTICKS5:
                case Token.varTICKS6:
                case Token.varTICKS7:
                case Token.varTICKS8:
                case Token.varTICKS9:
                    return TicksVariable();
                case Token.varDRIVE0:
                case Token.varDRIVE1:
                    return DriveVariable();
                case Token.varTIMER0:
                case Token.varTIMER1:
                case Token.varTIMER2:
                case Token.varTIMER3:
                case Token.varTIMER4:
                case Token.varTIMER5:
                case Token.varTIMER6:
                case Token.varTIMER7:
                case Token.varTIMER8:
                case Token.varTIMER9:
                    return TimerVariable();
                case Token.varCOUNTER0:
                case Token.varCOUNTER1:
                case Token.varCOUNTER2:
                case Token.varCOUNTER3:
                case Token.varCOUNTER4:
                case Token.varCOUNTER5:
                case Token.varCOUNTER6:
                case Token.varCOUNTER7:
                case Token.varCOUNTER8:
                case Token.varCOUNTER9:
                    return CounterVariable();
                case Token.fmtCR:
                    Code.Emit(Opcode.opCR);
                    GetToken();
                    return Type.Char;
                case Token.fmtNL:
                    Code.Emit(Opcode.opNL);
                    GetToken();
                    return Type.Char;
                case Token.fmtESC:
                    Code.Emit(Opcode.opESC);
                    GetToken();
                    return Type.Char;
                case Token.tokINT:
                    Code.Emit(CurrInt);
                    GetToken();
                    return Type.Int;
                // A char literal is emitted as its integer code but typed Char, which keeps it
                // valid in integer contexts.
                case Token.tokCHAR:
                    Code.Emit(CurrInt);
                    GetToken();
                    return Type.Char;
                case Token.tokFLOAT:
                    Code.Emit(CurrFloat);
                    GetToken();
                    return Type.Float;
                // A double-quoted string cannot be an expression operand. It is consumed so that
                // parsing continues after the error.
                case Token.tokSTRING:
                    Error("Single char expected, not a string.");
                    GetToken();
                    return Type.Void;
                case Token.tokADD:
                    GetToken();
                    return Factor();
                case Token.tokSUB:
                    Code.Emit('-');
                    GetToken();
                    return Factor();
                case Token.tokNEG:
                    Code.Emit('~');
                    GetToken();
                    return Factor();
                case Token.tokNOT:
                    Code.Emit('!');
                    GetToken();
                    return Factor();
                case Token.tokNEW:
                    Code.Emit(Opcode.opNEW);
                    GetToken();
                    return Instance();
                case Token.tokLPAR:
                    Code.Emit('(');
                    GetToken();
                    Condition();
                    Expect(Token.tokRPAR, ')');
                    return Type.Bool;
                case Token.funLO:
                    return SystemCall1(Opcode.opLO);
                case Token.funHI:
                    return SystemCall1(Opcode.opHI);
                case Token.funEOF:
                    return SystemCall1(Opcode.opEOF);
                case Token.funABS:
                    return SystemCall1(Opcode.opABS);
                case Token.funSIGN:
                    return SystemCall1(Opcode.opSIGN);
                case Token.funTRUNC:
                    return SystemCall1(Opcode.opTRUNC);
                case Token.funROUND:
                    return SystemCall1(Opcode.opROUND);
                case Token.funSYSINFO:
                    return SystemCall1(Opcode.opSYSINFO);
                case Token.funDEG:
                    return SystemCall1(Opcode.opDEG);
                case Token.funRAD:
                    return SystemCall1(Opcode.opRAD);
                case Token.funSIN:
                    return SystemCall1(Opcode.opSIN);
                case Token.funCOS:
                    return SystemCall1(Opcode.opCOS);
                case Token.funTAN:
                    return SystemCall1(Opcode.opTAN);
                case Token.funATN:
                    return SystemCall1(Opcode.opATN);
                case Token.funSQR:
                    return SystemCall1(Opcode.opSQR);
                case Token.funEXP:
                    return SystemCall1(Opcode.opEXP);
                case Token.funLOG:
                    return SystemCall1(Opcode.opLOG);
                case Token.funMIN:
                    return SystemCall2(Opcode.opMIN);
                case Token.funMAX:
                    return SystemCall2(Opcode.opMAX);
                case Token.funPOW:
                    return SystemCall2(Opcode.opPOW);
                case Token.funLEN:
                    return SystemCall3(Opcode.opLEN);
                case Token.funVAL:
                    return SystemCall3(Opcode.opVAL);
                case Token.funPOS:
                    return SystemCall3(Opcode.opPOS);
            }
            Error("Factor expected.");
            return Type.Void;
        }

        /// <summary>
        /// Parses the multiplicative level: a Factor followed by any number of *, /, %, &lt;&lt;,
        /// &gt;&gt; or &amp; operands, grouped left to right. Each operator is emitted before its
        /// right operand, so the code keeps the source order. * and / give Float if either side is
        /// float, otherwise Int. %, shifts and &amp; need integer operands and give Int. Example: 3
        /// * 2.0 is Float; 7 % 2.0 reports a float error.
        /// </summary>
        private Type Term()
        {
            Type type = Factor();

            while (CurrToken == Token.tokMUL || CurrToken == Token.tokDIV ||
                   CurrToken == Token.tokMOD || CurrToken == Token.tokSHL ||
                   CurrToken == Token.tokSHR || CurrToken == Token.tokAND)
            {
                Type type1 = type;
                bool arith = false;

                switch (CurrToken)
                {
                    case Token.tokMUL:
                        arith = true;
                        Code.Emit('*');
                        GetToken();
                        break;
                    case Token.tokDIV:
                        arith = true;
                        Code.Emit('/');
                        GetToken();
                        break;
                    case Token.tokMOD:
                        Code.Emit('%');
                        GetToken();
                        break;
                    case Token.tokSHL:
                        // Shifts have no single-character form, so they are emitted as two
                        // characters, "<<" and ">>".
                        Code.Emit('<');
                        Code.Emit('<');
                        GetToken();
                        break;
                    case Token.tokSHR:
                        Code.Emit('>');
                        Code.Emit('>');
                        GetToken();
                        break;
                    case Token.tokAND:
                        Code.Emit('&');
                        GetToken();
                        break;
                }

                Type type2 = Factor();

                // On an array or float error the running type keeps its previous value. Later
                // operators in the same chain are still checked against it.
                if (arith)
                {
                    if (type1.IsArray || type2.IsArray)
                        Error("Operation is not allowed for array types.");
                    else if (type1.IsFloat || type2.IsFloat)
                        type = Type.Float;
                    else
                        type = Type.Int;
                }
                else
                {
                    if (type1.IsArray || type2.IsArray)
                        Error("Bitwise operation is not allowed for array types.");
                    else if (type1.IsFloat || type2.IsFloat)
                        Error("Bitwise operation is not allowed for float types.");
                    else
                        type = Type.Int;
                }
            }

            return type;
        }
        
        /// <summary>
        /// Parses a numeric expression followed by at most one comparison. "a &lt; b &lt; c" is not
        /// chained here: the second '&lt;' is left for the caller. Two-character operators are
        /// emitted as two Emit calls, and "not equal" is written as "&lt;&gt;". No type is
        /// returned; IF, WHILE, WAIT and parenthesised factors use it as a truth value.
        /// </summary>
        private void Condition()
        {
            Expression(TypeKind.tkNUMERIC);

            if (CurrToken == Token.tokEQU || CurrToken == Token.tokNEQ ||
                CurrToken == Token.tokLST || CurrToken == Token.tokLEQ ||
                CurrToken == Token.tokGRT || CurrToken == Token.tokGEQ)
            {
                switch (CurrToken)
                {
                    case Token.tokEQU:
                        Code.Emit('=');
                        Code.Emit('=');
                        break;
                    case Token.tokNEQ:
                        Code.Emit('<');
                        Code.Emit('>');
                        break;
                    case Token.tokLST:
                        Code.Emit('<');
                        break;
                    case Token.tokLEQ:
                        Code.Emit('<');
                        Code.Emit('=');
                        break;
                    case Token.tokGRT:
                        Code.Emit('>');
                        break;
                    case Token.tokGEQ:
                        Code.Emit('>');
                        Code.Emit('=');
                        break;
                }
                GetToken();
                Expression(TypeKind.tkNUMERIC);
            }
        }

        /// <summary>
        /// Parses the additive level: Terms joined by +, -, OR and XOR, grouped left to right, with
        /// the same type rules as Term. + and - promote to Float; | and ^ need integers. The
        /// binding comes from the call structure: "a + b * c" parses b * c inside Term first.
        /// </summary>
        private Type Expression()
        {
            Type type = Term();

            while (CurrToken == Token.tokADD || CurrToken == Token.tokSUB ||
                   CurrToken == Token.tokOR || CurrToken == Token.tokXOR)
            {
                Type type1 = type;
                bool arith = false;

                switch (CurrToken)
                {
                    case Token.tokADD:
                        arith = true;
                        Code.Emit('+');
                        GetToken();
                        break;
                    case Token.tokSUB:
                        arith = true;
                        Code.Emit('-');
                        GetToken();
                        break;
                    case Token.tokXOR:
                        Code.Emit('^');
                        GetToken();
                        break;
                    case Token.tokOR:
                        Code.Emit('|');
                        GetToken();
                        break;
                }

                Type type2 = Term();

                if (arith)
                {
                    if (type1.IsArray || type2.IsArray)
                        Error("Operation is not allowed for array types.");
                    else if (type1.IsFloat || type2.IsFloat)
                        type = Type.Float;
                    else
                        type = Type.Int;
                }
                else
                {
                    if (type1.IsArray || type2.IsArray)
                        Error("Bitwise operation is not allowed for array types.");
                    else if (type1.IsFloat || type2.IsFloat)
                        Error("Bitwise operation is not allowed for float types.");
                    else
                        type = Type.Int;
                }
            }
            return type;
        }
        
        /// <summary>
        /// Checks an expression against an object or class type. An object slot accepts any class,
        /// object or integer value. A class slot accepts the same class (compared by Ident), an
        /// object or an integer. Any other expected type is not checked here.
        /// </summary>
        private Type Expression(Type expect)
        {
            Type type = Expression();

            if (expect.IsObject)
            {
                if (!type.IsClass && !type.IsObject && !type.IsInteger)
                    Error("Type '{0}' expected, but '{1}' found.", expect.Ident, type.Ident);
            }
            else if (expect.IsClass)
            {
                if (expect.Ident != type.Ident && !type.IsObject && !type.IsInteger)
                    Error("Type '{0}' expected, but '{1}' found.", expect.Ident, type.Ident);
            }
            return type;
        }

        /// <summary>
        /// Checks an expression against a kind. tkNUMERIC accepts integers and floats; tkINTEGER
        /// accepts only integer types. Class-typed values pass both checks, array values pass
        /// neither. Other kinds are returned unchecked.
        /// </summary>
        private Type Expression(TypeKind expect)
        {
            Type type = Expression();

            switch (expect)
            {
                case TypeKind.tkNUMERIC:
                    if (!(type.IsNumeric || type.IsClass) || type.IsArray)
                        Error("Numeric type expected (any integer or float).");
                    break;
                case TypeKind.tkINTEGER:
                    if (!(type.IsInteger || type.IsClass) || type.IsArray)
                        Error("Integer type expected (char, byte, word, short or int).");
                    break;
            }

            return type;
        }
        #endregion

        #region Parse Declarations
        /// <summary>
        /// Opens a CLASS block. The skCLASS entry is pushed before the name is read, so ENDCLASS
        /// finds it even when the name is unknown. The name must already resolve to a Class. A
        /// private field "this" of the class's type is defined at index 0 in the class scope and
        /// removed again by EndClassDeclaration. Any PUBLIC or PRIVATE modifier is applied to the
        /// class.
        /// </summary>
        private void ClassDeclaration(Modifier modifier = Modifier.None)
        {
            Statement parent = new Statement(StatementKind.skCLASS, Line, false);
            Code.Emit(Opcode.opCLASS);
            Flow.Push(parent);

            GetToken();
            Class cls = Class();
            if (cls != null)
            {
                Variable self = new Variable(SymbolKind.skFIELD, "this", cls.Type, 0);
                Scope clsScope = cls.Scope;
                self.Modify(Modifier.Private);
                clsScope.Define(self);
                cls.Modify(modifier);
                parent.Class = cls;
            }
        }

        /// <summary>
        /// Pops without the Conditional filter and reports a mismatch when the top entry is not a
        /// CLASS. "this" is removed only when the popped entry carries a class, so a failed CLASS
        /// line leaves nothing to undo. opENDCLASS is emitted in every case.
        /// </summary>
        private void EndClassDeclaration()
        {
            Statement statement = Flow.Pop(false);

            if (statement == null || statement.Kind != StatementKind.skCLASS)
                Error("ENDCLASS without matching CLASS.");
            if (statement != null && statement.Class != null)
            {
                Class cls = statement.Class;
                Scope scope = cls.Scope;
                scope.Undefine("this");
            }
            Code.Emit(Opcode.opENDCLASS);
            GetToken();
        }

        /// <summary>
        /// Reads one parameter name in a FUNCTION header. The name must already resolve to a
        /// Parameter in the current scope, and its type comes from that symbol, not from the type
        /// written before it. An optional "[]" after the name is consumed and emitted.
        /// </summary>
        private Type FunctionParameter()
        {
            if (CurrToken == Token.tokIDENT)
            {
                Parameter parameter = Scope.Lookup(CurrIdent) as Parameter;
                if (parameter != null)
                {
                    Type type = parameter.Type;
                    Code.EmitVariable(parameter.Id);

                    if (GetToken() == Token.tokLBRAK)
                    {
                        Expect(Token.tokLBRAK, '[');
                        Expect(Token.tokRBRAK, ']');
                    }

                    return type;
                }
                else
                    Error("Parameter '{0}' was not declared.", CurrIdent);

                GetToken();
            }
            else
                Error("Parameter name expected.");

            return Type.Void;
        }

        /// <summary>
        /// Opens a FUNCTION block, with an optional return type before the name. The name must
        /// resolve to a declared Function, and a constructor is reported unless it is public and
        /// returns void. In the parameter list, each entry starts with a type name, so the loop
        /// ends at the first token that is not a type. A default value after '=' is parsed by
        /// VarAssign against the parameter's type.
        /// </summary>
        private void FunctionDeclaration(Modifier modifier = Modifier.None)
        {
            Statement parent = new Statement(StatementKind.skFUNCTION, Line, false);
            Code.Emit(Opcode.opFUNCTION);
            Flow.Push(parent);

            GetToken();
            if (IsType())
            {
                // TypeName leaves the type token in place, so GetToken is needed before the
                // function name is read.
                TypeName();
                GetToken();
            }
            Function function = Function();
            if (function != null)
            {
                function.Modify(modifier);

                if (function.IsConstructor)
                {
                    if (function.IsPrivate)
                        Error("A constructor method needs to be public.");
                    if (function.Type != Type.Void)
                        Error("A constructor method must not have a return value.");
                }

                parent.Function = function;
            }

            if (CurrToken == Token.tokLPAR)
            {
                Expect(Token.tokLPAR, '(');
                while (IsType())
                {
                    TypeName();
                    GetToken();
                    Type type = FunctionParameter();

                    if (CurrToken == Token.tokASSIGN)
                    {
                        Expect(Token.tokASSIGN, '=');
                        VarAssign(type);
                    }

                    if (CurrToken == Token.tokCOMMA)
                        Expect(Token.tokCOMMA, ',');
                    else
                        break;
                }
                Expect(Token.tokRPAR, ')');
            }
        }

        /// <summary>
        /// Closes a FUNCTION block. Anything other than a FUNCTION on top of the stack is reported,
        /// and opENDFUNCTION is emitted regardless.
        /// </summary>
        private void EndFunctionDeclaration()
        {
            Statement statement = Flow.Pop(false);

            if (statement == null || statement.Kind != StatementKind.skFUNCTION)
                Error("ENDFUNCTION without matching FUNCTION.");

            Code.Emit(Opcode.opENDFUNCTION);
            GetToken();
        }

        /// <summary>
        /// Parses "type name [= value], name ...". Placement is checked against the innermost open
        /// block: inside a function, PUBLIC and PRIVATE are rejected; inside an IF, loop or SELECT,
        /// declarations are rejected. At top level, a declaration after THEN on the same line is
        /// rejected.
        /// </summary>
        private void VariableDeclaration(Modifier modifier = Modifier.None)
        {
            Statement parent = Flow.Peek();
            Type type = TypeName();

            GetToken();
            if (parent != null)
            {
                if (parent.Kind == StatementKind.skFUNCTION && modifier != Modifier.None)
                    Error("Modifiers are not allowed before a local variable.");
                else if (parent.Kind != StatementKind.skFUNCTION && parent.Kind != StatementKind.skCLASS)
                    Error("Variable declaration inside of a statement is not allowed.");
            }
            else if (Conditional)
                Error("Variable declaration may be skipped by condition.");

            for (;;)
            {
                if (CurrToken == Token.tokIDENT)
                    VarDeclaration(type, modifier);
                else
                    Error("Identifier expected.");

                // In a class scope, each further name starts a new code line with the type emitted
                // again, so "int a, b" is encoded like two separate declarations. Elsewhere the
                // comma is simply emitted.
                if (CurrToken == Token.tokCOMMA)
                {
                    if (Scope.IsClass)
                    {
                        GetToken();
                        Code.FixupLine();
                        Code.BeginLine();
                        Code.EmitType(type);
                    }
                    else
                        Expect(Token.tokCOMMA, ',');
                }
                else
                    break;
            }
        }

        /// <summary>
        /// Declares one name unless the current scope already defines it. The variable is added to
        /// the scope only after its size and initializer are parsed, so the initializer cannot
        /// refer to the variable being declared.
        /// </summary>
        private void VarDeclaration(Type type, Modifier modifier)
        {
            if (!Scope.IsDefined(CurrIdent))
            {
                Variable variable = null;

                // Is a class field variable declaration
                if (Scope.IsClass)
                {
                    // The field index continues after the fields of the enclosing class scopes.
                    // Example: an outer class scope with 3 fields and 2 fields already in this one
                    // gives the new field index 5.
                    Scope parent = Scope.Parent;
                    int index = Scope.Fields.Count;

                    for (; parent != null && parent.IsClass; parent = parent.Parent)
                    {
                        index += parent.Fields.Count;
                    }

                    variable = new Variable(SymbolKind.skFIELD, CurrIdent, type, index);
                }
                else
                // Is a functions local variable declaration
                if (Scope.IsFunction)
                {
                    // Locals are numbered downwards from -1. With two locals already defined, the
                    // next gets -2-1 = -3.
                    int index = -Scope.Locals.Count-1;
                    variable = new Variable(SymbolKind.skVARIABLE, CurrIdent, type, index);
                }
                // Is a global variable declaration
                else
                {
                    int index = Scope.Variables.Count;
                    variable = new Variable(SymbolKind.skVARIABLE, CurrIdent, type, index);
                }

                if (variable != null)
                {
                    variable.Modify(modifier);

                    if (variable.IsField)
                        Code.EmitField(variable.Id);
                    else
                        Code.EmitVariable(variable.Id);

                    // This GetToken consumes the variable name. The size, if any, must follow in
                    // brackets.
                    if (GetToken() == Token.tokLBRAK)
                    {
                        Expect(Token.tokLBRAK, '[');
                        if (CurrToken == Token.tokINT)
                        {
                            // A literal size must be between 1 and the target's MaxArrayLength. An
                            // out-of-range size is reported but still passed to MakeArray and
                            // emitted.
                            if (CurrInt <= 0 || CurrInt > Compiler.Target.MaxArrayLength)
                                Error("Invalid array size (1..{0}).", Compiler.Target.MaxArrayLength);
                            variable.MakeArray(CurrInt);
                            Code.Emit(CurrInt);
                            GetToken();
                        }
                        else if (Scope.IsFunction)
                        {
                            // Inside a function, the size may be any integer expression evaluated
                            // at run time. The array is given int.MaxValue as its size because no
                            // length is known when compiling.
                            Expression(TypeKind.tkINTEGER);
                            variable.MakeArray(int.MaxValue);
                        }
                        else
                            Error("Array length(1..{0}) expected.", Compiler.Target.MaxArrayLength);
                        Expect(Token.tokRBRAK, ']');
                    }

                    if (CurrToken == Token.tokASSIGN)
                    {
                        Expect(Token.tokASSIGN, '=');
                        // init is true only here, which is the only case where a "{...}"
                        // initializer list is accepted.
                        VarAssign(variable.Type, true);
                    }

                    Scope.Define(variable);
                }
            }
            else
                Error("Redeclaration of variable '{0}'.", CurrIdent);
        }

        /// <summary>
        /// Checks the value after '=' against the target type. An array accepts only a string
        /// literal or a brace list. For a char array, a lone string may have at most Size - 1
        /// characters, e.g. 7 for char[8]. A brace list is accepted only in a declaration: each
        /// string adds its length and each other element adds 1, and the total may not exceed Size.
        /// Non-arrays take a numeric or class-compatible expression.
        /// </summary>
        private void VarAssign(Type type, bool init = false)
        {
            if (type.IsArray)
            {
                if (CurrToken == Token.tokSTRING)
                {
                    if (type.IsChar)
                    {
                        if (CurrString.Length > type.Size - 1)
                            Error("String constant exceeds size of char array.");
                    }
                    else
                        Error("Can't assign string to a {0} array.", type.Ident);
                    StringConstant();
                }
                else if (CurrToken == Token.tokLBRAC)
                {
                    int length = 0;

                    Code.Emit('{');
                    do
                    {
                        // The GetToken at the top of each pass consumes the '{' the first time and
                        // the ',' after that. For this reason the comma is emitted by hand below
                        // rather than through Expect.
                        if (GetToken() == Token.tokSTRING)
                        {
                            if (!type.IsChar)
                                Error("Can't assign a string constant to a {0} array.", type.Ident);
                            else
                                length += CurrString.Length;
                            StringConstant();
                        }
                        else
                        {
                            if (type.IsClass)
                                Expression(type);
                            else
                                Expression(TypeKind.tkNUMERIC);
                            // Example: byte[4] = {1, 2, 3} counts 3 and passes. char[5] = {"ab",
                            // 'c'} counts 2 + 1 = 3.
                            length++;
                        }
                        if (CurrToken == Token.tokCOMMA)
                            Code.Emit(',');
                    }
                    while (CurrToken == Token.tokCOMMA);
                    Expect(Token.tokRBRAC, '}');

                    if (!init)
                        Error("Can't assign initialization list.");
                    else if (length > type.Size)
                        Error("Too many initializers in list.");
                }
                else
                    Error("Can't assign a value to an array.");
            }
            else
            {
                if (type.IsClass)
                    Expression(type);
                else 
                    Expression(TypeKind.tkNUMERIC);
            }
        }
        #endregion

        #region Assignment Statements
        /// <summary>
        /// Writes to system variables follow one pattern: parse the target through its reader,
        /// require '=', then parse an integer expression.
        /// </summary>
        private void ErrAssign()
        {
            ErrVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkINTEGER);
        }

        private void MsgAssign()
        {
            MsgVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkINTEGER);
        }


        private void DayAssign()
        {
            DayVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkINTEGER);
        }

        private void TimeAssign()
        {
            TimeVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkINTEGER);
        }

        private void DateAssign()
        {
            DateVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkINTEGER);
        }

        private void PwmAssign()
        {
            PwmVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkINTEGER);
        }

        private void PortAssign()
        {
            PortVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkINTEGER);
        }

        /// <summary>
        /// RegsVariable always returns Short, so REGS assignments take the integer branch.
        /// </summary>
        private void RegsAssign()
        {
            Type type = RegsVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(type.IsFloat ? TypeKind.tkNUMERIC : TypeKind.tkINTEGER);
        }

        private void DriveAssign()
        {
            DriveVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkINTEGER);
        }

        /// <summary>
        /// A bare TIMERn is typed Float and accepts any numeric value. ENABLED and ELAPSED are
        /// typed Bool and accept only integers.
        /// </summary>
        private void TimerAssign()
        {
            Type type = TimerVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(type.IsFloat ? TypeKind.tkNUMERIC : TypeKind.tkINTEGER);
        }

        private void CounterAssign()
        {
            CounterVariable();
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkINTEGER);
        }

        /// <summary>
        /// Handles a statement that begins with a variable. '=' and a value are parsed only when
        /// the target still has an address. If the chain ends in a method call, as in "obj.Run()",
        /// IsLocated is false and the call is the whole statement.
        /// </summary>
        private void Assignment()
        {
            Access access = new Access(AccessKind.Any);
            Type type = Variable(access);

            if (access.IsLocated)
            {
                Expect(Token.tokASSIGN, '=');
                VarAssign(type);
            }
        }

        /// <summary>
        /// Decides what a leading identifier starts. A function name starts a call statement whose
        /// result is unused; a class name starts a declaration of a class-typed variable; any other
        /// name starts an assignment. In a class scope only the class-name case is handled here.
        /// </summary>
        private void AssignmentDeclaration()
        {
            Symbol symbol = Scope.Lookup(CurrIdent);

            if (Scope.IsClass)
            {
                if (symbol is Class)
                    VariableDeclaration();
            }
            else
            {
                if (symbol is Function)
                    FunctionCall(Function());
                else if (symbol is Class)
                    VariableDeclaration();
                else
                    Assignment();
            }
        }
        #endregion

        #region Flow Control Statements
        /// <summary>
        /// Three forms follow the condition. "THEN" at end of line opens a block IF, pushed on Flow
        /// and closed by ENDIF on a later line. "THEN statements" emits ':' and parses the rest of
        /// the line as the conditional body. "GOTO", "EXIT" or "RETURN" directly after the
        /// condition act as the body without THEN.
        /// </summary>
        private void IfStatement()
        {
            Code.Emit(Opcode.opIF);
            GetToken();
            Condition();
            switch (CurrToken)
            {
                case Token.keyTHEN:
                    if (GetToken() == Token.tokEOL)
                    {
                        Statement statement = new Statement(StatementKind.skIF, Line, false);
                        if (Conditional)
                            Error("IF will be skipped by condition.");
                        Code.Emit(Opcode.opTHEN);
                        Flow.Push(statement);
                    }
                    else
                    {
                        Code.Emit(':');
                        // Conditional stays set while the body is parsed and while CheckFlow runs,
                        // since CheckFlow passes it to Flow.Pop. Clearing it earlier would change
                        // which entries CheckFlow pops.
                        Conditional = true;
                        Statements();
                        CheckFlow();
                        Conditional = false;
                    }
                    break;
                case Token.keyGOTO:
                    GotoStatement();
                    break;
                case Token.keyEXIT:
                    ExitStatement();
                    break;
                case Token.keyRETURN:
                    ReturnStatement();
                    break;
                default:
                    Error("THEN expected.");
                    break;
            }
        }

        /// <summary>
        /// Level counts the ELSE branches seen by this IF. The first ELSE sees 0 and sets it to 1;
        /// a second ELSE sees 1 and is reported. opELSE is emitted in every case.
        /// </summary>
        private void ElseStatement()
        {
            Statement statement = Flow.Peek();

            if (statement != null && statement.Kind == StatementKind.skIF)
            {
                if ((statement.Level++) > 0)
                    Error("ENDIF expected, but ELSE found.");
            }
            else
                Error("ELSE without matching IF.");

            Code.Emit(Opcode.opELSE);
            GetToken();
        }

        /// <summary>
        /// ELSEIF must sit inside an IF that has not yet had its ELSE (Level still 0), and needs
        /// its own condition followed by THEN.
        /// </summary>
        private void ElseIfStatement()
        {
            Statement statement = Flow.Peek();

            if (statement != null && statement.Kind == StatementKind.skIF)
            {
                if (statement.Level > 0)
                    Error("ENDIF expected, but ELSEIF found.");
            }
            else
                Error("ELSEIF without matching IF.");

            Code.Emit(Opcode.opELSEIF);
            GetToken();
            Condition();
            Expect(Token.keyTHEN, "THEN");
        }

        /// <summary>
        /// Closes an IF block. When another block is on top, the message names the END that block
        /// needs. The entry is popped anyway, and opENDIF is emitted in every case.
        /// </summary>
        private void EndIfStatement()
        {
            Statement statement = Flow.Pop(false);

            if (statement != null)
            {
                switch (statement.Kind)
                {
                    case StatementKind.skIF:
                        break;
                    case StatementKind.skFOR:
                        Error("ENDFOR expected, but ENDIF found.");
                        break;
                    case StatementKind.skLOOP:
                        Error("ENDLOOP expected, but ENDIF found.");
                        break;
                    case StatementKind.skWHILE:
                        Error("ENDWHILE expected, but ENDIF found.");
                        break;
                    case StatementKind.skSELECT:
                        Error("ENDSELECT expected, but ENDIF found.");
                        break;
                    case StatementKind.skFUNCTION:
                        Error("ENDFUNCTION expected, but ENDIF found.");
                        break;
                }
            }
            else
                Error("ENDIF without matching IF.");

            Code.Emit(Opcode.opENDIF);
            GetToken();
        }
      
        /// <summary>
        /// CASE must sit directly inside a SELECT (checked with Peek, not Pop). It takes a comma
        /// list of values or "low TO high" ranges, e.g. "CASE 1, 3 TO 5:" matches 1 and 3..5. "CASE
        /// ELSE" raises Level, so a later CASE is reported. A ':' or end of line must follow;
        /// Statements consumes the colon.
        /// </summary>
        private void CaseStatement()
        {
            Statement statement = Flow.Peek();

            if (statement != null && statement.Kind == StatementKind.skSELECT)
            {
                if (statement.Level > 0)
                    Error("ENDSELECT expected, but CASE found.");
            }
            else
                Error("CASE without matching SELECT.");

            Code.Emit(Opcode.opCASE);
            GetToken();
            if (CurrToken != Token.keyELSE)
            {
                for (;;)
                {                    
                    Expression(TypeKind.tkNUMERIC);
                    if (CurrToken == Token.keyTO)
                    {
                        Code.Emit(Opcode.opTO);
                        GetToken();
                        Expression(TypeKind.tkNUMERIC);
                    }
                    
                    if (CurrToken == Token.tokCOMMA)
                        Expect(Token.tokCOMMA, ',');
                    else
                        break;
                }
            }
            else
            {
                if (statement != null)
                    statement.Level += 1;
                Code.Emit(Opcode.opELSE);
                GetToken();
            }

            if (CurrToken != Token.tokCOLON && CurrToken != Token.tokEOL)
                Error(": expected.");
        }

        /// <summary>
        /// SELECT records Conditional and pushes itself. The numeric selector is parsed on the same
        /// line, and CASE lines are checked against this entry until ENDSELECT.
        /// </summary>
        private void SelectStatement()
        {
            Statement statement = new Statement(StatementKind.skSELECT, Line, Conditional);

            Code.Emit(Opcode.opSELECT);
            Flow.Push(statement);
            GetToken();
            Expression(TypeKind.tkNUMERIC);
        }

        /// <summary>
        /// Closes a SELECT block. The entry is popped with the current Conditional flag, and any
        /// other block on top is reported with the END it needs.
        /// </summary>
        private void EndSelectStatement()
        {
            Statement statement = Flow.Pop(Conditional);

            if (statement != null)
            {
                switch (statement.Kind)
                {
                    case StatementKind.skIF:
                        Error("ENDIF expected, but ENDSELECT found.");
                        break;
                    case StatementKind.skFOR:
                        Error("ENDFOR expected, but ENDSELECT found.");
                        break;
                    case StatementKind.skLOOP:
                        Error("ENDLOOP expected, but ENDSELECT found.");
                        break;
                    case StatementKind.skWHILE:
                        Error("ENDWHILE expected, but ENDSELECT found.");
                        break;
                    case StatementKind.skSELECT:
                        break;
                    case StatementKind.skFUNCTION:
                        Error("ENDFUNCTION expected, but ENDSELECT found.");
                        break;
                }
            }
            else
                Error("ENDSELECT without matching SELECT.");

            Code.Emit(Opcode.opENDSELECT);
            GetToken();
        }

        /// <summary>
        /// The loop variable must be a plain name (Access.Simple), so members and elements are
        /// rejected. Start, TO limit and optional STEP are numeric expressions. TO is emitted
        /// through the opcode form of Expect.
        /// </summary>
        private void ForStatement()
        {
            Statement statement = new Statement(StatementKind.skFOR, Line, Conditional);

            Code.Emit(Opcode.opFOR);
            Flow.Push(statement);

            GetToken();
            Variable(Access.Simple);
            Expect(Token.tokASSIGN, '=');
            Expression(TypeKind.tkNUMERIC);
            Expect(Token.keyTO, Opcode.opTO);
            Expression(TypeKind.tkNUMERIC);
            if (CurrToken == Token.keySTEP)
            {
                Code.Emit(Opcode.opSTEP);
                GetToken();
                Expression(TypeKind.tkNUMERIC);
            }
        }

        /// <summary>
        /// Closes a FOR block. The entry is popped with the current Conditional flag, and the
        /// message names the END the top block needs when it is not a FOR.
        /// </summary>
        private void EndForStatement()
        {
            Statement statement = Flow.Pop(Conditional);

            if (statement != null)
            {
                switch (statement.Kind)
                {
                    case StatementKind.skIF:
                        Error("ENDIF expected, but ENDFOR found.");
                        break;
                    case StatementKind.skFOR:
                        break;
                    case StatementKind.skLOOP:
                        Error("ENDLOOP expected, but ENDFOR found.");
                        break;
                    case StatementKind.skWHILE:
                        Error("ENDWHILE expected, but ENDFOR found.");
                        break;
                    case StatementKind.skFUNCTION:
                        Error("ENDFUNCTION expected, but ENDFOR found.");
                        break;
                }
            }
            else
                Error("ENDFOR without matching FOR.");

            Code.Emit(Opcode.opENDFOR);
            GetToken();
        }

        /// <summary>
        /// LOOP takes no arguments; only the block entry is pushed.
        /// </summary>
        private void LoopStatement()
        {
            Statement statement = new Statement(StatementKind.skLOOP, Line, Conditional);

            Code.Emit(Opcode.opLOOP);
            Flow.Push(statement);

            GetToken();
        }

        /// <summary>
        /// Closes a LOOP block, following the same mismatch rules as the other END forms.
        /// </summary>
        private void EndLoopStatement()
        {
            Statement statement = Flow.Pop(Conditional);

            if (statement != null)
            {
                switch (statement.Kind)
                {
                    case StatementKind.skIF:
                        Error("ENDIF expected, but ENDLOOP found.");
                        break;
                    case StatementKind.skFOR:
                        Error("ENDFOR expected, but ENDLOOP found.");
                        break;
                    case StatementKind.skLOOP:
                        break;
                    case StatementKind.skWHILE:
                        Error("ENDWHILE expected, but ENDLOOP found.");
                        break;
                    case StatementKind.skFUNCTION:
                        Error("ENDFUNCTION expected, but ENDLOOP found.");
                        break;
                }
            }
            else
                Error("ENDLOOP without matching LOOP.");

            Code.Emit(Opcode.opENDLOOP);
            GetToken();
        }

        /// <summary>
        /// WHILE pushes its block entry before parsing the condition that follows on the same line.
        /// </summary>
        private void WhileStatement()
        {
            Statement statement = new Statement(StatementKind.skWHILE, Line, Conditional);

            Code.Emit(Opcode.opWHILE);
            Flow.Push(statement);

            GetToken();
            Condition();
        }

        /// <summary>
        /// Closes a WHILE block, following the same mismatch rules as the other END forms.
        /// </summary>
        private void EndWhileStatement()
        {
            Statement statement = Flow.Pop(Conditional);

            if (statement != null)
            {
                switch (statement.Kind)
                {
                    case StatementKind.skIF:
                        Error("ENDIF expected, but ENDWHILE found.");
                        break;
                    case StatementKind.skFOR:
                        Error("ENDFOR expected, but ENDWHILE found.");
                        break;
                    case StatementKind.skLOOP:
                        Error("ENDLOOP expected, but ENDWHILE found.");
                        break;
                    case StatementKind.skWHILE:
                        break;
                    case StatementKind.skFUNCTION:
                        Error("ENDFUNCTION expected, but ENDWHILE found.");
                        break;
                }
            }
            else
                Error("ENDWHILE without matching WHILE.");

            Code.Emit(Opcode.opENDWHILE);
            GetToken();
        }
        #endregion

        #region Flow Control Statements
        /// <summary>
        /// Parses "ON n CALL f1, f2, ..." or "ON n GOTO l1, l2, ...". n is an integer expression.
        /// Function(true) makes an unknown name in a CALL list an error instead of a silent null.
        /// The statement must end with ':' or end of line; the colon is left for Statements.
        /// </summary>
        private void OnStatement()
        {
            Code.Emit(Opcode.opON);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            switch (CurrToken)
            {
                case Token.keyCALL:
                    Code.Emit(Opcode.opCALL);
                    GetToken();
                    for (;;)
                    {
                        Function(true);
                        if (CurrToken == Token.tokCOMMA)
                            Expect(Token.tokCOMMA, ',');
                        else
                            break;
                    }
                    break;
                case Token.keyGOTO:
                    Code.Emit(Opcode.opGOTO);
                    GetToken();
                    for (;;)
                    {
                        Label();
                        if (CurrToken == Token.tokCOMMA)
                            Expect(Token.tokCOMMA, ',');
                        else
                            break;
                    }
                    break;
                default:
                    Error("GOTO or CALL expected.");
                    break;
            }
            if (CurrToken != Token.tokCOLON && CurrToken != Token.tokEOL)
                Error(": expected.");
        }

        /// <summary>
        /// The jump target is resolved through Label, which emits the label's line.
        /// </summary>
        private void GotoStatement()
        {
            Code.Emit(Opcode.opGOTO);
            GetToken();
            Label();
        }

        /// <summary>
        /// EXIT needs an enclosing FOR, LOOP or WHILE, searched for on the Flow stack by FindLoop.
        /// opEXIT is emitted even when none is found.
        /// </summary>
        private void ExitStatement()
        {
            Statement statement = Flow.FindLoop();

            if (statement == null)
                Error("EXIT not inside a FOR, LOOP or WHILE statement.");

            Code.Emit(Opcode.opEXIT);
            GetToken();
        }

        /// <summary>
        /// RETURN must be inside a function found on the Flow stack. A value is parsed only when
        /// the function's type is not void, so "RETURN x" in a void function leaves x for
        /// Statements to report.
        /// </summary>
        private void ReturnStatement()
        {
            Statement statement = Flow.FindFunction();
            if (statement != null)
            {
                Function function = statement.Function;
                if (function != null)
                {
                    Type type = function.Type;
                    Code.Emit(Opcode.opRETURN);
                    GetToken();
                    if (type != Type.Void)
                        Expression(TypeKind.tkNUMERIC);
                }
            }
            else
            {
                Error("RETURN not inside a function.");
                GetToken();
            }
        }
        #endregion

        #region Device I/O Statements
        /// <summary>
        /// Parses an optional "#channel" prefix. With comma set, a ',' must follow the channel
        /// number. Without '#' nothing is parsed or emitted, so the comma is not required either.
        /// </summary>
        private void Device(bool comma = false)
        {
            if (CurrToken == Token.tokSHARP)
            {
                Code.Emit('#');
                GetToken();
                Expression(TypeKind.tkINTEGER);
                if (comma)
                    Expect(Token.tokCOMMA, ',');
            }
        }

        /// <summary>
        /// Same "#n" syntax as Device, used by SEND and RECV.
        /// </summary>
        private void Protocol(bool comma = false)
        {
            if (CurrToken == Token.tokSHARP)
            {
                Code.Emit('#');
                GetToken();
                Expression(TypeKind.tkINTEGER);
                if (comma)
                    Expect(Token.tokCOMMA, ',');
            }
        }

        /// <summary>
        /// LOAD and STORE take an integer expression, then a list of variables with addresses.
        /// </summary>
        private void LoadStatement()
        {
            Code.Emit(Opcode.opLOAD);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Variables();
        }

        private void StoreStatement()
        {
            Code.Emit(Opcode.opSTORE);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Variables();
        }

        /// <summary>
        /// Parses "OPEN name [FOR INPUT|OUTPUT|APPEND] AS #n", where name is a char-array variable
        /// or string literal. The code is written in a different order from the source: opOPEN,
        /// '#', channel, ',', name, then ',' mode only when the mode is not 0. INPUT (mode 0) is
        /// the default and is omitted. Example: OPEN "log" FOR APPEND AS #2 emits OPEN #2, "log",
        /// 2.
        /// </summary>
        private void OpenStatement()
        {
            Variable variable = null;
            string strConst = "";
            int mode = 0;

            Code.Emit(Opcode.opOPEN);
            if (GetToken() == Token.tokIDENT)
            {
                variable = Scope.Lookup(CurrIdent) as Variable;
                if (variable != null)
                {
                    if (!variable.Type.IsCharArray)
                        Error("Variable of type char array expected.");
                }
                else
                    Error("Variable '{0}' was not declared.", CurrIdent);
            }
            else if (CurrToken == Token.tokSTRING)
            {
                strConst = CurrString;
            }
            else
                Error("OPEN expected a filename.");

            // This GetToken consumes the filename token whatever it was. The name itself is
            // emitted only once the channel has been parsed.
            if (GetToken() == Token.keyFOR)
            {
                if (GetToken() == Token.keyINPUT)
                {
                    mode = 0;
                    GetToken();
                }
                else if (CurrToken == Token.keyOUTPUT)
                {
                    mode = 1;
                    GetToken();
                }
                else if (CurrToken == Token.keyAPPEND)
                {
                    mode = 2;
                    GetToken();
                }
                else
                    Error("Open mode expected.");
            }

            if (CurrToken == Token.tokAS)
            {
                if (GetToken() == Token.tokSHARP)
                {
                    Code.Emit('#');
                    GetToken();
                    Expression(TypeKind.tkINTEGER);
                    Code.Emit(',');
                    if (variable != null)
                    {
                        if (variable.IsField)
                            Code.EmitField(variable.Id);
                        else
                            Code.EmitVariable(variable.Id);
                    }
                    else
                        Code.Emit(strConst);
                    if (mode != 0)
                    {
                        Code.Emit(',');
                        Code.Emit(mode);
                    }
                }
                else
                    Error("# expected.");
            }
            else
                Error("AS expected.");
        }

        /// <summary>
        /// Parses an optional device, a search string, an optional numeric argument, and then an
        /// optional action: RETURN, EXIT or a label. The action is parsed by the same methods as
        /// the plain statements.
        /// </summary>
        private void FindStatement()
        {
            Code.Emit(Opcode.opFIND);
            GetToken();
            Device(true);
            StringParameter();
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkNUMERIC);
                if (CurrToken == Token.tokCOMMA)
                {
                    Expect(Token.tokCOMMA, ',');
                    switch (CurrToken)
                    {
                        case Token.keyRETURN:
                            ReturnStatement();
                            break;
                        case Token.keyEXIT:
                            ExitStatement();
                            break;
                        default:
                            Label();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// READ takes an optional device, a variable with an address, and up to two further
        /// expressions. Their types are not checked.
        /// </summary>
        private void ReadStatement()
        {
            Code.Emit(Opcode.opREAD);
            GetToken();
            Device(true);
            Variable(Access.Located);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression();
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression();
            }
        }

        /// <summary>
        /// WRITE takes an optional device, a variable with an address, and one optional expression
        /// whose type is not checked.
        /// </summary>
        private void WriteStatement()
        {
            Code.Emit(Opcode.opWRITE);
            GetToken();
            Device(true);
            Variable(Access.Located);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression();
            }
        }

        /// <summary>
        /// FLUSH and CLOSE take only an optional "#n", with no comma after it.
        /// </summary>
        private void FlushStatement()
        {
            Code.Emit(Opcode.opFLUSH);            
            GetToken();
            Device(false);
        }

        private void CloseStatement()
        {
            Code.Emit(Opcode.opCLOSE);            
            GetToken();
            Device(false);
        }

        private void InputStatement()
        {
            Code.Emit(Opcode.opINPUT);
            GetToken();
            Device(true);
            Variables();
        }

        /// <summary>
        /// Parses one PRINT, FORMAT or SENDSMS item. CR, NL and ESC are bare codes. CHR, BIN and
        /// HEX wrap an integer. USING takes a format string and a number. Anything else is parsed
        /// as an untyped expression.
        /// </summary>
        private void FormatOutput()
        {
            switch (CurrToken)
            {
                case Token.fmtCR:
                    Code.Emit(Opcode.opCR);
                    GetToken();
                    break;
                case Token.fmtNL:
                    Code.Emit(Opcode.opNL);
                    GetToken();
                    break;
                case Token.fmtESC:
                    Code.Emit(Opcode.opESC);
                    GetToken();
                    break;
                case Token.fmtCHR:
                    Code.Emit(Opcode.opCHR);
                    GetToken();
                    Expect(Token.tokLPAR, '(');
                    Expression(TypeKind.tkINTEGER);
                    Expect(Token.tokRPAR, ')');
                    break;
                case Token.fmtBIN:
                    Code.Emit(Opcode.opBIN);
                    GetToken();
                    Expect(Token.tokLPAR, '(');
                    Expression(TypeKind.tkINTEGER);
                    Expect(Token.tokRPAR, ')');
                    break;
                case Token.fmtHEX:
                    Code.Emit(Opcode.opHEX);
                    GetToken();
                    Expect(Token.tokLPAR, '(');
                    Expression(TypeKind.tkINTEGER);
                    Expect(Token.tokRPAR, ')');
                    break;
                case Token.fmtUSING:
                    Code.Emit(Opcode.opUSING);
                    GetToken();
                    Expect(Token.tokLPAR, '(');
                    if (CurrToken == Token.tokSTRING)
                    {
                        StringConstant();
                        Expect(Token.tokCOMMA, ',');
                        Expression(TypeKind.tkNUMERIC);
                    }
                    else
                        Error("Format string expected.");
                    Expect(Token.tokRPAR, ')');
                    break;
                case Token.tokCHAR:
                    // A double-quote character is emitted as CHR(code), since the quoted form
                    // below begins with a quote. Any other character is emitted as a quote, the
                    // character and a zero char.
                    if (CurrInt == '"')
                    {
                        Code.Emit(Opcode.opCHR);
                        Code.Emit('(');
                        Code.Emit(CurrInt);
                        Code.Emit(')');
                        GetToken();
                    }
                    else
                    {
                        Code.Emit('\"');
                        Code.Emit((char)CurrInt);
                        Code.Emit('\0');
                        GetToken();
                    }
                    break;
                case Token.tokSTRING:
                    StringConstant();
                    break;
                default:
                    Expression();
                    break;
            }
        }

        /// <summary>
        /// PRINT takes an optional device followed by one or more comma-separated items.
        /// </summary>
        private void PrintStatement()
        {
            Code.Emit(Opcode.opPRINT);
            GetToken();
            Device(true);
            for (;;)
            {
                FormatOutput();
                if (CurrToken == Token.tokCOMMA)
                    Expect(Token.tokCOMMA, ',');
                else
                    break;
            }
        }

        /// <summary>
        /// FORMAT writes into a char-array variable. At least one item is required, each preceded
        /// by a comma.
        /// </summary>
        private void FormatStatement()
        {
            Code.Emit(Opcode.opFORMAT);
            GetToken();
            StringVariable();
            do
            {
                Expect(Token.tokCOMMA, ',');
                FormatOutput();
            }
            while (CurrToken == Token.tokCOMMA);
        }
        
        #endregion

        #region Built-in Statements
        /// <summary>
        /// INC and DEC need a numeric, non-array variable with an address, plus an optional numeric
        /// step.
        /// </summary>
        private void IncStatement()
        {
            Code.Emit(Opcode.opINC);
            GetToken();
            Type type = Variable(Access.Located);
            if (!type.IsNumeric || type.IsArray)
                Error("Numeric type variable expected.");
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkNUMERIC);
            }
        }

        private void DecStatement()
        {
            Code.Emit(Opcode.opDEC);
            GetToken();
            Type type = Variable(Access.Located);
            if (!type.IsNumeric || type.IsArray)
                Error("Numeric type variable expected.");
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkNUMERIC);
            }
        }

        /// <summary>
        /// INSERT takes a target array and a source matching it: a string for char arrays,
        /// otherwise an array of the same element kind. Up to two integer arguments follow.
        /// </summary>
        private void InsertStatement()
        {
            Code.Emit(Opcode.opINSERT);
            GetToken();
            Type type = ArrayVariable();
            Expect(Token.tokCOMMA, ',');
            if (type.IsCharArray)
                StringParameter();
            else
                ArrayParameter(type.GetBase());
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// DELETE takes an array variable and up to two optional integer arguments.
        /// </summary>
        private void DeleteStatement()
        {
            Code.Emit(Opcode.opDELETE);
            GetToken();
            ArrayVariable();
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// SEND takes an optional "#n" protocol prefix, an integer, and a list of variables with
        /// addresses to send.
        /// </summary>
        private void SendStatement()
        {
            Code.Emit(Opcode.opSEND);
            GetToken();
            Protocol(true);            
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Variables();
        }

        /// <summary>
        /// RECV takes an optional protocol prefix and the variables to receive into.
        /// </summary>
        private void RecvStatement()
        {
            Code.Emit(Opcode.opRECV);
            GetToken();
            Protocol(true);
            Variables();
        }

        /// <summary>
        /// SOUND takes an integer and an optional numeric second argument.
        /// </summary>
        private void SoundStatement()
        {
            Code.Emit(Opcode.opSOUND);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkNUMERIC);
            }
        }

        private void ClsStatement()
        {
            Code.Emit(Opcode.opCLS);
            GetToken();
        }

        private void FontStatement()
        {
            Code.Emit(Opcode.opFONT);
            GetToken();
            Expression(TypeKind.tkINTEGER);
        }

        private void ColorStatement()
        {
            Code.Emit(Opcode.opCOLOR);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        private void LocateStatement()
        {
            Code.Emit(Opcode.opLOCATE);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
        }

        /// <summary>
        /// END takes no arguments.
        /// </summary>
        private void EndStatement()
        {
            Code.Emit(Opcode.opEND);
            GetToken();
        }

        /// <summary>
        /// WAIT takes a condition, an optional numeric argument, and then an optional RETURN, EXIT
        /// or label action, parsed the same way as in FIND.
        /// </summary>
        private void WaitStatement()
        {
            Code.Emit(Opcode.opWAIT);
            GetToken();
            Condition();
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkNUMERIC);
                if (CurrToken == Token.tokCOMMA)
                {
                    Expect(Token.tokCOMMA, ',');
                    switch (CurrToken)
                    {
                        case Token.keyRETURN:
                            ReturnStatement();
                            break;
                        case Token.keyEXIT:
                            ExitStatement();
                            break;
                        default:
                            Label();
                            break;
                    }
                }
            }
        }

        private void SleepStatement()
        {
            Code.Emit(Opcode.opSLEEP);
            GetToken();
            Expression(TypeKind.tkNUMERIC);
        }

        /// <summary>
        /// TASK requires a function with no parameters and no return type, then a numeric argument
        /// and an optional integer. A name that is not a function is reported and left unconsumed,
        /// so the following comma check also reports.
        /// </summary>
        private void TaskStatement()
        {
            Code.Emit(Opcode.opTASK);
            GetToken();
            if (CurrToken == Token.tokIDENT)
            {
                Function function = Function();
                if (function != null)
                {
                    Type type = function.Type;

                    if (function.Params > 0)
                        Error("Task function must not have parameters.");
                    if (!type.IsVoid)
                        Error("Task function must not have a return type.");
                }
                else
                    Error("Function name expected.");
            }
            else
                Error("Identifier expected.");
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkNUMERIC);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// LOCK, UNLOCK and WATCHDOG take no arguments. Each is emitted as opINT with its own
        /// Intern code.
        /// </summary>
        private void LockStatement()
        {
            Code.Emit(Opcode.opINT, Intern.itLOCK);
            GetToken();
        }

        private void UnlockStatement()
        {
            Code.Emit(Opcode.opINT, Intern.itUNLOCK);
            GetToken();
        }
        
        private void WatchdogStatement()
        {
            Code.Emit(Opcode.opINT, Intern.itWATCHDOG);
            GetToken();
        }

        /// <summary>
        /// SENDSMS takes an optional device, a string, and at least one further item. Each item is
        /// preceded by a comma and parsed like a PRINT item; a missing first comma is reported.
        /// </summary>
        private void SendSmsStatement()
        {
            Code.Emit(Opcode.opSENDSMS);
            GetToken();
            Device(true);
            StringParameter();
            if (CurrToken == Token.tokCOMMA)
            {
                while(CurrToken == Token.tokCOMMA) 
                {
                    Expect(Token.tokCOMMA, ',');
                    FormatOutput();
                }
            }
            else Error(", expected.");
        }

        /// <summary>
        /// RECVSMS reads into two char-array variables separated by a comma.
        /// </summary>
        private void RecvSmsStatement()
        {
            Code.Emit(Opcode.opRECVSMS);
            GetToken();
            Device(true);
            StringVariable();
            Expect(Token.tokCOMMA, ',');
            StringVariable();
        }
        #endregion

        #region Setup Statements
        /// <summary>
        /// SETPWM and SETDRIVE take exactly two integer expressions.
        /// </summary>
        private void SetPwmStatement()
        {
            Code.Emit(Opcode.opSETPWM);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
        }

        private void SetDriveStatement()
        {
            Code.Emit(Opcode.opSETDRIVE);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
        }

        /// <summary>
        /// SETCLOCK takes one integer and an optional second.
        /// </summary>
        private void SetClockStatement()
        {
            Code.Emit(Opcode.opSETCLOCK);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// SETSERIAL takes an optional device and one to four integers. Each optional argument is
        /// tried only if a comma follows the previous one.
        /// </summary>
        private void SetSerialStatement()
        {
            Code.Emit(Opcode.opSETSERIAL);
            GetToken();
            Device(true);
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// SETUPLINK takes an optional device, an integer and a string. The second string is
        /// optional, and the numeric argument is read only after that second string because of the
        /// nesting.
        /// </summary>
        private void SetUplinkStatement()
        {
            Code.Emit(Opcode.opSETUPLINK);
            GetToken();
            Device(true);
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            StringParameter();
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                StringParameter();
                if (CurrToken == Token.tokCOMMA)
                {
                    Expect(Token.tokCOMMA, ',');
                    Expression(TypeKind.tkNUMERIC);
                }
            }
        }

        /// <summary>
        /// SETDISPLAY takes one or two integers.
        /// </summary>
        private void SetDisplayStatement()
        {
            Code.Emit(Opcode.opSETDISPLAY);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// SETTRIGGER and SETCOUNTER take one to three integers.
        /// </summary>
        private void SetTriggerStatement()
        {
            Code.Emit(Opcode.opSETTRIGGER);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        private void SetCounterStatement()
        {
            Code.Emit(Opcode.opSETCOUNTER);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// SETNETWORK takes one to five integers.
        /// </summary>
        private void SetNetworkStatement()
        {
            Code.Emit(Opcode.opSETNETWORK);
            GetToken();
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }
        #endregion

        #region Graphic Statements
        /// <summary>
        /// Every graphic statement emits opGRAFIX with its Grafix sub-code, then ',' before its own
        /// integer arguments. SET takes exactly two.
        /// </summary>
        private void SetStatement()
        {
            Code.Emit(Opcode.opGRAFIX, Grafix.grSET);
            Code.Emit(',');
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
        }

        /// <summary>
        /// DRAW takes two integers and an optional third.
        /// </summary>
        private void DrawStatement()
        {
            Code.Emit(Opcode.opGRAFIX, Grafix.grDRAW);
            Code.Emit(',');
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// LINE takes four integers and an optional fifth.
        /// </summary>
        private void LineStatement()
        {
            Code.Emit(Opcode.opGRAFIX, Grafix.grLINE);
            Code.Emit(',');
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// FRAME takes four integers and an optional fifth, like LINE.
        /// </summary>
        private void FrameStatement()
        {
            Code.Emit(Opcode.opGRAFIX, Grafix.grFRAME);
            Code.Emit(',');
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// CIRCLE takes three integers and up to two more.
        /// </summary>
        private void CircleStatement()
        {
            Code.Emit(Opcode.opGRAFIX, Grafix.grCIRCLE);
            Code.Emit(',');
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// SCROLL takes five integers and an optional sixth.
        /// </summary>
        private void ScrollStatement()
        {
            Code.Emit(Opcode.opGRAFIX, Grafix.grSCROLL);
            Code.Emit(',');
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// PICTURE takes two integers, a byte array and an optional integer. The third argument is
        /// parsed as an untyped expression and then checked with IsByteArray, so a bare array
        /// variable reached through Factor passes.
        /// </summary>
        private void PictureStatement()
        {
            Code.Emit(Opcode.opGRAFIX, Grafix.grPICTURE);
            Code.Emit(',');
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Type type = Expression();
            if (!type.IsByteArray)
                Error("Variable of type byte array expected.");
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// BARGRAPH takes five integers and an optional sixth.
        /// </summary>
        private void BargraphStatement()
        {
            Code.Emit(Opcode.opGRAFIX, Grafix.grBARGRAPH);
            Code.Emit(',');
            GetToken();
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            Expect(Token.tokCOMMA, ',');
            Expression(TypeKind.tkINTEGER);
            if (CurrToken == Token.tokCOMMA)
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
        }

        /// <summary>
        /// DEFSYMBOL takes one integer followed by at least one comma-separated integer.
        /// </summary>
        private void DefSymbolStatement()
        {
            Code.Emit(Opcode.opGRAFIX, Grafix.grDEFSYMBOL);
            Code.Emit(',');
            GetToken();
            Expression(TypeKind.tkINTEGER);
            do
            {
                Expect(Token.tokCOMMA, ',');
                Expression(TypeKind.tkINTEGER);
            }
            while (CurrToken == Token.tokCOMMA);
        }
        #endregion

        #region Parse Statements and Members
        /// <summary>
        /// Consumes PUBLIC or PRIVATE and applies it to the CLASS, variable or FUNCTION declaration
        /// that follows. For anything else, CurrToken is forced to end of line, so Statements stops
        /// and the rest of the line is dropped instead of producing more errors.
        /// </summary>
        private void ModifierDeclaration(Modifier modifier = Modifier.None)
        {
            GetToken();
            switch (CurrToken)
            {
                case Token.keyCLASS:
                    ClassDeclaration(modifier);
                    break;
                case Token.tokIDENT:
                case Token.typBOOL:
                case Token.typCHAR:
                case Token.typBYTE:
                case Token.typWORD:
                case Token.typINT16:
                case Token.typINT32:
                case Token.typFLOAT:
                case Token.typOBJECT:
                    VariableDeclaration(modifier);
                    break;
                case Token.keyFUNCTION:
                    FunctionDeclaration(modifier);
                    break;
                default:
                    Error("Member declaration expected.");
                    CurrToken = Token.tokEOL;
                    break;
            }
        }

        /// <summary>
        /// Used instead of Statement inside a class scope, where only declarations, their END forms
        /// and modifiers are allowed. An identifier is taken as a class type name for a field.
        /// Other tokens abandon the line by forcing end of line.
        /// </summary>
        private void Declaration()
        {
            switch (CurrToken)
            {
                case Token.tokIDENT:
                case Token.typBOOL:
                case Token.typCHAR:
                case Token.typBYTE:
                case Token.typWORD:
                case Token.typINT16:
                case Token.typINT32:
                case Token.typFLOAT:
                case Token.typOBJECT:
                    VariableDeclaration();
                    break;
                case Token.keyFUNCTION:
                    FunctionDeclaration();
                    break;
                case Token.keyENDFUNCTION:
                    EndFunctionDeclaration();
                    break;
                case Token.keyCLASS:
                    ClassDeclaration();
                    break;
                case Token.keyENDCLASS:
                    EndClassDeclaration();
                    break;
                case Token.keyPUBLIC:
                    ModifierDeclaration(Modifier.Public);
                    break;
                case Token.keyPRIVATE:
                    ModifierDeclaration(Modifier.Private);
                    break;
                default:
                    Error("Member declaration expected.");
                    CurrToken = Token.tokEOL;
                    break;
            }
        }

        /// <summary>
        /// Dispatches one statement on its first token. Built-in variables become assignments,
        /// keywords go to their statement methods, type keywords start declarations, and
        /// identifiers go to AssignmentDeclaration. Unknown tokens abandon the rest of the line.
        /// </summary>
        private void Statement()
        {
            switch (CurrToken)
            {
                case Token.varERR:
                    ErrAssign();
                    break;
                case Token.varREGS:
                    RegsAssign();
                    break;
                case Token.varMSG0:
                case Token.varMSG1:
                case Token.varMSG2:
                    MsgAssign();
                    break;
                case Token.varDAY:
                    DayAssign(); 
                    break;
                case Token.varDATE:
                    DateAssign(); 
                    break;
                case Token.varTIME:
                    TimeAssign(); 
                    break;
                case Token.varPWM0:
                case Token.varPWM1:
                case Token.varPWM2:
                case Token.varPWM3:
                case Token.varPWM4:
                case Token.varPWM5:
                case Token.varPWM6:
                case Token.varPWM7:
                    PwmAssign();
                    break;
                case Token.varPORT0:
                case Token.varPORT1:
                case Token.varPORT2:
                case Token.varPORT3:
                case Token.varPORT4:
                case Token.varPORT5:
                case Token.varPORT6:
                case Token.varPORT7:
                case Token.varPORT8:
                case Token.varPORT9:
                    PortAssign();
                    break;
                case Token.varDRIVE0:
                case Token.varDRIVE1:
                    DriveAssign();
                    break;
                case Token.varTIMER0:
                case Token.varTIMER1:
                case Token.varTIMER2:
                case Token.varTIMER3:
                case Token.varTIMER4:
                case Token.varTIMER5:
                case Token.varTIMER6:
                case Token.varTIMER7:
                case Token.varTIMER8:
                case Token.varTIMER9:
                    TimerAssign();
                    break;
                case Token.varCOUNTER0:
                case Token.varCOUNTER1:
                case Token.varCOUNTER2:
                case Token.varCOUNTER3:
                case Token.varCOUNTER4:
                case Token.varCOUNTER5:
                case Token.varCOUNTER6:
                case Token.varCOUNTER7:
                case Token.varCOUNTER8:
                case Token.varCOUNTER9:
                    CounterAssign();
                    break;
                case Token.keyIF:
                    IfStatement();
                    break;
                case Token.keyELSE:
                    ElseStatement();
                    break;
                case Token.keyELSEIF:
                    ElseIfStatement();
                    break;
                case Token.keyENDIF:
                    EndIfStatement();
                    break;
                case Token.keyCASE:
                    CaseStatement();
                    break;
                case Token.keySELECT:
                    SelectStatement();
                    break;
                case Token.keyENDSELECT:
                    EndSelectStatement();
                    break;
                case Token.keyLOOP:
                    LoopStatement();
                    break;
                case Token.keyENDLOOP:
                    EndLoopStatement();
                    break;
                case Token.keyFOR:
                    ForStatement();
                    break;
                case Token.keyENDFOR:
                    EndForStatement();
                    break;
                case Token.keyWHILE:
                    WhileStatement();
                    break;
                case Token.keyENDWHILE:
                    EndWhileStatement();
                    break;
                case Token.keyON:
                    OnStatement();
                    break;
                case Token.keyGOTO:
                    GotoStatement();
                    break;
                case Token.keyEXIT:
                    ExitStatement();
                    break;
                case Token.keyRETURN:
                    ReturnStatement();
                    break;
                case Token.keyFUNCTION:
                    FunctionDeclaration();
                    break;
                case Token.keyENDFUNCTION:
                    EndFunctionDeclaration();
                    break;
                case Token.keyCLASS:
                    ClassDeclaration();
                    break;
                case Token.keyENDCLASS:
                    EndClassDeclaration();
                    break;
                case Token.keyPUBLIC:
                    ModifierDeclaration(Modifier.Public);
                    break;
                case Token.keyPRIVATE:
                    ModifierDeclaration(Modifier.Private);
                    break;
                case Token.keyLOAD:
                    LoadStatement();
                    break;
                case Token.keySTORE:
                    StoreStatement();
                    break;
                case Token.keyOPEN:
                    OpenStatement();
                    break;
                case Token.keyFIND:
                    FindStatement();
                    break;
                case Token.keyREAD:
                    ReadStatement(); 
                    break;
                case Token.keyWRITE:
                    WriteStatement(); 
                    break;
                case Token.keyFLUSH:
                    FlushStatement(); 
                    break;
                case Token.keyCLOSE:
                    CloseStatement(); 
                    break;
                case Token.keyINPUT:
                    InputStatement(); 
                    break;
                case Token.keyPRINT:
                    PrintStatement(); 
                    break;
                case Token.keyFORMAT: 
                    FormatStatement(); 
                    break;
                case Token.keyINSERT:
                    InsertStatement();
                    break;
                case Token.keyDELETE: 
                    DeleteStatement(); 
                    break;
                case Token.keyINC: 
                    IncStatement(); 
                    break;
                case Token.keyDEC: 
                    DecStatement(); 
                    break;
                case Token.keySEND: 
                    SendStatement(); 
                    break;
                case Token.keyRECV: 
                    RecvStatement(); 
                    break;
                case Token.keySOUND: 
                    SoundStatement(); 
                    break;
                case Token.keyCLS: 
                    ClsStatement(); 
                    break;
                case Token.keyFONT: 
                    FontStatement(); 
                    break;
                case Token.keyCOLOR: 
                    ColorStatement(); 
                    break;
                case Token.keyLOCATE:
                    LocateStatement();
                    break;
                case Token.keyEND: 
                    EndStatement();
                    break;
                case Token.keyWAIT: 
                    WaitStatement(); 
                    break;
                case Token.keySLEEP: 
                    SleepStatement(); 
                    break;
                case Token.keyTASK: 
                    TaskStatement(); 
                    break;
                case Token.keyLOCK: 
                    LockStatement(); 
                    break;
                case Token.keyUNLOCK: 
                    UnlockStatement(); 
                    break;
                case Token.keyWATCHDOG: 
                    WatchdogStatement(); 
                    break;
                case Token.keySENDSMS: 
                    SendSmsStatement(); 
                    break;
                case Token.keyRECVSMS: 
                    RecvSmsStatement(); 
                    break;
                case Token.keySETPWM: 
                    SetPwmStatement(); 
                    break;
                case Token.keySETDRIVE: 
                    SetDriveStatement(); 
                    break;
                case Token.keySETCLOCK: 
                    SetClockStatement(); 
                    break;
                case Token.keySETSERIAL: 
                    SetSerialStatement(); 
                    break;
                case Token.keySETUPLINK: 
                    SetUplinkStatement(); 
                    break;
                case Token.keySETDISPLAY: 
                    SetDisplayStatement(); 
                    break;
                case Token.keySETTRIGGER: 
                    SetTriggerStatement(); 
                    break;
                case Token.keySETCOUNTER: 
                    SetCounterStatement(); 
                    break;
                case Token.keySETNETWORK: 
                    SetNetworkStatement(); 
                    break;
                case Token.keySET: 
                    SetStatement(); 
                    break;
                case Token.keyDRAW: 
                    DrawStatement(); 
                    break;
                case Token.keyLINE: 
                    LineStatement(); 
                    break;
                case Token.keyFRAME: 
                    FrameStatement(); 
                    break;
                case Token.keySCROLL: 
                    ScrollStatement(); 
                    break;
                case Token.keyCIRCLE: 
                    CircleStatement(); 
                    break;
                case Token.keyPICTURE: 
                    PictureStatement(); 
                    break;
                case Token.keyBARGRAPH: 
                    BargraphStatement(); 
                    break;
                case Token.keyDEFSYMBOL: 
                    DefSymbolStatement(); 
                    break;
                case Token.typBOOL: 
                case Token.typCHAR: 
                case Token.typBYTE:
                case Token.typWORD: 
                case Token.typINT16: 
                case Token.typINT32: 
                case Token.typFLOAT: 
                case Token.typOBJECT:
                    VariableDeclaration();
                    break;
                case Token.tokIDENT:
                    AssignmentDeclaration();
                    break;
                default:
                    Error("Variable or statement expected.");
                    CurrToken = Token.tokEOL;
                    break;
            }

            // Code.Size is compared with the target's MaxCodeSize after every statement. Once
            // exceeded, the error repeats for each later statement.
            if (Code.Size > Compiler.Target.MaxCodeSize)
                Error("Not enough program memory (max. {0} Bytes).", Compiler.Target.MaxCodeSize);
        }

        /// <summary>
        /// Parses the statements of one line, separated by ':'. A colon followed by end of line is
        /// reported as an empty statement. Any other leftover token is reported and ends the line
        /// early. A single-line IF consumes the rest of the line inside its own call, so the loop
        /// here ends when it returns.
        /// </summary>
        private void Statements()
        {
            do
            {
                if (Scope.IsClass)
                    Declaration();
                else
                    Statement();
                if (CurrToken == Token.tokCOLON)
                {
                    Expect(Token.tokCOLON, ':');
                    if (CurrToken == Token.tokEOL)
                        Error("Variable or statement expected.");
                }
                else if (CurrToken != Token.tokEOL)
                {
                    Error("Illegal statement or missing colon.");
                    break;
                }
            }
            while (CurrToken != Token.tokEOL);
        }
        #endregion

        /// <summary>
        /// Entry point for one source line. BeginLine must run before the first GetToken so the
        /// scanner reads this line's text, and FixupLine must run last to finish the line's
        /// bytecode.
        /// </summary>
        public void ParseLine(Line line)
        {
            BeginLine(line);
            GetToken();
            Statements();
            FixupLine();
        }

        /// <summary>
        /// Pops every open block that Flow.Pop returns for the current Conditional flag and reports
        /// each one at the line where it was opened. For that reason it calls Compiler.Error with
        /// that line's module and row rather than Error, which would use the current line. FUNCTION
        /// and CLASS entries are popped without a message.
        /// </summary>
        public void CheckFlow()
        {
            Statement statement = Flow.Pop(Conditional);
            
            while (statement != null)
            {
                Line line = statement.Line;
                Module module = line.Module;

                switch (statement.Kind)
                {
                    case StatementKind.skIF:
                        Compiler.Error("No matching ENDIF found.", module.FileName, line.Row);
                        break;
                    case StatementKind.skFOR:
                        Compiler.Error("No matching ENDFOR found.", module.FileName, line.Row);
                        break;
                    case StatementKind.skLOOP:
                        Compiler.Error("No matching ENDLOOP found.", module.FileName, line.Row);
                        break;
                    case StatementKind.skWHILE:
                        Compiler.Error("No matching ENDWHILE found.", module.FileName, line.Row);
                        break;
                    case StatementKind.skSELECT:
                        Compiler.Error("No matching ENDSELECT found.", module.FileName, line.Row);
                        break;
                }

                statement = Flow.Pop(Conditional);
            }
        }
    }
}
