// Stands in for the GC vendor library's physical quantities (Brimerel.GCMS.Data.PhysicalQuantity): each keeps its
// value in one unit, converted from the unit it is made from.
using System.Runtime.Serialization;

namespace Brimerel.GCMS.Data.PhysicalQuantity
{
    [DataContract]
    public class Length
    {
        [DataMember] public double Millimeters { get; private set; }

        public static Length FromMillimeters(double value) { return new Length { Millimeters = value }; }
        public static Length FromMeters(double value) { return new Length { Millimeters = value * 1000 }; }
    }

    [DataContract]
    public class Pressure
    {
        [DataMember] public double KPA { get; private set; }

        public static Pressure FromKPA(double value) { return new Pressure { KPA = value }; }
        public static Pressure FromBar(double value) { return new Pressure { KPA = value * 100 }; }
        public static Pressure FromPSI(double value) { return new Pressure { KPA = value * 6.894757293168 }; }
    }

    [DataContract]
    public class Voltage
    {
        [DataMember] public double Volts { get; private set; }

        public static Voltage FromVolts(double value) { return new Voltage { Volts = value }; }
        public static Voltage FromMillivolts(double value) { return new Voltage { Volts = value / 1000 }; }
        public static Voltage FromKilovolts(double value) { return new Voltage { Volts = value * 1000 }; }
    }

    [DataContract]
    public class Temperature
    {
        [DataMember] public double Celsius { get; private set; }

        public static Temperature FromCelsius(double value) { return new Temperature { Celsius = value }; }
        public static Temperature FromFahrenheit(double value) { return new Temperature { Celsius = (value - 32) * 5 / 9 }; }
        public static Temperature FromKelvin(double value) { return new Temperature { Celsius = value - 273.15 }; }
    }

    /// <summary>A flow as the column dialog measures it.</summary>
    [DataContract]
    public class VolumeFlow
    {
        [DataMember] public double MLPerMin { get; private set; }
    }
}
