/*
 * Checks startup: Init leaves one kept GameController at 30 frames a second and no GameGenerator,
 * a second Init keeps the same controller, and GetData finds master data only by its exact type.
 */
using System.Linq;
using Circle.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests : Frames
    {
        [Fact]
        public void InitMakesOneKeptControllerAndIsReady()
        {
            Player.Program.Start();
            Run(0.1f);
            Assert.True(GameController.IsReady);
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Null(Object.FindObjectOfType<GameGenerator>());
            Assert.NotNull(GameController.Instance);

            // Reloading Init keeps the first controller instead of making another.
            var first = GameController.Instance;
            Engine.BuildScene("Init");
            Run(0.1f);
            Assert.Single(Object.FindObjectsOfType<GameController>());
            Assert.Same(first, GameController.Instance);
        }

        [Fact]
        public void MasterDataIsFoundByExactTypeOnly()
        {
            Assert.NotNull(GameMaster.GetData<PlayerData>());
            Assert.Null(GameMaster.GetData<ScriptableObject>());
        }
    }
}
