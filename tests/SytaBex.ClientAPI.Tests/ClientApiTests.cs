/*
 * End-to-end tests of the SytaBex client API against one running server shared through
 * ServerFixture. Tests seed rows straight into server.Store, then call repositories through a
 * client from server.LoggedIn() or server.NewClient(). They check results through the API or by
 * reading the store back. Because the store is shared, data written by one test stays visible to
 * later ones, so most checks look for a particular id rather than counting rows. A test that
 * changes company settings puts them back in a finally block.
 */
using System.Net;
using System.Text;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using SytaBex.ClientAPI.Caches;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Logging;
using SytaBex.ClientAPI.Repositories;
using SytaBex.ClientAPI.Services;
using SytaBex.ClientAPI.Utility;
using SytaBex.Models;
using SytaBex.Models.DocumentSigning;
using SytaBex.Models.News;
using SytaBex.Models.Plugins;
using SytaBex.Models.Reports;
using SytaBex.Models.Targets;
using SytaBex.Models.Zapier;
using static SytaBex.ClientAPI.Repositories.QuotesRespository;
using ModelClient = SytaBex.Models.Client;

namespace SytaBex.ClientAPI.Tests;

/// <summary>
/// Every test class in the "server" xUnit collection shares one ServerFixture instance, and xUnit
/// runs the tests of one collection one at a time.
/// </summary>
[Collection("server")]
public class ClientApiTests(ServerFixture server)
{
    [Fact]
    public async Task Login_RefusesWrongPassword_RefreshesChangesPasswordAndLogsOut()
    {
        // The user is added straight to the store. NewClient gives a client that is not yet logged
        // in, together with the service provider paired with it.
        server.Store.AddUser("bob@example.com", "old-pw", "Bob", "Ray");
        var (client, services) = server.NewClient();
        // A wrong password throws LoginCredentialsException instead of returning a failed result.
        await Assert.ThrowsAsync<LoginCredentialsException>(() => client.LoginService.Login(new UserLogin { UserName = "bob@example.com", Password = "nope" }));

        await client.LoginService.Login(new UserLogin { UserName = "bob@example.com", Password = "old-pw" });
        Assert.Equal(("Bob", "Stand-in company"), (client.Session.User.FirstName, client.Session.Company.CompanyName));
        var first = client.WebService.CurrentAccessToken;
        // Refresh must put a new access token on the same client.
        await client.LoginService.Refresh();
        Assert.NotEqual(first, client.WebService.CurrentAccessToken);

        // AccountService is taken from the provider paired with this client. The final login with
        // the new password shows that the change was stored.
        await services.GetRequiredService<AccountService>().ChangePassword(new PasswordChange { OldPassword = "old-pw", NewPassword = "new-pw" });
        await client.LoginService.Logout();
        // After logout the session user is cleared, and the next call is refused with
        // UnauthorizedException.
        Assert.Null(client.Session.User);
        await Assert.ThrowsAsync<UnauthorizedException>(() => client.Users.GetCurrentUser());
        await client.LoginService.Login(new UserLogin { UserName = "bob@example.com", Password = "new-pw" });
    }

    [Fact]
    public async Task Quotes_StageStatusArchiveDeleteAndFilters()
    {
        // The quote is seeded in the store, but the stage is created through the API, so its id
        // comes from the server.
        var api = await server.LoggedIn();
        var me = api.Session.User.UserID;
        var quote = server.Store.AddQuote(new Quote { QuoteNumber = "Q-100", fidUser = me, ClientName = "Acme" });
        var stage = await api.Stages.Create(new Stage { Name = "Proposal", Sort = 1 });

        Assert.Equal("Q-100", (await api.Quotes.Get(quote.idQuote)).QuoteNumber);
        // MoveToStage and QuoteStages address the quote by its number, not its id. GetFull then
        // shows the same quote-stage record that the move returned.
        var moved = await api.Quotes.MoveToStage("Q-100", stage.idStage);
        Assert.Equal("Proposal", (await api.Quotes.QuoteStages("Q-100")).Single().Stage.Name);
        Assert.Equal(moved.idQuoteStage, (await api.Quotes.GetFull(quote.idQuote)).Stage.idQuoteStage);
        Assert.Equal("Accepted", (await api.Quotes.SetStatus(quote.idQuote, new StatusChange { Status = QuoteStatusEnum.Accepted })).Status);
        Assert.Equal("PO-7", (await api.Quotes.SetReference(quote.idQuote, "PO-7")).Reference);

        // Archiving hides the quote from the not-archived list and shows it in the archived one.
        // RestoreFromArchive brings it back before the next checks.
        await api.Quotes.Archive(quote.idQuote);
        Assert.DoesNotContain((await api.Quotes.Get(ArchivalStatus.NotArchived)), q => q.idQuote == quote.idQuote);
        Assert.Contains((await api.Quotes.AllWithTags(ArchivalStatus.Archived)), q => q.idQuote == quote.idQuote);
        await api.Quotes.RestoreFromArchive(quote.idQuote);
        // The same id is passed twice, but only one quote comes back.
        Assert.Single(await api.Quotes.ByIds(new[] { quote.idQuote, quote.idQuote }));
        Assert.Contains(await api.Quotes.ChangedSince(DateTime.UtcNow.AddMinutes(-1)), q => q.idQuote == quote.idQuote);

        // Delete does not remove the row. The quote still appears when deleted quotes are asked
        // for by owner, and it drops out of the default filter.
        await api.Quotes.Delete(quote.idQuote);
        Assert.Contains(await api.Quotes.GetWithFilter(deletedStatus: true, userId: me), q => q.idQuote == quote.idQuote);
        Assert.DoesNotContain(await api.Quotes.GetWithFilter(), q => q.idQuote == quote.idQuote);
    }

