// The stand-ins keep process-wide state (settings file, session, bus, registry keys): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
