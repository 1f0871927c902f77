// The Rhino document stand-in is one static document, as in Rhino: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
