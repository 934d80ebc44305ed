/*
 * Describes a random delay distribution (fixed, uniform, exponential, normal, standard normal,
 * infinite or immediate), samples values from it, and provides a drop-down property-grid editor
 * for it. Each public constructor accepts only the types that match its parameter count and passes
 * them to SetDistribution, which also creates the Random used by the Generate* helpers.
 * GenerateValue picks the sampler for the stored type, and GetParamName and GetParamNumber give
 * the labels and parameter counts a UI needs. An exponential distribution may carry a
 * RateLinearCombination text. That text replaces the type name in ToString and blocks the simple
 * editor when it is not a plain number.
 */
using System;
using System.Linq;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace PetriNetBase
{
    [Serializable]
    public class Distribution
    {
        public enum DistributionType { Fix, Uniform, Exponential, Normal, StdNormal, Infinite, Immediate };

        /// <summary>
        /// What these hold depends on the type: the value for Fix, minimum and maximum for Uniform,
        /// lambda for Exponential, and mean and standard deviation for Normal; any parameter a type
        /// doesn't use stays 0.
        /// </summary>
        private double param1, param2;
        private DistributionType type;
        private Random random;

        /// <summary>
        /// Free-text rate expression that matters only for Exponential; a non-blank value overrides
        /// ToString, and the editor treats non-numeric text as a custom rate function.
        /// </summary>
        public string RateLinearCombination { get; set; } = "";

        /// <summary>
        /// Copies the parameters and the rate text but gives the copy its own Random, so the copy
        /// and the original draw separate sequences.
        /// </summary>
        public Distribution Copy() => new Distribution() { param1 = param1, param2 = param2, type = type, random = new Random(), RateLinearCombination = RateLinearCombination };

        /// <summary>
        /// Used only by Copy, which sets every field itself; other callers must go through a typed
        /// constructor.
        /// </summary>
        private Distribution() { }

        public DistributionType Type => type;

        /// <summary>
        /// Index 0 gives the display name of the type, and 1 and 2 give parameter labels; any other
        /// pair falls through to null, e.g. (Fix, 2) or (StdNormal, 1).
        /// </summary>
        static public string GetParamName(DistributionType typ, int param)
        {
            switch (typ)
            {
                case DistributionType.Fix:
                    if (param == 0) return "Fix";
                    if (param == 1) return "value";
                    break;
                case DistributionType.Uniform:
                    if (param == 0) return "Uniform";
                    if (param == 1) return "minimum";
                    if (param == 2) return "maximum";
                    break;
                case DistributionType.Exponential:
                    if (param == 0) return "Exponential";
                    if (param == 1) return "lambda";
                    break;
                case DistributionType.Normal:
                    if (param == 0) return "Normal";
                    if (param == 1) return "expected value";
                    if (param == 2) return "sqrt(sigma^2)";
                    break;
                case DistributionType.StdNormal:
                    if (param == 0) return "Standard Normal";
                    break;
                case DistributionType.Infinite:
                    if (param == 0) return "Infinite [1..∞]";
                    break;
                case DistributionType.Immediate:
                    if (param == 0) return "Immediate";
                    break;
            }
            return null;
        }

        public string GetParamName(int param) => GetParamName(type, param);
        /// <summary>
        /// Gives the number of numeric parameters for the type; Immediate and any unnamed value
        /// reach the default case and give 0.
        /// </summary>
        static public int GetParamNumber(DistributionType typ)
        {
            switch (typ)
            {
                case DistributionType.Fix: return 1;
                case DistributionType.Uniform: return 2;
                case DistributionType.Exponential: return 1;
                case DistributionType.Normal: return 2;
                case DistributionType.StdNormal: return 0;
                case DistributionType.Infinite: return 0;
                default: return 0;
            }
        }

        /// <summary>
        /// Any index other than 1 or 2 returns 0 instead of throwing.
        /// </summary>
        public double GetParam(int param)
        {
            if (param == 1) return param1;
            if (param == 2) return param2;
            return 0;
        }

        /// <summary>
        /// Each public constructor takes only the types with that many parameters (none here:
        /// StdNormal, Infinite, Immediate) and throws ArgumentOutOfRangeException for any other
        /// type, e.g. Fix passed here.
        /// </summary>
        public Distribution(DistributionType type)
        {
            if (type == DistributionType.StdNormal || type == DistributionType.Infinite || type == DistributionType.Immediate)
                SetDistribution(type, 0, 0);
            else throw new ArgumentOutOfRangeException("The number of the parameters of distribution are not valid.");
        }

        public Distribution(DistributionType type, double param1)
        {
            if (type == DistributionType.Exponential || type == DistributionType.Fix)
                SetDistribution(type, param1, 0);
            else throw new ArgumentOutOfRangeException("The number of the parameters of distribution are not valid.");
        }

        public Distribution(DistributionType type, double param1, double param2)
        {
            if (type == DistributionType.Normal || type == DistributionType.Uniform)
                SetDistribution(type, param1, param2);
            else throw new ArgumentOutOfRangeException("The number of the parameters of distribution are not valid.");
        }

        private void SetDistribution(DistributionType type, double param1, double param2)
        {
            this.type = type;
            this.param1 = param1;
            this.param2 = param2;
            random = new Random();
        }

        /// <summary>
        /// Maps NextDouble's [0,1) onto [min, max): with min 2, max 6 and a draw of 0.25 the result
        /// is 2 + 4·0.25 = 3.
        /// </summary>
        private double GenerateUniformValue() => param1 + (param2 - param1) * random.NextDouble();

        /// <summary>
        /// Inverse-transform sampling with rate lambda = param1: a draw of 0.5 with lambda 2 gives
        /// -ln(0.5)/2 ≈ 0.347, and the mean is 1/lambda.
        /// </summary>
        private double GenerateExponentialValue() => -Math.Log(random.NextDouble()) / param1;

        /// <summary>
        /// Box–Muller transform: two uniform draws make one standard normal value, and the sine
        /// partner is discarded.
        /// </summary>
        private double GenerateStdNormalValue() => Math.Sqrt(-2 * Math.Log(random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());

        /// <summary>
        /// A uniform value in [0, int.MaxValue), used as a practically unbounded delay.
        /// </summary>
        private double GenerateInfiniteValue() => (random.NextDouble() * int.MaxValue);

        private double GenerateImmediateValue() => 0;

        /// <summary>
        /// Scales and shifts a standard normal draw: with mean 10, deviation 2 and a draw of 1.5
        /// the result is 10 + 1.5·2 = 13.
        /// </summary>
        private double GenerateNormalValue() => GenerateStdNormalValue() * param2 + param1;

        public double GenerateValue()
        {
            switch (type)
            {
                case DistributionType.Exponential: return GenerateExponentialValue();
                case DistributionType.Normal: return GenerateNormalValue();
                case DistributionType.StdNormal: return GenerateStdNormalValue();
                case DistributionType.Infinite: return GenerateInfiniteValue();
                case DistributionType.Immediate: return GenerateImmediateValue();
                case DistributionType.Uniform: return GenerateUniformValue();
                case DistributionType.Fix: return param1;
            }
            // Reached only if the type field holds a value outside the enum's named members.
            throw new Exception("Unknown distribution.");
        }

        public override string ToString()
        {
            // An exponential distribution with a rate expression shows the expression text;
            // otherwise the type's display name from GetParamName(type, 0) is shown.
            if (Type == DistributionType.Exponential && !(string.IsNullOrWhiteSpace(RateLinearCombination)))
                return RateLinearCombination;
            return this.GetParamName(0);
        }
    }

    public class DistributionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            => UITypeEditorEditStyle.DropDown;

        /// <summary>
        /// Opens the editor form on the current value and returns whatever the form holds when the
        /// drop-down closes; the cast throws if the value is not a Distribution.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService Wfes = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (value != null)
            {
                Distribution distr = (Distribution)value;
                // A rate text that parses as a number under invariant culture, such as "0.5",
                // still goes to the simple editor; for any other text the value is returned
                // unchanged after the message.
                if (distr.Type == Distribution.DistributionType.Exponential && !(string.IsNullOrWhiteSpace(distr.RateLinearCombination)))
                {
                    if (!double.TryParse(distr.RateLinearCombination, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out _))
                    {
                        MessageBox.Show("A custom exponential rate function is set. Use the advanced editor to modify it.", "Custom rate function", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return value;
                    }
                }
            }
            // Without the Windows Forms editor service no drop-down can be shown, so the value is
            // returned untouched.
            if (Wfes == null)
            {
                return value;
            }
            DistributionEditorForm DistributionControl = new DistributionEditorForm();
            if (value != null)
                DistributionControl.EditorValue = (Distribution)value;
            // The form gets the editor service before DropDownControl, which blocks until the
            // drop-down closes; only then is EditorValue read back.
            DistributionControl._wfes = Wfes;
            Wfes.DropDownControl(DistributionControl);
            value = DistributionControl.EditorValue;
            return value;
        }
    }
}
