// Stand-in for the Telegram bot service's image endpoint (settings.json: Telegram.SendApiUrlImage).
// Takes the multipart POST of SendImages, saves each "file" part into received/, and prints its name and size and the caption's text.
var app = WebApplication.Create(args);
var folder = Directory.CreateDirectory("received").FullName;

app.MapPost("/api/images", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    foreach (var file in form.Files.GetFiles("file"))
    {
        var path = Path.Combine(folder, Path.GetFileName(file.FileName));
        await using (var stream = File.Create(path))
        {
            await file.CopyToAsync(stream);
        }
        Console.WriteLine($"{file.FileName}: {file.Length} bytes");
        if (path.EndsWith(".txt"))
        {
            Console.WriteLine(await File.ReadAllTextAsync(path));
        }
    }
    return Results.Ok();
});

app.Run("http://127.0.0.1:5080");
