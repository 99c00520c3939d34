using System;
using System.Collections.Generic;
using System.Linq;
using Quoter.Extensions;
using Quoter.Integration;

namespace Quoter.QuoteView.ClientView
{
    public class ClientDropdownItem
    {
        // Raw row — available so consumers can read any field on Load.
        public FormattingDataRow DataRow { get; set; }

        public long   IdClient     { get; set; }
        public string CompanyName  { get; set; }
        public string ContactName  { get; set; }
        public string Phone        { get; set; }
        public string Email        { get; set; }
        public string AccountNumber{ get; set; }
        public bool   IsUnavailable{ get; set; }
        public bool   HasParent    { get; set; }
        public bool   IsArchived   { get; set; }

        // Present when the client's fidParentClient is non-null (> 0).
        public long? ParentClientId { get; set; }

        // Zero for top-level rows, incremented for each level below.
        public int    IndentLevel  { get; set; }

        public override string ToString() => CompanyName ?? string.Empty;

        public static ClientDropdownItem FromDataRow(FormattingDataRow row)
        {
            if (row == null) return null;

            // An unassigned or unreadable user column is compared as whatever SafeToInt32 yields.
            // The DBNull check below decides whether the row counts as unassigned.
            var assignedToCurrentUser = row["AssignedToUser"].SafeToInt32() == Global.APIClient.Session.User.UserID;
            // With no team in the session, the right side is null and the comparison is false, so
            // team assignment never grants access.
            var assignedToCurrentTeam = row["AssignedToTeam"].SafeToInt32() == Global.APIClient.Session.Team?.idTeam;
            var notAssignedToAnyone   = row["AssignedToUser"] == DBNull.Value && row["AssignedToTeam"] == DBNull.Value;
            // ManageClients overrides assignment entirely. Otherwise the row is flagged
            // unavailable but still listed when the see-but-not-quote setting let it through.
            var isAvailable           = Global.CurrentSecurity.ManageClients || assignedToCurrentUser || assignedToCurrentTeam || notAssignedToAnyone;
            // A parent id of 0 or below means no parent, so ParentClientId stays null and
            // HasParent stays false.
            var parentId              = row["fidParentClient"].SafeToLong();

            return new ClientDropdownItem
            {
                DataRow        = row,
                IdClient       = row["idClient"].SafeToLong(),
                CompanyName    = row["CompanyName"].SafeToString(),
                ContactName    = row["ContactName"].SafeToString(),
                Phone          = row["Phone"].SafeToString(),
                Email          = row["Email"].SafeToString(),
                AccountNumber  = row["AccountNumber"].SafeToString(),
                IsUnavailable  = !isAvailable,
                IsArchived     = RowIsArchived(row),
                HasParent      = parentId > 0,
                ParentClientId = parentId > 0 ? (long?)parentId : null
            };
        }

        // Deleted rows are always dropped from the picker.
        //
        // Guard on column presence so running against narrow rows
        // doesn't crash (just no filtering).
        private static bool IsDeleted(FormattingDataRow row)
            => row != null && row.Table?.Columns.Contains("Deleted") == true && row["Deleted"].SafeToBool();

        /// <summary>
        /// Missing the Archived column reads as not archived rather than failing.
        /// </summary>
        private static bool RowIsArchived(FormattingDataRow row)
            => row != null && row.Table?.Columns.Contains("Archived") == true && row["Archived"].SafeToBool();

        public static List<ClientDropdownItem> LoadHierarchical()
        {
            // An empty filter string is passed with CompanyName as the sort column. The final
            // order comes from SortHierarchically regardless.
            var rows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("clients", string.Empty, "CompanyName", false);
            if (rows == null || rows.Length == 0) return new();

            var seeAll    = Global.RuntimeSettings.SeeButNotQuoteUnassignedClients || Global.CurrentSecurity.ManageClients;
            var userId    = Global.APIClient.Session.User.UserID;
            var teamId    = Global.APIClient.Session.Team?.idTeam;

            // A row is kept when the see-but-not-quote setting is ON or the user can manage clients, or when it is
            // not assigned to anyone, assigned to me, or assigned to my team.
            //
            // Deleted rows always drop out, regardless of the setting or
            // assignment — nobody should be able to pick a deleted client.
            var items = rows
                .Where(r => !IsDeleted(r))
                .Where(r => seeAll
                    || (r["AssignedToUser"] == DBNull.Value && r["AssignedToTeam"] == DBNull.Value)
                    || r["AssignedToUser"].SafeToInt32() == userId
                    || r["AssignedToTeam"].SafeToInt32() == teamId)
                .Select(FromDataRow)
                .Where(i => i != null)
                .ToList();

            // Depth-first, name-sorted-per-level ordering. Each item's
            // IndentLevel is rewritten to 0 for top-level rows and parent + 1 for children —
            // computed here instead of inline so consumers can rely on it without repeating
            // the climb.
            return SortHierarchically(items);
        }

        private static List<ClientDropdownItem> SortHierarchically(List<ClientDropdownItem> items)
        {
            // Build a parent→children lookup using only the items we're actually showing
            // (hidden-by-security parents fall through as top-level).
            var visibleIds = new HashSet<long>(items.Select(i => i.IdClient));
            // Children group under a parent only when that parent survived the filters, so a child
            // whose parent was dropped is not lost. It becomes a root at depth 0 instead.
            var childrenOf = items
                .Where(i => i.ParentClientId.HasValue && visibleIds.Contains(i.ParentClientId.Value))
                .GroupBy(i => i.ParentClientId!.Value)
                .ToDictionary(g => g.Key, g => g.OrderBy(c => c.CompanyName, StringComparer.OrdinalIgnoreCase).ToList());
            // Roots are exactly the items absent from childrenOf, so every visible item lands in
            // one set. A cycle of visible items belongs to neither set and is never emitted.
            var roots = items
                .Where(i => !i.ParentClientId.HasValue || !visibleIds.Contains(i.ParentClientId.Value))
                .OrderBy(i => i.CompanyName, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // Capacity is items.Count because each visible item is emitted at most once.
            var result = new List<ClientDropdownItem>(items.Count);
            // Recursion depth equals nesting depth, and each level is already name-sorted. For
            // example, parent A with children C and B gives A(0), B(1), C(1).
            void Walk(ClientDropdownItem item, int depth)
            {
                item.IndentLevel = depth;
                // HasParent is reset from the walk, so an orphan promoted to root reads false even
                // though ParentClientId is still set.
                item.HasParent   = depth > 0;
                result.Add(item);
                if (childrenOf.TryGetValue(item.IdClient, out var kids))
                {
                    foreach (var kid in kids) Walk(kid, depth + 1);
                }
            }
            foreach (var root in roots) Walk(root, 0);

            return result;
        }

        public bool MatchesSearch(string text)
        {
            // Blank or whitespace-only search text matches everything, so clearing the box shows
            // the full list.
            if (string.IsNullOrWhiteSpace(text)) return true;
            return ContainsCI(CompanyName, text)
                || ContainsCI(AccountNumber, text)
                || ContainsCI(ContactName, text)
                || ContainsCI(Email, text);
        }

        /// <summary>
        /// Null or empty fields never match. The value is assumed non-null because MatchesSearch
        /// screens out blank text first.
        /// </summary>
        private static bool ContainsCI(string source, string value)
        {
            return !string.IsNullOrEmpty(source)
                && source.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
