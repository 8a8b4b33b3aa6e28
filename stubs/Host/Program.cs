// The stand-in phone: starts the app and takes commands, one a line, printing the screen after each.
using System;
using Host;

Phone.Echo = true;
var phone = new Phone();
Console.WriteLine(phone.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        if (!phone.Do(line))
            break;
    }
    catch (Exception e)
    {
        Console.WriteLine($"error: {e.Message}");
    }
    Console.WriteLine(phone.Screen());
}
