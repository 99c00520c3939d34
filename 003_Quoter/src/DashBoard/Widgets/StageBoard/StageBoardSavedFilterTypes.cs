/*
 * String keys naming the kinds of saved stage-board filter. Each value is a fixed camelCase
 * literal. The paired From/To keys give the two ends of the created and expected-closure ranges.
 */
using Quoter.DashBoard.Widgets;

namespace Quoter.DashBoard.Widgets.StageBoard;

internal static class StageBoardSavedFilterTypes
{
    public const string MyQuotes = "myQuotes";
    public const string Team = "team";
    public const string Tag = "tag";
    public const string User = "user";
    public const string AttachedUser = "attachedUser";
    public const string CreatedFrom = "createdFrom";
    public const string CreatedTo = "createdTo";
    public const string ExpectedClosureFrom = "expectedClosureFrom";
    public const string ExpectedClosureTo = "expectedClosureTo";
    public const string ClosurePercent = "closurePercent";
}
