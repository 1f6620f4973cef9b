namespace Mivotor.Torrerix.DDK.IC.Common
{
  /// <summary>
  /// The default (thermostat) symbol data.
  /// </summary>
  internal static class TemperatureSymbolData
  {
    /// <summary>The maximum allowed value for the ready state delta.</summary>
    public static readonly double ReadyDeltaMax = 5.0;
    /// <summary>The digits for the ready state delta.</summary>
    public static readonly int ReadyTempDeltaDigits = 1;
    /// <summary>The maximum allowed value for the heat sink temperature.</summary>
    public static readonly double HeatsinkTemperatureMax = 100.0;
    /// <summary>The digits for the heat sink temperature.</summary>
    public static readonly int HeatsinkTemperatureDigits = 1;
    /// <summary>The minimum allowed value for the manual override control value.</summary>
    public static readonly int ControlValueMin = -1048576;
    /// <summary>The maximum allowed value for the manual override control value.</summary>
    public static readonly int ControlValueMax = 1048576;
    /// <summary>The default digits used for temperature symbols.</summary>
    public static readonly int DefaultDigits = 1;

    /// <summary>The temperature set symbol name.</summary>
    public static readonly string TemperatureSet = "TemperatureSet";
    /// <summary>The temperature actual symbol name.</summary>
    public static readonly string TemperatureActual = "TemperatureActual";
    /// <summary>The temperature display symbol name.</summary>
    public static readonly string TemperatureDisplay = "TemperatureDisplay";
    /// <summary>The ready state delta symbol name.</summary>
    public static readonly string ReadyTempDelta = "ReadyTempDelta";
    /// <summary>The heat sink temperature symbol name.</summary>
    public static readonly string HeatsinkTemperature = "HeatsinkTemperature";
    /// <summary>The temperature state symbol name.</summary>
    public static readonly string TemperatureState = "TemperatureState";
    /// <summary>The control value symbol name.</summary>
    public static readonly string ControlValue = "ControlValue";
    /// <summary>The control frequency symbol name.</summary>
    public static readonly string ControlFrequency = "ControlFrequency";
    /// <summary>The manual control override symbol name.</summary>
    public static readonly string ManualOverride = "ManualOverride";
    /// <summary>The TEC Front Fan Control symbol name.</summary>
    public static readonly string TECFrontFanControl = "TECFrontFanControl";
    /// <summary>The TEC Rear Fan Control symbol name.</summary>
    public static readonly string TECRearFanControl = "TECRearFanControl";
    /// <summary>The Door Switch Sensor symbol name.</summary>
    public static readonly string DoorSwitchSensor = "DoorSwitchSensor";
  }
}
