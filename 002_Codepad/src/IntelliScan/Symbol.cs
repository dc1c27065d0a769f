/*
 * Twenty-one symbol values; None is zero, each bracket pair sits side by side, and EndOfLine comes
 * last at twenty.
 */
namespace IntelliScan {

    public enum Symbol {
        None,
        Comma,
        Colon,
        LeftPar,
        RightPar,
        LeftBrack,
        RightBrack,
        LeftBraces,
        RightBraces,
        Ident,
        Macro,
        Number,
        String,
        Keyword,
        Operator,
        Type,
        Device,
        Object,
        Function,
        Constant,
        EndOfLine
    }
}
