// Stand-in for the online tubing catalogue service, used by FenneMex's
// DataService.LoadRALDEVANMaterialsAndTubing: runs CatalogueServer until Ctrl+C.
// dotnet run --project stubs/CatalogueService -- --port N --catalogue file.xml
using CatalogueService;

string? Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();

if (!int.TryParse(Option("--port"), out int port) || Option("--catalogue") is not string catalogue)
{
    Console.Error.WriteLine("usage: CatalogueService --port N --catalogue file.xml");
    return 1;
}

using CatalogueServer server = new(catalogue, port);
Console.WriteLine($"Serving {catalogue} at {server.Address}; Ctrl+C stops it.");
using ManualResetEventSlim stop = new();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
return 0;
