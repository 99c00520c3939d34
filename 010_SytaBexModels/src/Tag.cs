/*
 * Describes a tag with a name, colour and sort order, plus an optional owner.
 */
using SytaBex.Models.Exceptions;

namespace SytaBex.Models
{
    public class Tag
    {
        public int idTag { get; set; }
        public int? fidUser { get; set; }
        /// <summary>
        /// Private is computed: it is true exactly when fidUser has a value, so setting fidUser to
        /// null makes Private false.
        /// </summary>
        public bool Private
        {
            get
            {
                return this.fidUser != null;
            }
        }
        public string Name { get; set; }
        public string Colour { get; set; }
        public int Sort { get; set; }
    }
}
