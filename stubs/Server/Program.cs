// The start of the backend stand-in. It listens where JALVALIA_BASE_URI points, the address the
// app calls (default http://127.0.0.1:5080).
var url = Environment.GetEnvironmentVariable("JALVALIA_BASE_URI") ?? "http://127.0.0.1:5080";
var app = Jalvalia.Server.Backend.Create(url);
Console.WriteLine("Jalvalia backend stand-in listening on " + url);
app.Run();
