using Xunit;

// Every test runs on the one platform singleton (Platform.Instance): one test at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]
