/*
 * Maps part type names to new product parts that carry their default fonts; an unrecognised name
 * yields null. CreateAllParts lazily yields a fresh instance of each known type every time it is
 * enumerated.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QuoterTemplateProcessor.ProductParts
{
    public static class ProductPartFactory
    {
        public static ProductPartBase CreatePart(string partType)
        {
            switch(partType)
            {
                case "TableRow":
                    return new ProductPartTableRow(true);
                case "LeftImageSimple":
                    return new ProductPartLeftImageSimple(true);
            }
            return null;
        }

        public static IEnumerable<ProductPartBase> CreateAllParts()
        {
            // These names must match the cases in CreatePart, otherwise null entries are yielded.
            string[] strTypes = {"TableRow", "LeftImageSimple"};
            foreach(var strType in strTypes)
            {
                yield return CreatePart(strType);
            }
        }
    }
}
