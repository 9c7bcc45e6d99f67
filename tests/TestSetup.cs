using Xunit;

// The phone's screen, dispatcher, application and isolated store are one per process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
