// Stand-in for the servers IxvoTor talks to, on https://127.0.0.1:443 (stubs/run starts it and points the app's hosts here):
// the reachability check (GET /), the institute web service (SOAP 1.2 getStudentData, rows from institutes.json),
// and the institutes' sites in wwwroot with their homework downloads and a fixed PDF for the report pages.
using System.Text.Json;
using System.Xml.Linq;

var app = WebApplication.CreateBuilder(args).Build();

app.MapGet("/", () => "OK");

app.MapPost("/AndroidService.asmx", async (HttpRequest request) =>
{
    var envelope = await XDocument.LoadAsync(request.Body, LoadOptions.None, default);
    string Field(string name) => envelope.Descendants().First(e => e.Name.LocalName == name).Value;
    var databases = JsonSerializer.Deserialize<Dictionary<string, JsonElement[]>>(File.ReadAllText("institutes.json"));
    if (!databases.TryGetValue(Field("strDb"), out var rows))
        return Results.StatusCode(500);
    var code = Field("strInput");
    var result = JsonSerializer.Serialize(rows.Where(row => row.GetProperty("Code").GetString() == code));
    XNamespace soap = "http://www.w3.org/2003/05/soap-envelope", service = "http://ws.contoso.example/";
    var answer = new XElement(soap + "Envelope", new XElement(soap + "Body",
        new XElement(service + "getStudentDataResponse", new XElement(service + "getStudentDataResult", result))));
    return Results.Content(answer.ToString(), "application/soap+xml; charset=utf-8");
});

app.Use(async (context, next) =>
{
    var path = context.Request.Path.Value;
    var page = Path.GetFileName(path).ToLowerInvariant();
    if (page == "download.ashx")
    {
        var file = Path.Combine("wwwroot", path.Split('/')[1], Path.GetFileName(context.Request.Query["file"].ToString()));
        if (File.Exists(file))
            await context.Response.SendFileAsync(file);
        else
            context.Response.StatusCode = 404;
    }
    else if (page == "parentappreportcalling.aspx" || page == "pafeereceipt.aspx")
    {
        context.Response.ContentType = "application/pdf";
        await context.Response.SendFileAsync("wwwroot/report.pdf");
    }
    else
        await next();
});

app.UseStaticFiles(new StaticFileOptions { ServeUnknownFileTypes = true, DefaultContentType = "text/html" });

app.Run();
