// Mono's WindowsFormsSynchronizationContext marshals every Send/Post of the process to the one thread
// that first created it. The bubble component's own UI thread is therefore started once, before any
// other window of the tests, and kept (with its component) until the last test has run. The tests that
// open windows run on that thread too: Mono's X driver hands the events of every window to whichever
// thread polls, so a second UI thread's windows raced with the bubble's loop, which then threw and hung.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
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

        /// <summary>
        /// Runs a test's steps on the bubble component's UI thread and waits for them; a failure is rethrown here.
        /// </summary>
        public void Run(Action steps)
        {
            ExceptionDispatchInfo failure = null;
            Ui.Field<SynchronizationContext>(Component, "_syncContext").Send(_ =>
            {
                try { steps(); }
                catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
            }, null);
            failure?.Throw();
        }
    }
}