    [Fact]
    public async Task Quotes_ReferenceKeepsItsCharacters_AndAnyListsArchivedQuotes()
    {
        var api = await server.LoggedIn();
        var quote = server.Store.AddQuote(new Quote { QuoteNumber = "Q-150", fidUser = api.Session.User.UserID });
        // '#', '&' and '+' all have meaning in URLs and form encoding, so the reference must come
        // back exactly as sent.
        Assert.Equal("PO #7 & 8+", (await api.Quotes.SetReference(quote.idQuote, "PO #7 & 8+")).Reference);
        await api.Quotes.Archive(quote.idQuote);
        // ArchivalStatus.Any lists archived quotes as well as live ones.
        Assert.Contains(await api.Quotes.GetWithFilter(archivalStatus: ArchivalStatus.Any), q => q.idQuote == quote.idQuote);
    }

    [Fact]
    public async Task Quotes_TeamFilterListsOnlyTheTeamMembersQuotes()
    {
        var api = await server.LoggedIn();
        var mate = server.Store.AddUser("mate@example.com", "x");
        // The team holds only the other user. The caller creates it but is not a member, so the
        // caller's own quote must not be listed.
        var team = await api.Teams.Create(new Team { TeamName = "North", Members = new() { new TeamMember { fidUser = mate.idUser } } });
        var theirs = server.Store.AddQuote(new Quote { QuoteNumber = "Q-600", fidUser = mate.idUser });
        var other = server.Store.AddQuote(new Quote { QuoteNumber = "Q-601", fidUser = api.Session.User.UserID });

        var listed = await api.Quotes.GetWithFilter(teamId: team.idTeam);
        Assert.Contains(listed, q => q.idQuote == theirs.idQuote);
        Assert.DoesNotContain(listed, q => q.idQuote == other.idQuote);
    }

    [Fact]
    public async Task Clients_WithContacts_CreateUpdatePageAndArchive()
    {
        var api = await server.LoggedIn();
        // CreateBulk returns the clients in input order, which the indexes into created rely on.
        var created = await api.Clients.CreateBulk(new[] { new ModelClient { ClientName = "Acme" }, new ModelClient { ClientName = "Beta" } });
        var acme = await api.Clients.Get(created[0].idClient);
        acme.Phone = "555";
        await api.Clients.Update(acme);
        Assert.Equal("555", (await api.Clients.Get(acme.idClient)).Phone);

        var contact = await api.Clients.CreateContact(acme.idClient, new ClientContact { ContactFirstName = "Cy", IsActive = true });
        // The inactive contact is hidden unless includeInactive is set, so Single sees only the
        // active contact made primary.
        await api.Clients.CreateContact(acme.idClient, new ClientContact { ContactFirstName = "Old", IsActive = false });
        await api.Clients.SetPrimaryContact(acme.idClient, contact.idClientContact);
        Assert.True((await api.Clients.GetContacts(acme.idClient)).Single().IsPrimary);
        Assert.Equal(2, (await api.Clients.GetContacts(acme.idClient, includeInactive: true)).Count());

        await api.Clients.Archive(created[1].idClient);
        // ToListAsync reads every page, so with one client per page the list still covers all live
        // clients. The archived client is left out.
        var live = await api.Clients.GetPaged(pageSize: 1).ToListAsync();
        Assert.Contains(live, c => c.idClient == acme.idClient);
        Assert.DoesNotContain(live, c => c.idClient == created[1].idClient);
        Assert.Contains(await api.Clients.Get(false, false, ClientListMode.Archived), c => c.idClient == created[1].idClient);
    }

    [Fact]
    public async Task Leads_CreateAssignCountAndReject()
    {
        var api = await server.LoggedIn();
        var me = api.Session.User.UserID;
        // A new lead has no one assigned, so it shows up among the unassigned leads.
        var lead = await api.Leads.Create(new Lead { ClientName = "Lead Co", Created = DateTime.UtcNow });
        Assert.Contains(await api.Leads.GetUnassigned(), l => l.idLead == lead.idLead);

        Assert.Equal(me, (await api.Leads.AssignTo(lead.idLead, me)).AssignedToUser.UserID);
        Assert.Contains(await api.Leads.GetForUser(me), l => l.idLead == lead.idLead);
        // GetCount must agree with the length of the full lead list.
        Assert.Equal((await api.Leads.Get()).Count(), await api.Leads.GetCount());

        // Delete takes a rejection reason. The lead stays readable by id with that reason, but
        // GetAll no longer lists it.
        await api.Leads.Delete(lead.idLead, new LeadRejection { RejectionReason = "Duplicate" });
        Assert.Equal("Duplicate", (await api.Leads.Get(lead.idLead)).RejectionReason);
        Assert.DoesNotContain(await api.Leads.GetAll(), l => l.idLead == lead.idLead);
    }

