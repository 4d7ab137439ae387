using Xunit;

// The game keeps static singletons: tests run one after another in one collection.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection { }
}
