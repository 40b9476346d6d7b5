using System;
using UnityEngine;

// Starts the launcher for the user on the command line: [id] [name] [email] [nickname].
string Arg(int i, string fallback) => args.Length > i ? args[i] : fallback;
LauncherScene.SignIn(Arg(0, "42"), Arg(1, "Ada Lovelace"), Arg(2, "ada@school.example"), Arg(3, "ada"));
LauncherScene.Build();
Console.WriteLine("Launcher started. Commands: click|enter|exit PATH, key KEY, wait SECONDS, show, quit");
Player.Run(Console.In);
