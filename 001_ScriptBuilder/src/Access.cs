/*
 * Holds a required AccessKind plus two flags, IsLocated and IsSimple, that start false and are set
 * apart from it. Any, Simple and Located are shared static instances, so setting their properties
 * changes them for every holder.
 */
using System.Linq;

namespace ScriptBuilder
  {
  public class Access
    {
    public AccessKind Required
      {
      get;
      set;
      } = AccessKind.Any;

    public bool IsLocated
      {
      get;
      set;
      } = false;

    public bool IsSimple
      {
      get;
      set;
      } = false;

    public static readonly Access Any = new Access(AccessKind.Any);
    public static readonly Access Simple = new Access(AccessKind.Simple);
    public static readonly Access Located = new Access(AccessKind.Located);

    public Access(AccessKind required)
      {
      Required=required;
      }
    }
  }
