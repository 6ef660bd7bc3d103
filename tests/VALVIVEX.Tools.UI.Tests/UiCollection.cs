// Mono's WindowsFormsSynchronizationContext marshals every Send/Post of the process to the one thread
// that first created it. The bubble component's own UI thread is therefore started once, before any
// other window of the tests, and kept (with its component) until the last test has run.
using System;
using VALVIVEX.Tools.UI.Bubble;
using Xunit;

namespace VALVIVEX.Tools.UI.Tests
{
    [CollectionDefinition("UI")]
    public class UiCollection : ICollectionFixture<BubbleFixture>
    {
    }

    public class BubbleFixture : IDisposable
    {
        public BubbleComponent Component { get; } = new BubbleComponent();

        public IBubbleComponent Com => Component;

        public BubbleFixture()
        {
            Com.AutoShowExceptions = false;
            Component.Initialize();
        }

        public void Dispose() => Component.Dispose();
    }
}
