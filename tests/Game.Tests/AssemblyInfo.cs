// The tests share the engine stand-in's static state (player loop, singletons, prefs): run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
