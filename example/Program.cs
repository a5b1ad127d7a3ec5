using System;
using System.Linq;
using FlakerNET;

// Checks the authorization, posts a text, then prints the newest entries of the public stream.
// Usage: dotnet run --project example -- LOGIN PASSWORD TEXT
FlakerService service = new FlakerService(args[0], args[1]);

Status status = service.CheckAuthorization();
Console.WriteLine("Authorization: {0} {1}", status.Code, status.Text);

service.AddEntry(args[2]);

foreach (Entry entry in service.GetFlakosphere().Take(5)) {
    Console.WriteLine("{0} {1}: {2}", entry.DateTime, entry.User.Login, entry.Text);
}
