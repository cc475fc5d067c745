using Xunit;

// The tests share process-wide state (environment variables, the registry, WinForms): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
