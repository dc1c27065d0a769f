using System.Collections.Generic;
using System.Linq;

namespace ScriptBuilder
  {
  /// <summary>
  /// An open block (IF, FOR, LOOP, WHILE, SELECT, CLASS or FUNCTION) and the line that opened it.
  /// </summary>
  public class Statement
    {
    public StatementKind Kind
      {
      get;
      private set;
      }

    public Line Line
      {
      get;
      private set;
      }

    /// <summary>
    /// True when the block was opened inside a single-line IF.
    /// </summary>
    public bool Conditional
      {
      get;
      private set;
      }

    /// <summary>
    /// ELSE branches of an IF, CASE ELSE branches of a SELECT.
    /// </summary>
    public int Level
      {
      get;
      set;
      } = 0;

    public Class Class
      {
      get;
      set;
      } = null;

    public Function Function
      {
      get;
      set;
      } = null;

    public Statement(StatementKind kind,Line line,bool conditional)
      {
      Kind=kind;
      Line=line;
      Conditional=conditional;
      }
    }

  /// <summary>
  /// Stack of the open blocks.
  /// </summary>
  public class FlowControl
    {
    private readonly Stack<Statement> Statements=new Stack<Statement>();

    public void Push(Statement statement)
      {
      Statements.Push(statement);
      }

    /// <summary>
    /// Inside a single-line IF (conditional) only blocks opened on that line are popped; null when
    /// there is none.
    /// </summary>
    public Statement Pop(bool conditional)
      {
      if(Statements.Count==0 || (conditional && !Statements.Peek().Conditional)) return null;
      return Statements.Pop();
      }

    public Statement Peek()
      {
      return Statements.Count>0 ? Statements.Peek() : null;
      }

    /// <summary>
    /// The innermost open FOR, LOOP or WHILE.
    /// </summary>
    public Statement FindLoop()
      {
      return Statements.FirstOrDefault(s => s.Kind==StatementKind.skFOR || s.Kind==StatementKind.skLOOP || s.Kind==StatementKind.skWHILE);
      }

    public Statement FindFunction()
      {
      return Statements.FirstOrDefault(s => s.Kind==StatementKind.skFUNCTION);
      }
    }
  }
