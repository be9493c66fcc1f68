// Shared by every test project: the test classes of one assembly run one after another (Mono's runtime has crashed
// now and then with several of them running at once, and tests share the process environment, e.g. DALTEVO_ROOT).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
