using Xunit;

// The stand-in host is one process-wide state (objects, world, windows), as the native editor is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