    [Fact]
    public async Task MemosAndAttachments_UploadDownloadAndDelete()
    {
        var api = await server.LoggedIn();
        // No other test in this class writes memos for client 42, so the memo list for it holds
        // only this memo until it is deleted.
        var memo = await api.Memos.Create(new Memo { fidClient = 42, Title = "Call" });
        memo.Notes = "Called back";
        await api.Memos.Update(memo);
        Assert.Equal("Called back", (await api.Memos.GetMemosForClient(42)).Single().Notes);

        var bytes = Encoding.UTF8.GetBytes("attachment body");
        long reported = 0;
        var attachment = await api.Attachments.Create(new Attachment { fidMemo = memo.idMemo, FileName = "a.txt", fidConfigForQuoteProduct = 9 });
        // The callback keeps the second argument it is given. After the upload, both that value
        // and the stored Length must equal the byte count.
        attachment = await api.Attachments.Upload(attachment.idAttachment, new MemoryStream(bytes), CancellationToken.None, (_, total, _) => reported = total);
        Assert.Equal((bytes.Length, (long?)bytes.Length), (reported, attachment.Length));
        using (var download = new StreamReader(await api.Attachments.Download(attachment.idAttachment)))
            Assert.Equal("attachment body", await download.ReadToEndAsync());
        Assert.Equal("a.txt", (await api.Attachments.Get(attachment.idAttachment)).FileName);
        // The attachment is found again through the fidConfigForQuoteProduct value 9 set when it
        // was created.
        Assert.Equal(attachment.idAttachment, (await api.Attachments.GetConfigWorkbookForProduct(9)).idAttachment);

        await api.Attachments.Delete(attachment.idAttachment);
        // Once the attachment is deleted, downloading it throws NotFoundException rather than
        // returning an empty stream.
        await Assert.ThrowsAsync<NotFoundException>(() => api.Attachments.Download(attachment.idAttachment));
        await api.Memos.Delete(memo.idMemo);
        Assert.Empty(await api.Memos.GetMemosForClient(42));
    }

    [Fact]
    public async Task MemosAndLeads_UpdateKeepsWhoCreatedThem()
    {
        var api = await server.LoggedIn();
        var me = api.Session.User.UserID;
        var memo = await api.Memos.Create(new Memo { fidClient = 43, Title = "Visit" });
        memo.Notes = "Booked";
        await api.Memos.Update(memo);
        // Update sends back the object returned by Create. fidCreatedBy must still be the caller
        // afterwards, and the lead below likewise keeps CreatedByUser.
        var saved = await api.Memos.Get(memo.idMemo);
        Assert.Equal(((int?)me, "Booked"), (saved.fidCreatedBy, saved.Notes));

        var lead = await api.Leads.Create(new Lead { ClientName = "Kept Co", Created = DateTime.UtcNow });
        lead.Phone = "555";
        await api.Leads.Update(lead);
        var stored = await api.Leads.Get(lead.idLead);
        Assert.Equal((me, "555"), (stored.CreatedByUser.UserID, stored.Phone));
    }

    [Fact]
    public async Task Dashboard_PipelineListsOpenQuotesWithContact_RemindersAreTheUsers()
    {
        var api = await server.LoggedIn();
        var me = api.Session.User.UserID;
        var client = (await api.Clients.CreateBulk(new[] { new ModelClient { ClientName = "Pipe Co" } }))[0];
        var contact = await api.Clients.CreateContact(client.idClient, new ClientContact { ContactFirstName = "Di", ContactLastName = "Ng", Phone = "021", IsActive = true });
        // Only the Active quote is linked to a contact, and the Accepted quote must stay out of
        // the pipeline.
        var open = server.Store.AddQuote(new Quote { QuoteNumber = "Q-400", fidUser = me, ClientName = "Pipe Co", Status = "Active", fidClientContact = contact.idClientContact });
        var won = server.Store.AddQuote(new Quote { QuoteNumber = "Q-401", fidUser = me, ClientName = "Pipe Co", Status = "Accepted" });

        var pipeline = await api.Quotes.Pipeline(DateTime.Today.AddDays(-7), DateTime.Today);
        var row = pipeline.Single(q => q.idQuote == open.idQuote);
        // The contact's first and last names are joined with a space into ContactName, and its
        // phone becomes ContactNumber.
        Assert.Equal(("Pipe Co", "Di Ng", "021"), (row.Client, row.ContactName, row.ContactNumber));
        Assert.DoesNotContain(pipeline, q => q.idQuote == won.idQuote);

        var reminder = await api.Memos.Create(new Memo { fidUser = me, MemoType = MemoType.Reminder, ReminderType = ReminderType.Call, Title = "Ring Di" });
        var note = await api.Memos.Create(new Memo { fidUser = me, MemoType = MemoType.Note, Title = "Met Di" });
        // Only memos of type Reminder are returned, so the Note is left out.
        var reminders = await api.Memos.GetAllRemindersForCurrentUser();
        Assert.Contains(reminders, m => m.idMemo == reminder.idMemo);
        Assert.DoesNotContain(reminders, m => m.idMemo == note.idMemo);

        // ReminderDone marks this reminder as finished, so the active list leaves it out along
        // with the note.
        var done = await api.Memos.Create(new Memo { fidUser = me, MemoType = MemoType.Reminder, Title = "Rang Di", ReminderDone = DateTime.Now });
        var active = await api.Memos.GetActiveRemindersForCurrentUser();
        Assert.Contains(active, m => m.idMemo == reminder.idMemo);
        Assert.DoesNotContain(active, m => m.idMemo == done.idMemo || m.idMemo == note.idMemo);
    }

