/*
 * Self-nesting tree node: Children holds child nodes, ParentNodeID refers upward by id, and an
 * optional User can be attached.
 */
using System.Collections.Generic;

namespace DataObjects.Web
{
    public class OrgChartNode : DataObjectBase
    {
        public int NodeType;
        public int NodeID;
        public int ParentNodeID;
        public int Left;
        public int Right;
        public string Label;
        public string Description;
        public User User;
        public List<OrgChartNode> Children;
    }
}
