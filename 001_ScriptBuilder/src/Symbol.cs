using System;

namespace ScriptBuilder
  {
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

    /// <summary>
    /// With no size the array is unbounded, int.MaxValue elements.
    /// </summary>
    public void MakeArray(int size=int.MaxValue)
      {
      Type=new Type(Type,size);
      }

    public bool IsGlobal
      {
      get
        {
        // Globals have ids of zero or more; locals use negative ids.
        return Kind==SymbolKind.skVARIABLE && Id>=0; // negative if local
        }
      }

    public bool IsLocal
      {
      get
        {
        // Parameters always count as local whatever their id.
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
