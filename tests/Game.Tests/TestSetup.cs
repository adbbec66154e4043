using Xunit;

// The engine stand-in keeps one scene and one frame loop, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
