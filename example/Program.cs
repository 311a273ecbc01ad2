/*
 * Builds the scene, then echoes and runs each input line until EOF.
 */
using System;

Example.Scene.Build();
Console.WriteLine("started");
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Example.Player.Execute(line);
}
