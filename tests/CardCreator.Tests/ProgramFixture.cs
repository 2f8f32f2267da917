using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CardCreator.Tests
{
    /// <summary>
    /// Starts the program once per test run as the Player does: a temporary persistent data
    /// folder, the Bootstrap object, and frames run as the code needs them.
    /// </summary>
    public class ProgramFixture
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "CardCreatorTests-" + Guid.NewGuid().ToString("N"));

        public ProgramFixture()
        {
            Directory.CreateDirectory(Root);
            EngineLoop.SetPersistentDataPath(Path.Combine(Root, "persistent"));
            new GameObject("Bootstrap").AddComponent<Bootstrap>();
            Frames(1);
        }

        /// <summary>
        /// Runs frames of the given length, as slow frames would be.
        /// </summary>
        public static void Frames(int count = 1, float seconds = 0.1f)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.RunFrame(seconds);
            }
        }

        /// <summary>
        /// A new empty folder under the run's temporary root.
        /// </summary>
        public static string NewFolder(string name)
        {
            string path = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
