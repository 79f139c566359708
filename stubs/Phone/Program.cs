// Stands in for launching the app on a phone: a console program that starts the app and takes a
// user's commands from stdin, one a line, printing the screen after each.
// Usage: dotnet run --project stubs/Phone -- [--id phone1] [--data DIR] [--offline]
using System;
using PelmeLin.Phone;

string id = "phone1", data = null;
bool offline = false;
for (int i = 0; i < args.Length; i++)
    switch (args[i])
    {
        case "--id": id = args[++i]; break;
        case "--data": data = args[++i]; break;
        case "--offline": offline = true; break;
        default: Console.Error.WriteLine("usage: Phone [--id ID] [--data DIR] [--offline]"); return 2;
    }

using var phone = new Phone(id, data) { Log = Console.Error };
Console.WriteLine(phone.Start(connected: !offline) + Environment.NewLine);
string line;
while (!phone.Closed && (line = Console.ReadLine()) != null)
{
    if (string.IsNullOrWhiteSpace(line))
        continue;
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + line);
    Console.WriteLine(phone.Do(line) + Environment.NewLine); // a blank line ends each screen
}
return 0;
