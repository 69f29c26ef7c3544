// Mono's type loader is not reliably thread-safe when many test classes first touch the same
// types at once (mono/mono#20369); one run here failed with a TypeInitializationException from
// MathNet's special functions. The whole suite takes seconds, so the classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
