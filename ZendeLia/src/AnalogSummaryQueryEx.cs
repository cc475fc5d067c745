using System.Linq;
using ArchestrA;

namespace ZendeLia
{
    /// <summary>
    /// Methods to help categorize the data from the ArchestrA class
    /// </summary>
    public static class AnalogSummaryQueryEx
    {
        /// <summary>
        /// Determines if the data is reliable to the type of summary
        /// </summary>
        /// <param name="result">The ArchestrA data result</param>
        /// <param name="SummaryType">The type of information to request</param>
        public static bool DataIsAcceptable(this AnalogSummaryQueryResult result, SummaryType SummaryType)
        {
            // The raw OPC quality code is mapped to the historian's own quality scale, so that
            // only Good readings pass.
            var quality = StaticMembers.OPCQualityToDataQuality((OPCQuality)result.OpcQuality);
            bool retval = quality == HistorianData.DataQuality.Good;
            switch (SummaryType)
            {
                // Quality alone is not enough. Each summary kind also needs its own figures to be
                // real numbers, because NaN means that figure is absent.
                case SummaryType.Avg:
                    retval &= !double.IsNaN(result.Average);
                    retval &= !double.IsNaN(result.Maximum);
                    break;
                case SummaryType.Max:
                    retval &= !double.IsNaN(result.Maximum);
                    break;
                case SummaryType.Min:
                    retval &= !double.IsNaN(result.Minimum);
                    break;
                case SummaryType.Count:
                    retval &= !double.IsNaN(result.ValueCount);
                    break;
                // Any other summary kind is rejected, even when the quality is good.
                default:
                    retval = false;
                    break;
            }
            return retval;
        }
    }
}
