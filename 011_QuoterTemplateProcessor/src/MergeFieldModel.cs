/*
 * Plain data holder for a merge field's name, icon path and special type.
 */
using System.Windows;

namespace QuoterTemplateProcessor
{
    public class MergeFieldModel
    {
        public string Name { get; set; }
        public string IconPath { get; set; }
        public string SpecialType { get; set; }

    }
}
