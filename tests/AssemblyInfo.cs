using Xunit;

// The tests share the settings folder, the log file and DispatcherHelper.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
