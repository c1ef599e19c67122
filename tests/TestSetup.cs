// The game keeps its managers in static singletons and the engine stand-in runs one world: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
