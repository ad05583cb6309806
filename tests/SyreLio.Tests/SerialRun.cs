using Xunit;

// The class factory, the application context and the working folder are process-wide: tests that
// set them must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
