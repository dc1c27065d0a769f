/*
 * Sixteen events; because Empty is zero, Adc is 1 here but 0 in DataKind.
 */
namespace Connections {
  public enum DebugEvent {
    Empty,
    Adc,
    Pwm,
    Port,
    Drive,
    Timer,
    Counter,
    Trigger,
    Register,
    DateTime,
    Confirmed,
    ChannelA,
    ChannelB,
    ChannelC,
    ChannelD,
    Expression
  };
}
