/*
 * Keeps the primary and alternate flags on a contact list consistent. Giving a contact one role
 * clears that role from the others and removes the contact's other role. It then fills the
 * opposite role if that role is now empty.
 */
#nullable enable
using System.Collections.ObjectModel;
using System.Linq;

namespace Quoter.ClientView;

internal static class ContactSelectionHelper
{
    public static void SetPrimary(ObservableCollection<qtClientContact> contacts, qtClientContact contact)
    {
        if (contact == null || contacts == null) return;
        foreach (var c in contacts.Where(c => c.IsPrimary))
            c.IsPrimary = false;
        contact.IsPrimary = true;
        contact.IsAlternate = false;
        AutoSelectNewAlternate(contacts);
    }

    public static void SetAlternate(ObservableCollection<qtClientContact> contacts, qtClientContact contact)
    {
        if (contact == null || contacts == null) return;
        foreach (var c in contacts.Where(c => c.IsAlternate))
            c.IsAlternate = false;
        contact.IsAlternate = true;
        contact.IsPrimary = false;
        AutoSelectNewPrimary(contacts);
    }

    public static void AutoSelectNewPrimary(ObservableCollection<qtClientContact> contacts)
    {
        if (contacts == null || contacts.Count == 0) return;

        // A list with one entry always gets that entry as primary and not alternate.
        if (contacts.Count == 1)
            { contacts[0].IsPrimary = true; contacts[0].IsAlternate = false; return; }

        if (!contacts.Any(c => c.IsPrimary))
        {
            // The fallback is the first active contact that is not alternate; if there is none, no
            // contact is primary.
            var fallback = contacts.FirstOrDefault(c => c.IsActive && !c.IsAlternate);
            if (fallback != null)
                fallback.IsPrimary = true;
        }
    }

    public static void AutoSelectNewAlternate(ObservableCollection<qtClientContact> contacts)
    {
        // With fewer than two entries there is no second contact to act as alternate.
        if (contacts == null || contacts.Count < 2) return;

        if (!contacts.Any(c => c.IsAlternate))
        {
            var fallback = contacts.FirstOrDefault(c => c.IsActive && !c.IsPrimary);
            if (fallback != null)
                fallback.IsAlternate = true;
        }
    }
}
