using Xunit;

// The tests share the settings store and the data folders of the support library.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
