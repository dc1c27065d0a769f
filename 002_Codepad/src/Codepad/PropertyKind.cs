/*
 * Same nine names in the same order as DataKind, so matching members share values.
 */
namespace Codepad {
    public enum PropertyKind {
        Adc,
        Pwm,
        Port,
        Drive,
        Timer,
        Counter,
        Trigger,
        Register,
        DateTime
    }
}
