// Starts the game in the Splash scene and runs one step a line of standard input (see README.md).
using System;
using UnityEngine;

Game.Start();
Console.WriteLine(Game.Status());
string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    Console.WriteLine(Game.Step(line));
}
