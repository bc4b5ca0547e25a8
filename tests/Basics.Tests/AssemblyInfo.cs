using Xunit;

// The services keep their files at fixed places (database, licence, preferences, registry): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
