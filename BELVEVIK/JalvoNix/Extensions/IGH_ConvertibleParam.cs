/*
 * Declares an internal interface whose implementers expose a string sequence.
 */
using System.Collections.Generic;

namespace JalvoNix.Extensions
{
    internal interface IGH_ConvertibleParam
    {
        /// <summary>
        /// Getter only, so callers can read the sequence but not replace it.
        /// </summary>
        IEnumerable<string> ConvertsTo { get; }

    }
}
