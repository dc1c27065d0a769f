using System;
using System.Collections.Generic;
using System.Linq;

namespace ScriptBuilder
  {
  /// <summary>
  /// Source position of a class or function block, from its declaration to its closing line.
  /// </summary>
  public class Range
    {
    public string FileName
      {
      get;
      private set;
      }

    public int StartRow
      {
      get;
      private set;
      }

    public int EndRow
      {
      get;
      set;
      }

    public Range(string filename,int startRow,int endRow)
      {
      FileName=filename;
      StartRow=startRow;
      EndRow=endRow;
      }
    }

  /// <summary>
  /// The symbols declared at one level (global, class or function); lookups go on to the parent.
  /// </summary>
  public class Scope
    {
    public ScopeKind Kind
      {
      get;
      private set;
      }

    public Scope Parent
      {
      get;
      private set;
      }

    /// <summary>
    /// Name of the class or function owning the scope; null for the global scope.
    /// </summary>
    public Ident Ident
      {
      get;
      private set;
      }

    public Range Range
      {
      get;
      set;
      } = null;

    public List<Symbol> Symbols
      {
      get;
      } = new List<Symbol>();

    public Scope(ScopeKind kind,Scope parent,Ident ident)
      {
      Kind=kind;
      Parent=parent;
      Ident=ident;
      }

    public bool IsClass => Kind==ScopeKind.scCLASS;
    public bool IsFunction => Kind==ScopeKind.scFUNCTION;

    public List<Variable> Variables => Symbols.OfType<Variable>().Where(v => v.Kind==SymbolKind.skVARIABLE).ToList();
    public List<Variable> Fields => Symbols.OfType<Variable>().Where(v => v.IsField).ToList();
    // Parameters count as locals, so the first local after two parameters gets slot -3.
    public List<Variable> Locals => Symbols.OfType<Variable>().Where(v => v.IsLocal).ToList();
    public List<Parameter> Params => Symbols.OfType<Parameter>().ToList();
    public List<Symbol> Properties => Symbols.Where(s => s.Kind==SymbolKind.skSYMBOL && !s.IsRegister).ToList();
    public List<Symbol> Registers => Symbols.Where(s => s.IsRegister).ToList();

    /// <summary>
    /// Searches this scope only.
    /// </summary>
    public Symbol Find(Ident ident)
      {
      return Symbols.FirstOrDefault(s => s.Ident==ident);
      }

    public bool IsDefined(Ident ident)
      {
      return Find(ident)!=null;
      }

    /// <summary>
    /// Searches this scope, then the enclosing ones up to the global scope.
    /// </summary>
    public Symbol Lookup(Ident ident)
      {
      for(Scope scope=this;scope!=null;scope=scope.Parent)
        {
        Symbol symbol=scope.Find(ident);
        if(symbol!=null) return symbol;
        }
      return null;
      }

    /// <summary>
    /// A symbol of the same name is replaced, so #define and the built-in defines can be redefined.
    /// </summary>
    public void Define(Symbol symbol)
      {
      Undefine(symbol.Ident);
      Symbols.Add(symbol);
      }

    public void Define(Ident ident,string define)
      {
      Define(new Symbol(SymbolKind.skDEFINE,ident,define));
      }

    public void Undefine(Ident ident)
      {
      Symbols.RemoveAll(s => s.Ident==ident);
      }

    public void DefineDate()
      {
      Define((Ident)"_date_",DateTime.Now.ToString("dd.MM.yyyy"));
      }

    public void DefineTime()
      {
      Define((Ident)"_time_",DateTime.Now.ToString("HH:mm:ss"));
      }

    public void DefineFile(string filename)
      {
      Define((Ident)"_file_","\""+filename+"\"");
      }

    public void DefineLine(int line)
      {
      Define((Ident)"_line_",line.ToString());
      }

    /// <summary>
    /// The class's method with the class's name, or null.
    /// </summary>
    public Function Constructor()
      {
      return Symbols.OfType<Function>().FirstOrDefault(f => f.Ident==Ident);
      }

    /// <summary>
    /// Private members are reachable only from the scope declaring them and the scopes inside it.
    /// </summary>
    public bool CheckAccess(Symbol symbol)
      {
      if(!symbol.IsPrivate) return true;
      for(Scope scope=this;scope!=null;scope=scope.Parent)
        {
        if(scope.Symbols.Contains(symbol)) return true;
        }
      return false;
      }
    }

  /// <summary>
  /// All scopes of a build: the global one, which holds the basic type names, and the one being
  /// declared into.
  /// </summary>
  public class Scopes
    {
    public Scope Global
      {
      get;
      private set;
      }

    public Scope Local
      {
      get;
      private set;
      }

    public List<Function> Functions
      {
      get;
      } = new List<Function>();

    public Scopes()
      {
      Global=new Scope(ScopeKind.scTOP,null,null);
      foreach(Type type in Type.BasicTypes)
        Global.Define(new Symbol(SymbolKind.skTYPE,type.Ident) { Type=type });
      Local=Global;
      }

    /// <summary>
    /// Opens a class or function scope inside the local one; it becomes the local scope.
    /// </summary>
    public Scope NewScope(ScopeKind kind,Symbol symbol)
      {
      Local=new Scope(kind,Local,symbol.Ident);
      if(symbol is Function function) Functions.Add(function);
      return Local;
      }

    public void CloseScope()
      {
      if(Local.Parent!=null) Local=Local.Parent;
      }

    public void CloseScopes()
      {
      Local=Global;
      }
    }
  }
