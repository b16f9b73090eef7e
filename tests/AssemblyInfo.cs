using Xunit;

// The stand-in engine is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