    [Fact]
    public async Task Clients_MergeMovesQuotesAndContacts_HistoryAndLogosFollow()
    {
        var api = await server.LoggedIn();
        var created = await api.Clients.CreateBulk(new[] { new ModelClient { ClientName = "Keep", Logo = new byte[] { 1, 2 } }, new ModelClient { ClientName = "Gone" } });
        int keep = created[0].idClient, gone = created[1].idClient;
        // The quote links to the client to be merged away only through a Client object carrying
        // that client's id.
        server.Store.AddQuote(new Quote { QuoteNumber = "Q-500", ClientName = "Gone", Client = new ModelClient { idClient = gone } });
        await api.Clients.CreateContact(gone, new ClientContact { ContactFirstName = "Ed", IsActive = true });

        // 99999 names no client, so not all merges succeed, while the merge of the real client
        // still reports success.
        var result = await api.Clients.MergeClients(keep, new[] { gone, 99999 });
        Assert.Equal((false, true), (result.AllClientsMerged, result.Results.Single(r => r.idClient == gone).MergeSuccess));
        Assert.Equal("Ed", (await api.Clients.GetContacts(keep)).Single().ContactFirstName);
        Assert.Equal("Q-500", (await api.Clients.GetHistory(keep)).Single().QuoteNumber);
        // The merged-away client stays readable but is marked Deleted.
        Assert.True((await api.Clients.Get(gone)).Deleted);
        // Only the kept client has a logo, so asking for both clients gives a single entry.
        Assert.Equal(new byte[] { 1, 2 }, (await api.Clients.GetLogos(new[] { keep, gone }, CancellationToken.None)).Single().Value);
    }

    [Fact]
    public async Task Clients_ParentListsChildrenUntilRemoved()
    {
        var api = await server.LoggedIn();
        var created = await api.Clients.CreateBulk(new[] { new ModelClient { ClientName = "Group" }, new ModelClient { ClientName = "Branch" } });
        int group = created[0].idClient, branch = created[1].idClient;
        // The child comes first and the parent second, as ParentClientName on the branch shows.
        await api.Clients.SetParent(branch, group);
        Assert.Equal("Group", (await api.Clients.Get(branch)).ParentClientName);
        Assert.Equal(branch, (await api.Clients.GetChildren(group)).Single().idClient);

        // Removing the parent empties the group's child list and sets the branch's ParentClientId
        // back to null.
        await api.Clients.RemoveParent(branch);
        Assert.Empty(await api.Clients.GetChildren(group));
        Assert.Null((await api.Clients.Get(branch)).ParentClientId);
    }

    [Fact]
    public async Task Products_ListOneExpandedFlat_PricePartsMatchByPartOrItemCode()
    {
        var api = await server.LoggedIn();
        // Products are saved straight into the store, and ParentID makes the second product a
        // child of the first.
        var main = server.Store.Products.Save(new SytaBexServer.ProductRow { ProductName = "Router", PartNumber = "RT-1" });
        var child = server.Store.Products.Save(new SytaBexServer.ProductRow { ProductName = "Antenna", ItemCode = "AN-2", ParentID = main.idProduct, Mandatory = 1 });

        // GetProducts lists only top-level products and leaves Children null. The expanded call
        // nests the children, and the flattened call lists them alongside with their ParentID.
        var mains = await api.Products.GetProducts();
        Assert.Contains(mains, p => p.idProduct == main.idProduct && p.Children == null);
        Assert.DoesNotContain(mains, p => p.idProduct == child.idProduct);
        var antenna = (await api.Products.GetProductsExpanded()).Single(p => p.idProduct == main.idProduct).Children.Single();
        Assert.Equal(("Antenna", (sbyte?)1), (antenna.ProductName, antenna.Mandatory));
        Assert.Equal("Router", (await api.Products.GetProduct(main.idProduct)).ProductName);
        Assert.Contains(await api.Products.GetProductsFlattened(), p => p.idProduct == child.idProduct && p.ParentID == main.idProduct);

        var list = await api.PriceLists.Create(new PriceList { Name = "Parts" });
        // Update items find their product by PartNumber or ItemCode rather than by id. RT-1
        // matches the main product, where BasePrice 100 lands in CostPrice and OnceOff stays 150.
        // AN-2 matches the child product, which gets Monthly 9.
        await api.PriceLists.UpdatePrices(list.idPriceList, new[] { new PriceListUpdateItem { PartNumber = "RT-1", BasePrice = 100, OnceOff = 150 }, new PriceListUpdateItem { ItemCode = "AN-2", Monthly = 9 } });
        var prices = await api.PriceLists.GetPrices(list.idPriceList);
        Assert.Equal((100m, 150m), (prices.Single(p => p.fidProduct == main.idProduct).CostPrice, prices.Single(p => p.fidProduct == main.idProduct).OnceOff));
        Assert.Equal(9m, prices.Single(p => p.fidProduct == child.idProduct).Monthly);
    }

