// One test at a time: the worklist tests set the test host's assembly resolvers aside for a moment, and the wait
// window runs its own message loop.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
