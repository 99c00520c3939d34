/*
 * Prism event whose payload is the PipelineLeadViewModel of the lead removed from the pipeline.
 */
using Prism.Events;
using Quoter.DashBoard.Widgets;

namespace Quoter.Events
{
    public class PipelineLeadRemoved: PubSubEvent<PipelineLeadViewModel>
    {
        
    }
}
