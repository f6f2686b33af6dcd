using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Lantavik.ZombieGame;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the game through the host, with its own player-prefs file and the printed lines
    /// captured. A test fails when the game logged an exception.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        protected readonly List<string> Lines = new List<string>();
        protected readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "zombie-prefs-" + Guid.NewGuid().ToString("N") + ".json");
        protected GameHost Host;

        protected HostTest()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS", PrefsPath);
            Engine.Output = Lines.Add;
        }

        /// <summary>
        /// A fresh start of the program at a scene (the same prefs file survives restarts).
        /// </summary>
        protected GameHost Start(string scene = "Boot", int seed = 1)
        {
            Host = new GameHost(seed, scene);
            return Host;
        }

        protected void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                Host.Execute(command);
            }
        }

        protected string Get(string path) => GameHost.Describe(GameHost.Member(path, out _, out _));

        /// <summary>
        /// The lines printed by one show.
        /// </summary>
        protected string Show()
        {
            int from = Lines.Count;
            Host.Show();
            return string.Join("\n", Lines.Skip(from));
        }

        protected int Count(string line) => Lines.Count(l => l == line);

        public void Dispose()
        {
            int exceptions = Engine.exceptionCount;
            string log = string.Join("\n", Lines.Where(l => l.StartsWith("[exception]")));
            Engine.Output = Console.WriteLine;
            File.Delete(PrefsPath);
            Assert.True(exceptions == 0, "The game logged exceptions:\n" + log);
        }
    }

    /// <summary>
    /// A round reached through Boot and a main-menu door, and its board.
    /// </summary>
    public abstract class RoundTest : HostTest
    {
        protected static GamePlayStrategy Strategy => GameManager.instance.gameplayManager.strategy;

        protected static TileItem[] Tiles => Strategy.tileManager.tiles;

        protected static int Value(int tile) => Tiles[tile].currentPieceItem != null ? Tiles[tile].currentPieceItem.settings.value : 0;

        protected static int Pieces() => Enumerable.Range(0, 16).Count(t => Value(t) > 0);

        /// <summary>
        /// Boot, a door, then Play and a wait: a round of that door's mode.
        /// </summary>
        protected void Play(string door = "DoorNormal", string wait = "wait 3")
        {
            Start();
            Run("wait 3", "click " + door, "wait 4", "click Play", wait);
        }

        /// <summary>
        /// Clears the board and spawns these values (0: none) row by row through the tiles' own spawn.
        /// </summary>
        protected static void Lay(params int[] values)
        {
            for (int t = 0; t < 16; t++)
            {
                if (Tiles[t].currentPieceItem != null)
                {
                    Tiles[t].DestroyTilePieceItem();
                }
                if (t < values.Length && values[t] > 0)
                {
                    Tiles[t].SpawnTilePieceItem(GameManager.instance.gameConfig.GetTilePieceItemForValue(values[t]));
                }
            }
        }
    }
}
