/*
 * Defines the symbol kinds of the script builder: classes, functions, labels and macros each
 * derive from Symbol with their own SymbolKind and extra data. Ident wraps a name string with
 * case-insensitive == and != and implicit conversions to and from string, and is the name type
 * every symbol here is built with. FileList stores file names and looks them up ignoring case.
 * Function.IsConstructor reads its Scope's Parent, so Scope must be assigned before asking. Macro
 * rewrites numbered "#n" markers in its Define text in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


namespace ScriptBuilder
{


    /// <summary>
    /// ////////////////////////////////////////////////////////
    /// CLASS
    /// ////////////////////////////////////////////////////////
    /// </summary>

    public class Class : Symbol
    {
        public Scope Scope { get; set; } = null;
        public Type Base { get; set; } = null;
        public int Id { get; set; } = 0;


        public Class(Ident ident, Type type, int id)
          : base(SymbolKind.skCLASS, ident)
        {
            // Type and Id are assigned after the base call, which takes only the kind and the
            // name.
            this.Type = type;
            this.Id = id;
        }

    }


    /// <summary>
    /// ////////////////////////////////////////////////////////
    /// FILE LIST
    /// ////////////////////////////////////////////////////////
    /// </summary>

    public class FileList : List<String>
    {
        public FileList() { }


        public new void Add(String filename)
        {
            base.Add(filename);
        }


        public bool Find(String filename)
        {
            // Ordinal, case-insensitive match, so "A.txt" finds "a.TXT"; List.Contains called
            // without a comparer would not.
            return this.Contains(filename, StringComparer.OrdinalIgnoreCase);
        }
    }


    /// <summary>
    /// ////////////////////////////////////////////////////////
    /// FUNCTION
    /// ////////////////////////////////////////////////////////
    /// </summary>

    public class Function : Symbol
    {
        /// <summary>
        /// Scope starts null, and IsConstructor returns false until it is assigned.
        /// </summary>
        public Scope Scope { get; set; } = null;
        public int Params { get; set; } = 0;
        public int Id { get; set; } = 0;


        public Function(Ident ident, Type type, int id)
          : base(SymbolKind.skFUNCTION, ident)
        {
            this.Type = type;
            this.Id = id;
        }


        public bool IsConstructor
        {
            get
            {
                if (this.Scope != null) {
                    // a function inside a class scope with the class's name is a constructor
                    Scope currParent = this.Scope.Parent;
                    // False when either the function's Scope or that scope's Parent is null, or
                    // when the parent is not a class.
                    if (currParent != null && currParent.IsClass)
                        if (currParent.Ident == this.Ident)
                            return true;
                }

                return false;
            }
        }
    }


    /// <summary>
    /// ////////////////////////////////////////////////////////
    /// IDENT
    /// ////////////////////////////////////////////////////////
    /// </summary>

    [DebuggerDisplay("{Identifier}")]
    public class Ident
    {
        /// <summary>
        /// Private, so outside code reads it only through the string conversion, ToString or
        /// Length; it stays null when no name is passed.
        /// </summary>
        private string Identifier { get; set; } = null;


        public Ident(string ident = null)
        {
            if (ident != null)
                this.Identifier = ident;
        }


        public static implicit operator string(Ident ident)
        {
            // Reads Identifier directly, so the Ident being converted must not be null.
            return ident.Identifier;
        }


        public static implicit operator Ident(string ident)
        {
            // A null string becomes a null Ident, not an Ident holding null.
            if (ident == null)
                return null;

            return new Ident(ident);
        }


        public static Ident operator +(Ident left, Ident right)
        {
            // String concatenation treats a null Identifier as empty, so only the non-null part is
            // kept.
            return new Ident(left.Identifier + right.Identifier);
        }


        public static Ident operator +(Ident left, string right)
        {
            return new Ident(left.Identifier + right);
        }


        public static bool operator ==(Ident left, Ident right)
        {
            // Ignores case, so "Main" == "MAIN" is true; both operands are dereferenced, so
            // neither may be a null Ident.
            return String.Compare(left.Identifier, right.Identifier, true) == 0;
        }


        public static bool operator ==(Ident left, string right)
        {
            return String.Compare(left.Identifier, right, true) == 0;
        }


        public static bool operator !=(Ident left, Ident right)
        {
            return String.Compare(left.Identifier, right.Identifier, true) != 0;
        }


        public static bool operator !=(Ident left, string right)
        {
            return String.Compare(left.Identifier, right, true) != 0;
        }


        public override bool Equals(object obj)
        {
            if (obj != null && GetType().Equals(obj.GetType()))
            {
                Ident other = (Ident)obj;
                // Unlike ==, this comparison is case-sensitive: "Main".Equals("MAIN") is false.
                return Identifier == other.Identifier;
            }

            return false;
        }


        public override int GetHashCode()
        {
            // Names differing only in case have the same length, so the hash agrees with both
            // Equals and ==.
            return Identifier.Length;
        }


        public override string ToString() {
            return Identifier;
        }


        public Ident ToLower() {
            return new Ident(Identifier.ToLower());
        }


        public Ident ToUpper() {
            return new Ident(Identifier.ToUpper());
        }


        public bool StartsWith(string value) {
            // String.StartsWith(string) is case-sensitive and uses the current culture.
            return Identifier.StartsWith(value);
        }


        public int Length => Identifier.Length;
    }


    /// <summary>
    /// ////////////////////////////////////////////////////////
    /// LABEL
    /// ////////////////////////////////////////////////////////
    /// </summary>

    public class Label : Symbol
    {
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public int Line { get; private set; } = 0;


        public Label(Ident ident, int line)
          : base(SymbolKind.skLABEL, ident)
        {
            this.Line = line;
        }
    }


    /// <summary>
    /// ////////////////////////////////////////////////////////
    /// MACRO
    /// ////////////////////////////////////////////////////////
    /// </summary>

    public class Macro : Symbol
    {
        public int Parameters { get; set; } = 0;


        public Macro(Ident ident)
          : base(SymbolKind.skMACRO, ident)
        { }


        /// <summary>
        /// Copies kind, name and Define from any Symbol, so Kind may differ from skMACRO;
        /// Parameters is copied only from a Macro and otherwise stays 0.
        /// </summary>
        public Macro(Symbol symbol)
          : base(symbol.Kind, symbol.Ident, symbol.Define)
        {
            if (symbol is Macro macro)
                this.Parameters = macro.Parameters;
        }


        /// <summary>
        /// True when Define holds only whitespace.
        /// </summary>
        public bool IsEmpty => Define.Trim() == String.Empty;


        /// <summary>
        /// Replaces every occurrence of "#" followed by the parameter number in Define. Each pass
        /// searches on after the text just inserted, so an argument holding the marker is kept. For
        /// example, Define "a #1 b #1" with param 1 and replace "x" becomes "a x b x".
        /// </summary>
        public void ExpandParam(int param, String replace)
        {
            // The search is a plain substring match, so "#1" also matches the start of "#10".
            string searchFor = "#" + param.ToString();

            int expIdx = Define.IndexOf(searchFor);
            while (expIdx >= 0)
            {
                Define = Define.Remove(expIdx, searchFor.Length);
                Define = Define.Insert(expIdx, replace);
                // Example: Define "#1#1" with replace "ab" gives "ab#1" after the first hit at 0;
                // the next search starts at 2, finds the marker there and yields "abab".
                expIdx = Define.IndexOf(searchFor, expIdx + replace.Length);
            }
        }
    }


}