    [Fact]
    public async Task Quotes_XmlHistoryAndSignatureRequest()
    {
        var api = await server.LoggedIn();
        var quote = server.Store.AddQuote(new Quote { QuoteNumber = "Q-600", ClientName = "Sig Co" });
        // GetQuoteXml returns the quote as XML with ClientName as a child element of the root.
        Assert.Equal("Sig Co", XDocument.Parse(await api.Quotes.GetQuoteXml(quote.idQuote)).Root.Element("ClientName").Value);
        // History is seeded by quote id but read back by quote number. The story text is built
        // from the event type and the quote number.
        server.Store.QuoteHistory[quote.idQuote] = new() { new Event { EventType = EventTypeEnum.SavePDF, QuoteID = quote.idQuote, QuoteNumber = "Q-600" } };
        Assert.Equal("saved a PDF of quote Q-600", (await api.Quotes.GetHistory("Q-600")).Single().Story);

        var request = new ClientDocumentSignatureRequest { DocumentName = "Q-600.pdf", RequestType = SignatureRequestType.Send, Participants = new() { new SignatureParticipant { Email = "cy@example.com" } } };
        // With no active plugin handling DocumentSignatureRequest, the request is answered with
        // NotRegistered rather than failing.
        Assert.Equal(DocumentSignatureRequestResponseStatus.NotRegistered, (await api.Quotes.RequestDocumentSignature(quote.idQuote, request)).ResponseStatus);
        var signer = new PluginWithEvents { Identifier = "signer", Name = "Signer" };
        signer.AddEvents(PluginEventType.DocumentSignatureRequest);
        await api.Plugins.RegisterPlugin(signer);
        await api.Plugins.ActivatePlugin("signer");
        // Once a plugin with that event is registered and activated, the request succeeds and
        // names the plugin as IntegrationId. The store keeps the request under the plugin's
        // identifier.
        var sent = await api.Quotes.RequestDocumentSignature(quote.idQuote, request);
        Assert.Equal((true, "signer"), (sent.Success, sent.IntegrationId));
        Assert.Equal("cy@example.com", server.Store.SignatureRequests["signer"].Single().Participants.Single().Email);
    }

    [Fact]
    public async Task Areas_ListTheCompanysAreas()
    {
        var api = await server.LoggedIn();
        // The area is seeded directly into the store, so Get must read the company's areas from
        // there and keep their AreaType.
        lock (server.Store.Areas) server.Store.Areas.Add(new Area { AreaName = "North", AreaType = AreaType.Region });
        Assert.Equal(AreaType.Region, (await api.Areas.Get()).Single(a => a.AreaName == "North").AreaType);
    }

    [Fact]
    public async Task Tags_ApplyAndRemoveOnQuotesAndClients()
    {
        var api = await server.LoggedIn();
        var quote = server.Store.AddQuote(new Quote { QuoteNumber = "Q-200", fidUser = api.Session.User.UserID });
        // CreateBulk returns the tags in input order, so tags[0] is Hot and tags[1] is Cold.
        var tags = await api.Tags.CreateBulk(new[] { new Tag { Name = "Hot" }, new Tag { Name = "Cold" } });
        await api.Tags.ApplyTagToQuote(tags[0].idTag, quote.idQuote);
        // Client 5 is not created in this test, so tagging it works on the id alone.
        await api.Tags.ApplyTagToClient(tags[1].idTag, 5);
        Assert.Equal("Hot", (await api.Quotes.GetTags("Q-200")).Single().Name);
        Assert.Equal("Cold", (await api.Clients.GetTags(5)).Single().Name);

        await api.Tags.RemoveTagFromQuote(tags[0].idTag, quote.idQuote);
        // Deleting the tag outright, rather than removing it from the client, must still leave the
        // client with no tags.
        await api.Tags.Delete(tags[1].idTag);
        Assert.Empty(await api.Quotes.GetTags("Q-200"));
        Assert.Empty(await api.Clients.GetTags(5));
    }

    [Fact]
    public async Task Stages_BulkCreateUpdateAndDelete()
    {
        var api = await server.LoggedIn();
        var stages = await api.Stages.CreateBulk(new[] { new Stage { Name = "Won", Sort = 90 }, new Stage { Name = "Lead", Sort = 0 } });
        // Won is picked by name because other tests also add stages to the shared store.
        var won = (await api.Stages.Get()).Single(s => s.Name == "Won");
        won.Name = "Closed";
        await api.Stages.Update(won);
        Assert.Equal("Closed", (await api.Stages.Get(won.idStage)).Name);
        await api.Stages.Delete(won.idStage);
        Assert.DoesNotContain(await api.Stages.Get(), s => s.idStage == won.idStage);
    }

    [Fact]
    public async Task Stages_BulkCreateReturnsTheServersIds()
    {
        var api = await server.LoggedIn();
        // The ids CreateBulk returns must be the ones the server assigned, matching what Get
        // lists.
        var created = await api.Stages.CreateBulk(new[] { new Stage { Name = "Qualified", Sort = 5 } });
        Assert.Equal((await api.Stages.Get()).Single(s => s.Name == "Qualified").idStage, Assert.Single(created).idStage);
    }

