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
        }

        protected static void Run(float seconds) { Player.Program.Wait(seconds); }

        public virtual void Dispose() { Engine.Reset(); }
    }
}
