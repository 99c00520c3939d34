// Stand-in for the Signiflow REST API server (the calls 005_Signiflow's SigniflowAPIWrapper makes).
// Start: dotnet run --project stubs/SigniflowServer -- --urls http://127.0.0.1:5081 --ApiKey <key> --UserEmail <email> --UserFirstName <first> --UserLastName <last>
SigniflowServer.SigniflowStandIn.Build(args).Run();
