using Xunit;

// The parts keep state in statics (privileges, stand-in hosts, ports, Windows Forms): the test
// classes run one after another so that none sees another's settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
