/*
 * Seven kinds, numbered from None at zero to Function at six.
 */
namespace IntelliScan {

    public enum Kind {
        None,
        Define,
        Import,
        Symbol,
        Constant,
        Variable,
        Function
    }
}
