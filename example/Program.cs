using System;
using UnityEngine;

//Plays the game from standard input: each line is a number of frames (1/60 s each), then the buttons held and the axes
//set during them, e.g. "60 Horizontal=-1 Fire1". What shows on the screen and what the scripts log is printed.
GameScene.Build();
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length > 0 && int.TryParse(words[0], out int frames))
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(words[1..]);
        }
    }
}
