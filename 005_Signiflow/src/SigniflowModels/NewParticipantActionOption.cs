namespace Signiflow.SigniflowModels
{
    /// <summary>
    /// Values for NewParticipant.action (see the codes listed there).
    /// </summary>
    public static class NewParticipantActionOption
    {
        public const int Sign = 0;
    }
}
