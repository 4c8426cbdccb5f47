using Xunit;

// The editor's tests share the machine's two cores; run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
