/*
 * Step-tagged chat message, plus argument shapes; email-lookup arguments default both names to
 * empty strings.
 */
namespace CloudiaModels
{
    public class StepMessage : ChatMessage
    {
        public string StepId { get; set; }
    }

    public class GetPromptArguments : SavePromptArguments
    { 
    }


    public class GetEmailAddressArguments
    {
        public string First_Name { get; set; } = "";
        public string Surname { get; set; } = "";
        public bool Manager { get; set; }
    }

}
