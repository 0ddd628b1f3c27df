// The model's settings (ModelSettings.Instance) and the game's random generator are process-wide,
// so test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
