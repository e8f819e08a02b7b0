using System;
using System.IO;
using Example;
using Xunit;

// The engine stand-in, like the engine, is one world per process: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test plays a new game on the one plugin that the host started.</summary>
    public abstract class GameTest
    {
        protected static readonly Host Host = Host.Start(Path.Combine(Path.GetTempPath(), "jojo-tests-" + Guid.NewGuid().ToString("N")));

        protected GameTest() => Host.NewGame();
    }
}
