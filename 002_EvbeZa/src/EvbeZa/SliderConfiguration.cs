using System.Windows.Controls;

namespace EvbeZa
{
    /// <summary>
    /// Plain value holder: the constructor stores every argument as given, with no range check, so
    /// Value may lie outside Minimum..Maximum.
    /// </summary>
    public struct SliderConfiguration
    {
        // strictly portion of instance of this structure
        double Value;
        // mandatory field
        double Minimum;
        double Maximum;
        // optional field
        double? DefaultValue;
        /// <summary>
        /// Null means no second default; both defaults are independent.
        /// </summary>
        double? DefaultValue2;
        double? SoftLowerLimit;
        /// <summary>
        /// Receives the softUpperLimit argument.
        /// </summary>
        double? SoftUpperLimit;
        // full constructor
        public SliderConfiguration(double value, double minValue, double maxValue, double? defaultValue=null, double? defaultValue2=null, double? softLowerLimit = null, double? softUpperLimit = null)
        {
            Value = value;
            Minimum = minValue;
            Maximum = maxValue;
            DefaultValue = defaultValue;
            DefaultValue2 = defaultValue2;
            SoftLowerLimit = softLowerLimit;
            SoftUpperLimit = softUpperLimit;
        }
    }
}
