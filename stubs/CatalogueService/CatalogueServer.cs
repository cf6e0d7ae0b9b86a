// Stand-in for the online tubing catalogue service, used by FenneMex's
// DataService.LoadRALDEVANMaterialsAndTubing. The real service can't be had here; this one answers
// the two requests the import makes, on 127.0.0.1 at a given port, from a catalogue file: a root
// element holding <item sku="..."> elements in the shape the service returns them.
// "?sku=all" lists every SKU (<skus><sku>...</sku></skus>); "?sku=X" returns the item with that
// SKU; a missing SKU is 400, an unknown one 404. The path is not looked at.
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace CatalogueService;

public sealed class CatalogueServer : IDisposable
{
    private readonly List<XElement> items;
    private readonly HttpListener listener = new();

    public CatalogueServer(string cataloguePath, int port)
    {
        items = [.. XDocument.Load(cataloguePath).Root!.Elements("item")];
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Address = new Uri($"http://127.0.0.1:{port}/");
        _ = Task.Run(ServeAsync);
    }

    /// <summary>The scheme, host and port the server answers on.</summary>
    public Uri Address { get; }

    public void Dispose() => listener.Close();

    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }
            _ = Task.Run(() => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        string? sku = context.Request.QueryString["sku"];
        XElement? answer = string.IsNullOrEmpty(sku) ? null
            : sku == "all" ? new XElement("skus", items.Select(item => new XElement("sku", (string?)item.Attribute("sku"))))
            : items.FirstOrDefault(item => (string?)item.Attribute("sku") == sku);
        HttpListenerResponse response = context.Response;
        if (answer is null)
        {
            response.StatusCode = string.IsNullOrEmpty(sku) ? 400 : 404;
            response.Close();
            return;
        }
        byte[] body = Encoding.UTF8.GetBytes(answer.ToString());
        response.ContentType = "application/xml; charset=utf-8";
        response.Close(body, false);
    }
}