    [Fact]
    public async Task UsersAndTeams_OwnTeamAndMemberRecordReachTheSession()
    {
        var api = await server.LoggedIn();
        var me = await api.Users.GetCurrentUser();
        Assert.Contains(await api.Users.GetUsers(), u => u.Email == ServerFixture.Email);
        Assert.Equal(me.idUser, (await api.Users.Get(me.idUser)).idUser);

        // The caller joins the new team as leader, and GetOwnTeam must then reflect the renamed
        // team.
        var team = await api.Teams.Create(new Team { TeamName = "Sales", Members = new() { new TeamMember { fidUser = me.idUser, IsLeader = true } } });
        team.TeamName = "Sales East";
        await api.Teams.Update(team);
        Assert.Equal("Sales East", (await api.Teams.GetOwnTeam()).TeamName);

        // A fresh login must bring the team and the member's leader flag into the session.
        var again = await server.LoggedIn();
        Assert.Equal((team.idTeam, true), (again.Session.Team.idTeam, again.Session.TeamMember.IsLeader));
    }

    [Fact]
    public async Task Login_AfterATeamMemberLogsOut_AUserWithoutATeamHasNoMemberRecord()
    {
        server.Store.AddUser("eve@example.com", "pw-e", "Eve", "Hart");
        server.Store.AddUser("dee@example.com", "pw-d", "Dee", "Moss");
        var (client, _) = server.NewClient();
        // The first user creates a team with themselves as a member, then logs in again so the
        // session loads it.
        await client.LoginService.Login(new UserLogin { UserName = "eve@example.com", Password = "pw-e" });
        await client.Teams.Create(new Team { TeamName = "West", Members = new() { new TeamMember { fidUser = client.Session.User.UserID } } });
        await client.LoginService.Logout();
        await client.LoginService.Login(new UserLogin { UserName = "eve@example.com", Password = "pw-e" });
        Assert.NotNull(client.Session.TeamMember);
        await client.LoginService.Logout();

        // The same client then logs in as a user with no team. Team and TeamMember must be null
        // rather than left over from the previous session.
        await client.LoginService.Login(new UserLogin { UserName = "dee@example.com", Password = "pw-d" });
        Assert.Null(client.Session.Team);
        Assert.Null(client.Session.TeamMember);
    }

    [Fact]
    public async Task Login_PremiumFollowsTheCompanysPremiumSeats()
    {
        // With MaxPremiumUsers unset the session is not premium, and two seats turn premium on.
        // The finally block resets the shared company for later tests.
        Assert.False((await server.LoggedIn()).Session.PremiumEnabled);
        server.Store.Company.MaxPremiumUsers = 2;
        try { Assert.True((await server.LoggedIn()).Session.PremiumEnabled); }
        finally { server.Store.Company.MaxPremiumUsers = null; }
    }

    [Fact]
    public async Task PriceLists_PricesCopiesAndAssignments()
    {
        var api = await server.LoggedIn();
        var me = api.Session.User.UserID;
        // A new price list that already carries an id is refused with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => api.PriceLists.Create(new PriceList { Name = "Bad", idPriceList = 3 }));

        var list = await api.PriceLists.Create(new PriceList { Name = "2026" });
        // This overload takes PriceListPrice rows keyed by fidProduct. GetPrices with an id list
        // then returns only product 2.
        await api.PriceLists.UpdatePrices(list.idPriceList, new[] { new PriceListPrice { fidProduct = 1, OnceOff = 10 }, new PriceListPrice { fidProduct = 2, OnceOff = 20 } });
        Assert.Equal(20m, (await api.PriceLists.GetPrices(list.idPriceList, new[] { 2 })).Single().OnceOff);

        // The second argument copies the prices of the first list, so the copy holds both
        // products.
        var copy = await api.PriceLists.Create(new PriceList { Name = "2027" }, list.idPriceList);
        Assert.Equal(2, (await api.PriceLists.GetPricesBulk(copy.idPriceList, new[] { 1, 2 })).Count());
        await api.PriceLists.AssignUsersToPriceList(copy.idPriceList, new[] { new PriceListUser { fidUser = me } });
        // The caller is assigned only to the copy, so that list's id is the one returned.
        Assert.Equal(new[] { copy.idPriceList }, await api.PriceLists.GetPriceListIDsForUser(me));
    }

