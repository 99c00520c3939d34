// Stand-in for the DocuSign eSignature REST API server (the calls 009_DocuSign makes).
// Start: dotnet run --project stubs/DocuSignServer -- --urls http://127.0.0.1:5082 --AccountId <id> --UserName <name> --UserEmail <email>
// then use http://127.0.0.1:5082/restapi as the API base path and http://127.0.0.1:5082 as the OAuth base path.
DocuSignServer.DocuSignStandIn.Build(args).Run();
