using Xunit;

// One database and one service for all tests: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