    [Fact]
    public async Task Plugins_SettingsDataLogsAndTimers()
    {
        var api = await server.LoggedIn();
        await api.Plugins.RegisterPlugin(new PluginWithEvents { Identifier = "erp", Name = "ERP" });
        await api.Plugins.ActivatePlugin("erp");
        Assert.Contains(await api.Plugins.GetActivePlugins(), p => p.Identifier == "erp");

        // Settings are set locally and sent by SaveSettings. A second SettingsStorage must call
        // FetchSettings before it can read them.
        var settings = new SettingsStorage(api.Plugins, "erp");
        settings.SetSettingValue("Endpoint", "https://erp.local");
        // Retries is stored with the Cloud storage option and read back as an int.
        settings.SetSettingValue("Retries", 3, SettingsStorage.IntegrationSettingsStorage.Cloud);
        await settings.SaveSettings();
        var reread = new SettingsStorage(api.Plugins, "erp");
        await reread.FetchSettings();
        Assert.Equal(("https://erp.local", 3), (reread.GetSettingValue<string>("Endpoint"), reread.GetSettingValue<int>("Retries")));

        await api.Plugins.SavePluginData("erp", new[] { new DataItem { DataType = "order", Key = "A1", Data = "x" }, new DataItem { DataType = "order", Key = "B2" } });
        // KeyEquals picks out the A1 item. The delete by DataType then removes both items, so an
        // empty query finds nothing.
        Assert.Equal("x", (await api.Plugins.GetPluginData("erp", new DataQueryOptions { KeyEquals = "A1" })).Single().Data);
        await api.Plugins.DeletePluginDataMatchingQueryOptions("erp", new DataQueryOptions { DataType = "order" });
        Assert.Empty(await api.Plugins.GetPluginData("erp", new DataQueryOptions()));

        // The plugin's log level is set to Warning, and the logger takes it from GetLogLevel. So
        // the Information entry is dropped and only the Error entry reaches the server.
        await api.Plugins.SetLogLevel("erp", LogItem.LogTypeEnum.Warning);
        await using (var buffer = new PluginLoggingBuffer("erp", api.Plugins))
        {
            var logger = PluginLogger.CreateLoggerFor<ClientApiTests>(buffer, new PluginLoggerSettings { LogLevel = await api.Plugins.GetLogLevel("erp") });
            logger.Log(Microsoft.Extensions.Logging.LogLevel.Information, "skipped");
            logger.Log(Microsoft.Extensions.Logging.LogLevel.Error, "sync failed");
        }
        // The logs are read only after the buffer's DisposeAsync has run, which the test relies on
        // to deliver the entries.
        var logs = await api.Plugins.GetLogsPaged("erp", DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5)).ToListAsync();
        Assert.Equal("sync failed", logs.Single().Message);
        // Logging an error must put the plugin into ErrorState.
        Assert.True((await api.Plugins.GetPluginState("erp")).ErrorState);

