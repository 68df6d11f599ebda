using Xunit;

// The agent is one per process (Singleton, CallbackDispatcher, RookLogger), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
