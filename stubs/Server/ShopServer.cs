// Stands in for the shop's web server: routes each <Name>.aspx request (any host or folder) to the shop and writes its JSON answer.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace PelmeLin.Server;

public static class ShopServer
{
    static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // Settings (command line or configuration): --urls, --datafile FILE, --ftproot DIR, --ftpserver host:port.
    public static WebApplication Build(string[] args, string dataFile = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var config = builder.Configuration;
        var file = dataFile ?? config["datafile"] ?? Path.Combine(AppContext.BaseDirectory, "catalog.json");
        var shop = new Shop(Catalog.Load(file), config["ftproot"], config["ftpserver"]);

        var app = builder.Build();
        app.Run(async context =>
        {
            var name = context.Request.Path.Value.Split('/').Last();
            List<object> answer = null;
            if (name.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
                answer = shop.Answer(name[..^5], key => context.Request.Query[key].ToString());

            if (answer == null)
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonSerializer.Serialize(answer, JsonOut));
        });
        return app;
    }
}
