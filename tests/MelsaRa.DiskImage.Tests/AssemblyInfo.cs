// The engine's callbacks and abort flag, the resource managers' placeholder callback and SharedConfig are
// process-wide, as in the programs: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
