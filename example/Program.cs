// The start program: builds the scene that the game's scripts look up, then runs one command a line from standard input
// (see README) until the input ends or the game quits.
using System;
using UnityEngine;

var game = new Game(Console.Out);
string line;
while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
    game.Run(line);
}
