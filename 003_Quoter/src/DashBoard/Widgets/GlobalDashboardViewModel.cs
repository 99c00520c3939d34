/*
 * Dashboard scope (own work or team) and the pipeline display modes.
 */
namespace Quoter.DashBoard.Widgets
{
    public enum ViewMode { Self = 0, Team }

    public enum PipelineViewMode { Turnover, GP, Leads, Approvals, Monthly }

}
