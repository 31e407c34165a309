// The host's part: registers the scene's builder, loads it and runs the player loop in real time
// until Application.Quit.
using UnityEngine;

TempleScene.Register();
PlayerLoop.Run(TempleScene.Name);
