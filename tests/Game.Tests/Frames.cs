using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts each test from a fresh engine with the player's scene table.</summary>
    public abstract class Frames : IDisposable
    {
        protected Frames()
        {
            Engine.Reset();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Engine.SceneBuilder = Player.Scenes.Build;
            Player.Program.Pace = 0.1f;
        }

        protected static void Run(float seconds) { Player.Program.Wait(seconds); }

        /// <summary>Runs frames until the condition holds; false if it still doesn't after that much game time.</summary>
        protected static bool RunUntil(Func<bool> condition, float seconds = 10f)
        {
            for (float t = 0f; t < seconds; t += Player.Program.Step)
            {
                if (condition())
                    return true;
                Player.Program.Wait(Player.Program.Step);
            }
            return condition();
        }

        public virtual void Dispose() { Engine.Reset(); }
    }
}
