// The start: loads the game's scene on the engine stand-in, runs its loop for some seconds of game time and
// prints the HUD once a second. `dotnet run --project example -- 500` stores 500 as the best score first.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        GameScene.Setup();
        if (args.Length > 0) PlayerPrefs.SetInt("Score", int.Parse(args[0]));
        SceneManager.LoadScene(GameScene.Name);
        for (int second = 1; second <= 30; second++)
        {
            Host.Run(1);
            var hud = ArcadeController.manager.mainDisplay;
            string Text(string name) => hud.GetText(name).Replace("\n", " ");
            Console.WriteLine($"{second,2}s {ArcadeController.manager.gameLevel.name,-10} timer {Text("TimerTxt"),-5} | {Text("LifeTxt")} | {Text("CoinsTxt")} | exp {Text("ExpTxt")} | enemies {UnityEngine.Object.FindObjectsOfType<EnemyControl>().Length} | {Text("AlertTxt")}");
        }
    }
}
