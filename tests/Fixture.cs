using Xunit;

// The game keeps its state in statics (PlayerPrefs, the data container, the engine), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
