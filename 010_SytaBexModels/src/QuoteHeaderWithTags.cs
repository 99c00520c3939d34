/*
 * Adds tag and attached-user lists to a quote header; both stay null until assigned.
 */
using SytaBex.Models.Exceptions;
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class QuoteHeaderWithTags : QuoteHeader
    {
        public List<Tag> Tags { get; set; }
        public List<UserBasic> AttachedUsers { get; set; }
    }
}
