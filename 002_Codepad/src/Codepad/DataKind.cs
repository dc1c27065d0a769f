/*
 * Nine data kinds, numbered in order from Adc at zero to DateTime at eight.
 */
namespace Codepad {
    public enum DataKind {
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
