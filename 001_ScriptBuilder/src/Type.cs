/*
 * Describes a script data type: a Kind, a name, an element count in Size (0 for a scalar) and, for
 * classes, the Scope that holds their fields. Nine shared basic types carry Ids 0 to 8, and
 * GetType finds one by name. An array type is built by copying a type with a size, and GetBase
 * copies it back to a scalar. MemSize and the Is… properties work out storage and category from
 * Kind and Size.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace ScriptBuilder
  {
  [DebuggerDisplay("{Ident}, Kind = {Kind}")]
  public class Type
    {
    public static readonly Type Void= new Type(TypeKind.tkVOID,"void",0);
    public static readonly Type Bool= new Type(TypeKind.tkBOOL,"bool",1);
    public static readonly Type Char= new Type(TypeKind.tkCHAR,"char",2);  // -128..127
    public static readonly Type Byte= new Type(TypeKind.tkBYTE,"byte",3);  // 0..255
    public static readonly Type Word= new Type(TypeKind.tkWORD,"word",4);  // 0..65535
    public static readonly Type Short= new Type(TypeKind.tkSHORT,"short",5); // -32768..32767
    public static readonly Type Int= new Type(TypeKind.tkINT32,"int",6); // -2147483648..2147483647
    public static readonly Type Float= new Type(TypeKind.tkFLOAT,"float",7);  // 8-bit exp, 23-bit signed mantissa
    public static readonly Type Object= new Type(TypeKind.tkOBJECT,"object",8);  // variant
    
    /// <summary>
    /// Each entry's index equals its Id.
    /// </summary>
    public static Type[] BasicTypes =
      {
      Void,Bool,Char,Byte,Word,Short,Int,Float,Object
      };

    public static TypeKind[] Floats =
      {
      TypeKind.tkFLOAT
      };

    /// <summary>
    /// Object counts as an integer, so IsInteger and IsNumeric are true for it; void and float are
    /// left out.
    /// </summary>
    public static TypeKind[] Integers =
      {
      TypeKind.tkBOOL,TypeKind.tkCHAR,TypeKind.tkBYTE,TypeKind.tkWORD,TypeKind.tkSHORT,TypeKind.tkINT32,TypeKind.tkOBJECT
      }; // do not include Void, Float

    public TypeKind Kind
      {
      get;
      private set;
      } = TypeKind.tkVOID;   // type id

    public Ident Ident
      {
      get;
      private set;
      } = string.Empty;

    public Scope Scope
      {
      get;
      set;
      } = null;

    public int Size    // 0 if scalar, otherwise C array size
      {
      get;
      set;
      } = 0;

    public int Id
      {
      get;
      set;
      } = 0;

    public Type(TypeKind kind,Ident name,int id=0)
      {
      Ident=name;
      Kind=kind;
      Id=id;
      }

    /// <summary>
    /// Copies the ident, scope and kind but not the Id, which stays 0.
    /// </summary>
    public Type(Type type,int size)
      {
      Ident=type.Ident;
      Scope=type.Scope;
      Kind=type.Kind;
      Size=size;
      }

    /// <summary>
    /// Finds only basic types; any other name, including a class name, yields Void.
    /// </summary>
    public static Type GetType(Ident ident)
      {
      foreach(Type type in BasicTypes)
        {
        if(type.Ident==ident) return type;
        }
      return Type.Void;
      }

    /// <summary>
    /// A type that is not a class has no Scope, so this returns null.
    /// </summary>
    public Symbol GetField(Ident ident)
      {
      if(Scope!=null) // type is class?
        {
        return Scope.Lookup(ident);
        }
      return null;
      }

    /// <summary>
    /// Size 0 gives an array's scalar element type, as a new instance with the same scope.
    /// </summary>
    public Type GetBase()
      {
      return new Type(this,0); // Type.Void,Type.Bool,... (with scope)
      }

    public int MemSize
      {
      get
        {
        // A scalar counts as one element, and the result is that count times the element width:
        // short[10] gives 20, and a scalar int gives 4.
        int size=Math.Max(Size,1);
        switch(Kind) // see https://en.wikipedia.org/wiki/C_data_types
          {
          case TypeKind.tkBOOL:
          case TypeKind.tkCHAR: // 8-bit
          case TypeKind.tkBYTE:
          return size; // byte!

          case TypeKind.tkWORD: // 16-bit
          case TypeKind.tkSHORT:
          return 2*size;

          case TypeKind.tkINT32: // 32-bit
          case TypeKind.tkFLOAT:
          // A class value also takes 4 bytes per element.
          case TypeKind.tkCLASS:
          return 4*size;
          }
        // Void, object and any other kind take no storage here.
        return 0; // void,object
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsVoid
      {
      get
        {
        return Kind==TypeKind.tkVOID;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsChar
      {
      get
        {
        return Kind==TypeKind.tkCHAR;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsByte
      {
      get
        {
        return Kind==TypeKind.tkBYTE;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsFloat
      {
      get
        {
        return Floats.Contains(Kind);
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsInteger
      {
      get
        {
        return Integers.Contains(Kind);
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsNumeric
      {
      get
        {
        return IsInteger || IsFloat;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsClass
      {
      get
        {
        return Kind==TypeKind.tkCLASS;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsObject
      {
      get
        {
        return Kind==TypeKind.tkOBJECT;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsArray
      {
      get
        {
        // Any Size above 0 is an array, including the int.MaxValue that MakeArray uses when no
        // size is given.
        return Size>0;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsCharArray
      {
      get
        {
        // True only for char types whose Size is above 0.
        return IsChar && IsArray;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsByteArray
      {
      get
        {
        return IsByte && IsArray;
        }
      }
    }
  }
