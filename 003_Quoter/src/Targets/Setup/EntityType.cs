namespace Quoter.Targets.Setup
{
    /// <summary>
    /// Whether a row of the targets grid (TargetUserViewModel) stands for a user or a team.
    /// </summary>
    public enum EntityType
    {
        Users,
        Teams
    }
}
