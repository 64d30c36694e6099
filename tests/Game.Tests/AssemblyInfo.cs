using Xunit;

// The engine stand-in's loop, objects and singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
