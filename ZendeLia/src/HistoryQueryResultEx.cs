using System.Linq;
using ArchestrA;

namespace ZendeLia
{
    /// <summary>
    /// Methods to help categorize the data from the ArchestrA class
    /// </summary>
    public static class HistoryQueryResultEx
    {
        /// <summary>
        /// Determines if the data is reliable to the type of summary
        /// </summary>
        /// <param name="result">The ArchestrA data result</param>
        public static bool DataIsAcceptable(this HistoryQueryResult result)
        {
            // A raw reading counts only if its quality is Good and its value
            // is not NaN. A good-quality row with no number is still rejected.
            var quality = StaticMembers.OPCQualityToDataQuality((OPCQuality)result.OpcQuality);
            return quality == HistorianData.DataQuality.Good
                && !double.IsNaN(result.Value);
        }
    }
}
