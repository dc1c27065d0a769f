/*
 * A Symbol pairs a kind and an ident with a type, definition text and a private modifier. Expands
 * picks out the kinds that are replaced by text. The device predicates test a symbol declaration's
 * lowercased Define for a device prefix. Variable adds an Id whose sign separates globals from
 * locals, and it can turn its type into an array. Parameter adds a default flag, which MakeDefault
 * sets.
 */
using System;

namespace ScriptBuilder
  {
  /// <summary>
  /// A named entry of a scope: label, const, macro, define, symbol, type, class, field, variable,
  /// function or parameter.
  /// </summary>
  public class Symbol
    {
    public SymbolKind Kind
      {
      get;
      private set;
      }

    public Ident Ident
      {
      get;
      private set;
      }

    public Type Type
      {
      get;
      set;
      } = Type.Void;

    public string Define
      {
      get;
      set;
      } = string.Empty;

    private Modifier Modifier
      {
      get;
      set;
      } = Modifier.None;

    public Symbol(SymbolKind kind,Ident ident,string define=null)
      {
      Kind=kind;
      Ident=ident;
      // A null define keeps Define as an empty string rather than null.
      if(define!=null) Define=define;
      }

    public void Modify(Modifier modifier)
      {
      Modifier=modifier;
      }

    public bool IsPrivate
      {
      get
        {
        return Modifier==Modifier.Private;
        }
      }

    /// <summary>
    /// Consts, macros, defines and symbols are replaced by their text when a line is expanded.
    /// </summary>
    public bool Expands
      {
      get
        {
        return Kind==SymbolKind.skCONST || Kind==SymbolKind.skMACRO || Kind==SymbolKind.skDEFINE || Kind==SymbolKind.skSYMBOL;
        }
      }

    /// <summary>
    /// True for a symbol declaration whose definition names the given device, e.g. "adc3".
    /// </summary>
    private bool Names(string device)
      {
      return Kind==SymbolKind.skSYMBOL && Define.ToLower().StartsWith(device);
      }

    public bool IsAdc => Names("adc");
    public bool IsPwm => Names("pwm");
    /// <summary>
    /// A port definition that contains a dot counts as a pin; one without a dot counts as a whole
    /// port.
    /// </summary>
    public bool IsPin => Names("port") && Define.Contains(".");
    public bool IsPort => Names("port") && !Define.Contains(".");
    public bool IsDrive => Names("drive");
    public bool IsTimer => Names("timer");
    public bool IsCounter => Names("counter");
    /// <summary>
    /// Triggers are matched on the "ticks" prefix.
    /// </summary>
    public bool IsTrigger => Names("ticks");
    public bool IsRegister => Names("regs");
    } /* Symbol */

  public class Variable:Symbol
    {
    public int Id
      {
      get;
      set;
      } = 0;

    public Variable(SymbolKind kind,Ident ident,Type type,int id=0):base(kind,ident)
      {
      Type=type;
      Id=id;
      }

    public void MakeArray(int size=int.MaxValue)
      {
      // Wraps the current type in an array Type with the given element count, copying its ident,
      // scope and kind. Without a size, the count is int.MaxValue.
      Type=new Type(Type,size);
      }

    public bool IsGlobal
      {
      get
        {
        return Kind==SymbolKind.skVARIABLE && Id>=0; // negative if local
        }
      }

    public bool IsLocal
      {
      get
        {
        // Parameters always count as local, whatever their Id; variables count as local only when
        // Id is negative.
        return(Kind==SymbolKind.skVARIABLE && Id<0) || Kind == SymbolKind.skPARAMETER;
        }
      }

    public bool IsField
      {
      get
        {
        return Kind==SymbolKind.skFIELD;
        }
      }
    } /* Variable */

  public class Parameter:Variable
    {
    private bool Default
      {
      get;
      set;
      } = false;

    public Parameter(SymbolKind kind,Ident ident,Type type,int index=0):base(kind,ident,type,index)
      {
      }

    public void MakeDefault()
      {
      Default=true;
      }

    public bool IsDefault
      {
      get
        {
        return Default;
        }
      }
    }
  }
