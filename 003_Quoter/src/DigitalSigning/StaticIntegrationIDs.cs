/*
 * Fixed identifier strings for two digital-signing integrations, held as compile-time constants.
 */
namespace Quoter.DigitalSigning
{
    static class StaticIntegrationIDs
    {
        internal const string DocuSignIntegrationId = "41655ebe-12de-4230-af18-5844152d3a13";
        internal const string SigniflowIntegrationId = "DB7BE4BC-0945-4A42-9327-1F57A3B1C654";
    }
}
