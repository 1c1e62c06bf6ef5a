using Xunit;

// Every test runs on the one platform singleton (Platform.Instance) and the one running game: one test at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]
