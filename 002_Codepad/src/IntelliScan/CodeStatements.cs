/*
 * Declares the outline model: CodeOutline exposes a Statements list of Statement objects, and
 * LoopStatement derives from Statement. The constructors shown set nothing, so Statements starts
 * out null.
 */
using System.Collections.Generic;

namespace IntelliScan
{
    public class Statement
    {
        public Statement()
        {

        }
    }

    public class LoopStatement : Statement
    {
        public LoopStatement()
        {

        }

    }

    public class Statements : List<Statement>
    {
        public Statements()
        {

        }
    }

    public class CodeOutline
    {
        public Statements Statements;

        public CodeOutline()
        {

        }
    }
}
