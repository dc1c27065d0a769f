/*
 * Three connection choices: Serial at zero, Modbus at one, ModbusTCP at two.
 */
namespace Codepad {
  public enum PageConnect {
    Serial,
    Modbus,
    ModbusTCP
  }
}