        await api.Plugins.RegisterTimerEvent("erp", new RecurringTimerEvent { Name = "nightly sync", Cron = "0 0 * * *" });
        await api.Plugins.TriggerTimerEvent("erp", "nightly sync");
        // The store counts triggers per plugin and timer name, so a single trigger gives 1.
        Assert.Equal(1, server.Store.TimerTriggers[("erp", "nightly sync")]);
    }

    [Fact]
    public async Task Documents_TemplatesDownloadAndNotify()
    {
        var api = await server.LoggedIn();
        var quote = server.Store.AddQuote(new Quote { QuoteNumber = "Q-300", fidUser = api.Session.User.UserID });
        // The template is seeded with two placeholders. {QuoteNumber} takes the quote's number,
        // and {SigningParticipants} takes the count passed to the download, here 2.
        server.Store.Templates["Standard Quote"] = "Quote {QuoteNumber}, signers {SigningParticipants}";
        Assert.Contains("Standard Quote", await api.Documents.GetQuoteTemplates());
        using (var doc = new StreamReader(await api.Documents.DownloadQuoteDocument(quote.idQuote, "Standard Quote", 2, CancellationToken.None)))
            Assert.Equal("Quote Q-300, signers 2", await doc.ReadToEndAsync());
        // NotifyOfDocumentGeneration returns a count, and one is expected here for this single
        // quote and template.
        Assert.Equal(1, await api.Documents.NotifyOfDocumentGeneration(quote.idQuote, "Standard Quote"));
    }

    [Fact]
    public async Task Reports_CreateUpdateRunAndRequiredParameter()
    {
        var api = await server.LoggedIn();
        server.Store.AddQuote(new Quote { QuoteNumber = "Q-400", ClientName = "Zed" });
        var report = await api.Reports.Create(new ReportCreateRequest { Name = "By client", Query = "quotes" });
        // Adding @ClientName to the query gives the report one parameter, named without the '@'.
        await api.Reports.Update(report.Id.Value, new ReportUpdateRequest { Name = "By client", Query = "quotes @ClientName" });
        Assert.Equal("ClientName", (await api.Reports.Get()).Single(r => r.Id == report.Id).Parameters.Single().Name);

        var rows = await api.Reports.Run("By client", new Dictionary<string, string> { ["ClientName"] = "Zed" });
        Assert.Equal("Q-400", rows.Single()["QuoteNumber"]);
        // Running the report with null parameters leaves ClientName unset, which throws
        // BadRequestException.
        await Assert.ThrowsAsync<BadRequestException>(() => api.Reports.Run("By client", null));
    }

    [Fact]
    public async Task News_ShoutLikeAndComment()
    {
        var api = await server.LoggedIn();
        // Shout returns the new item's id, which is cast here to int for the later calls.
        var id = (int)await api.News.Shout(api.Session.User.UserID, "Record month!");
        await api.News.SetLike(id, true);
        var comment = await api.News.Comment(id, "Well done");
        // The page window spans an hour either side of now, so the new item must fall inside it.
        var item = (await api.News.GetPage(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1), 10)).Single(n => n.id == id);
        Assert.Equal(("Record month!", true, "Well done"), (item.content, item.liked_by_user, item.comments.Single().comment));
        // GetUsersWhoLike returns the likers' names as one string, here only the caller's name.
        Assert.Equal("Ann Lee", await api.News.GetUsersWhoLike(id));
        await api.News.DeleteComment(id, comment.id);
        // After DeleteComment, the item's comment list must also be empty in GetUpdates.
        Assert.Empty((await api.News.GetUpdates(DateTime.UtcNow.AddHours(-1), 10)).Single(n => n.id == id).comments);
    }

    [Fact]
    public async Task CurrenciesCustomFieldsTargetsWebhooksUsageAuditAndCompany()
    {
        var api = await server.LoggedIn();
        // The currency is updated and deleted through the id returned by Create, and read back by
        // its code.
        var eur = await api.Currencies.Create(new Currency { Code = "EUR", Rate = 1.1m });
        eur.Rate = 1.2m;
        await api.Currencies.Update(eur);
        Assert.Equal(1.2m, (await api.Currencies.Get("EUR")).Rate);
        await api.Currencies.Delete(eur.idCurrency);
        Assert.DoesNotContain(await api.Currencies.Get(), c => c.Code == "EUR");

        var field = await api.CustomFields.Create(new CustomField { Name = "PO" });
        Assert.Equal("N/A", (await api.CustomFields.UpdateDefault(field.idCustomField, "N/A")).Default);

        var schedule = await api.TargetSchedules.Create(new TargetSchedule { Name = "Monthly" });
        // BulkCreate must give each new target a server id, so idTargetUser is not 0.
        var bulk = await api.TargetSchedules.BulkCreate(new BulkCreate { UserTargets = new() { new Target { fidUser = 1, fidTargetSchedule = schedule.idTargetSchedule, Gold = 5 } } });
        Assert.NotEqual(0, bulk.UserTargets.Single().idTargetUser);
        Assert.Contains(await api.TargetSchedules.Get(), s => s.Name == "Monthly");

        var hook = await api.Webhooks.Subscribe(new RestHookSubscription { target_url = "https://hooks.local/1" });
        Assert.Equal("https://hooks.local/1", (await api.Webhooks.Get(hook.idWebhook)).URL);
        // Unsubscribe gets a fresh object carrying only the target URL, so the hook has to be
        // found by URL.
        await api.Webhooks.Unsubscribe(new RestHookSubscription { target_url = "https://hooks.local/1" });
        Assert.Empty(await api.Webhooks.Get());

        var usage = await api.AssistantUsage.AddOrUpdateUsage(new SytaBex.Models.AI.Usage { SessionID = "chat-1", TokensIn = 5 });
        // A second call with the same SessionID updates the existing usage row instead of adding
        // one, so the id stays the same. A usage with no SessionID is refused with
        // ModelValidationException.
        Assert.Equal(usage.idAIUsage, (await api.AssistantUsage.AddOrUpdateUsage(new SytaBex.Models.AI.Usage { SessionID = "chat-1", TokensIn = 9 })).idAIUsage);
        await Assert.ThrowsAsync<SytaBex.Models.Exceptions.ModelValidationException>(() => api.AssistantUsage.AddOrUpdateUsage(new SytaBex.Models.AI.Usage()));

        await api.AuditRepository.Create(new AuditLog { Description = "Exported prices" });
        // The audit entry is checked in the store itself, as the newest entry written.
        Assert.Equal("Exported prices", server.Store.Audit.All.Last().Description);

        var company = await api.Companies.Get();
        Assert.Equal(company.CompanyName, (await api.Companies.Get(company.UniqueID.Value)).CompanyName);
        // The store holds one company, which is listed once even with logos included.
        Assert.Single(await api.Companies.GetCompanies(CompanyRepository.CompanyListOptions.IncludeLogos));
    }

    [Fact]
    public async Task CacheOption_CachedServesEarlierCopy_NoneRefetches()
    {
        var api = await server.LoggedIn();
        var user = server.Store.AddUser("cache@example.com", "x", "Before");
        Assert.Equal("Before", (await api.Users.Get(user.idUser, CacheOption.Cached)).FirstName);
        // The test relies on user being the store's own object, so changing it changes what the
        // server returns. The Cached call still gives the earlier copy, while CacheOption.None
        // fetches again.
        user.FirstName = "After";
        Assert.Equal("Before", (await api.Users.Get(user.idUser, CacheOption.Cached)).FirstName);
        Assert.Equal("After", (await api.Users.Get(user.idUser, CacheOption.None)).FirstName);
    }

    [Fact]
    public async Task ErrorStatus_MapsToExceptionWithServerMessage()
    {
        var api = await server.LoggedIn();
        // A 404 becomes NotFoundException, which keeps the status code and the server's error
        // message from the response body.
        var ex = await Assert.ThrowsAsync<NotFoundException>(() => api.Quotes.Get(99999));
        Assert.Equal((HttpStatusCode.NotFound, "Quote not found"), (ex.StatusCode, await ex.GetResponseErrorMessageAsync()));
        // A client that never logged in gets UnauthorizedException rather than an empty result.
        var (anonymous, _) = server.NewClient();
        await Assert.ThrowsAsync<UnauthorizedException>(() => anonymous.Quotes.Get(1));
    }
}
