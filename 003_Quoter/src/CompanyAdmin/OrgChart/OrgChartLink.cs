using Telerik.Windows.Diagrams.Core;

namespace Quoter.CompanyAdmin.OrgChart
{
    /// <summary>
    /// A directed edge from parent Source to child Target. The untyped ILink setters discard their
    /// value, so the ends can be set only through the typed properties.
    /// </summary>
    public class OrgChartLink : ILink<OrgChartNodeBase>
    {
        public OrgChartNodeBase Source { get; set; }
        public OrgChartNodeBase Target { get; set; }

        object ILink.Source { get { return Source; } set { } }
        object ILink.Target {get { return Target; } set { } }
    }
}
