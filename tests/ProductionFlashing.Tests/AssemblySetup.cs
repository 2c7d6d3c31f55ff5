using Xunit;

// The forms, the pen list and the registry are shared by the whole program, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
