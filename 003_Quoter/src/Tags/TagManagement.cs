/*
 * Adds or removes one tag on a quote or client: whether a tag with the same Id is already in the
 * given collection decides which API call is made, and the collection is updated only after that
 * call returns. Any exception becomes a "Tag Error" notification naming the attempted action, with
 * RemoveAfter(10) applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quoter.Tags;

public class TagManagement
{
    public async Task ToggleTagForQuote(int quoteId, string quoteNumber, TagViewModel tag, ICollection<TagViewModel> tagCollection)
    {
        // A quote Id of 0 is refused with a notification before any API call, and the collection
        // is left untouched.
        if (quoteId == 0)
        {
            Global.Session.AddNotification(new NotificationMessage("Tag Unavailable", "Unable to tag/untag a new quote or quote version, please save the quote first")).RemoveAfter(10);
            return;
        }

        // Set before each API call so the catch message can say which action failed.
        string tryingTo = string.Empty;

        try
        {
            if (tagCollection.Any(t => t.Id == tag.Id))
            {
                tryingTo = "remove tag from";
                await Global.APIClient.Tags.RemoveTagFromQuote(tag.Id, quoteId);

                // Matching is by Id, not reference, so the stored instance is removed even when it
                // differs from the passed tag.
                tagCollection.Remove(tagCollection.First(t => t.Id == tag.Id));
            }
            else
            {
                tryingTo = "add tag to";
                await Global.APIClient.Tags.ApplyTagToQuote(tag.Id, quoteId);

                // Reached only if the API call did not throw, so a failure leaves the collection
                // unchanged.
                tagCollection.Add(tag);
            }
        }
        catch (Exception)
        {
            Global.Session.AddNotification(new NotificationMessage("Tag Error", $"Unable to {tryingTo} {quoteNumber}")).RemoveAfter(10);
        }
    }

    /// <summary>
    /// Unlike the quote version, a client Id of 0 is not checked and goes straight to the API.
    /// </summary>
    public async Task ToggleTagForClient(int clientId, string clientName, TagViewModel tag, ICollection<TagViewModel> tagCollection)
    {
        string tryingTo = string.Empty;
        try
        {
            if (tagCollection.Any(t => t.Id == tag.Id))
            {
                tryingTo = "remove tag from";
                await Global.APIClient.Tags.RemoveTagFromClient(tag.Id, clientId);

                tagCollection.Remove(tagCollection.First(t => t.Id == tag.Id));
            }
            else
            {
                tryingTo = "add tag to";
                await Global.APIClient.Tags.ApplyTagToClient(tag.Id, clientId);

                tagCollection.Add(tag);
            }
        }
        catch (Exception)
        {
            Global.Session.AddNotification(new NotificationMessage("Tag Error", $"Unable to {tryingTo} {clientName}")).RemoveAfter(10);
        }
    }
}
