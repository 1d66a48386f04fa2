// The Unity player's part: registers the two scenes, loads "Game" and hands standard input to
// the runner, which reads one command a line (see README).
using System;
using UnityEngine;

PlayerHost.RegisterScene("Game", () => new GameObject("Game").AddComponent<GameInstaller>());
PlayerHost.RegisterScene("LoadingScene", () => new GameObject("LoadingScene").AddComponent<LoadingScene>());
PlayerHost.LoadScene("Game");
PlayerHost.Run(Console.In);
