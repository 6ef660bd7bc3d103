using System;
using System.Diagnostics;
using Xunit;

// One test at a time: under Mono, the container's loading of the assemblies beside it while other tests run
// at times crashes the test host ("Method has zero rva").
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace valvivex.lib.Tests
{
    public interface IScannedService { }
    public class ScannedService : IScannedService { }

    public interface IConfiguredService { }
    public class FirstConfiguredService : IConfiguredService { }
    public class SecondConfiguredService : IConfiguredService { }

    public interface IContainerAware { IValvivexContainer Container { get; } }
    public class ContainerAware : IContainerAware
    {
        public ContainerAware(IValvivexContainer container) { Container = container; }
        public IValvivexContainer Container { get; }
    }

    public interface IUnimplementedService { }

    public class RecordingResolver : IValvivexExceptionResolver
    {
        public static Exception Last;
        public static string LastMessage;

        public void FailException(Exception ex, string detailMessage, StackTrace sourceStack, string[] trackLines, object dlgOwner)
        {
            Last = ex;
            LastMessage = detailMessage;
        }
    }

    public class ContainerTests
    {
        [Fact]
        public void Resolve_FindsTheOnlyImplementationByScan()
        {
            Assert.IsType<ScannedService>(new ValvivexContainer().Resolve<IScannedService>());
        }

        [Fact]
        public void Resolve_TakesTheImplementationNamedInAppSettings()
        {
            // The scan alone would pick FirstConfiguredService (first by name).
            Assert.IsType<SecondConfiguredService>(new ValvivexContainer().Resolve<IConfiguredService>());
        }

        [Fact]
        public void Resolve_HandsItselfToAConstructorThatTakesTheContainer_AndSingletonKeepsOneInstance()
        {
            var container = new ValvivexContainer();
            Assert.Same(container, container.Resolve<IContainerAware>().Container);
            Assert.NotSame(container.Resolve<IScannedService>(), container.Resolve<IScannedService>());
            Assert.Same(container.Resolve<IScannedService>("singleton"), new ValvivexContainer().Resolve<IScannedService>("singleton"));
        }

        [Fact]
        public void Resolve_ThrowsWhenNothingImplementsTheService()
        {
            Assert.Throws<InvalidOperationException>(() => new ValvivexContainer().Resolve<IUnimplementedService>());
        }

        [Fact]
        public void FailException_HandsTheErrorToTheResolvedResolver()
        {
            var error = new ApplicationException("boom");
            ValvivexContainer.FailException(error, "ContainerTests", new StackTrace(true));
            Assert.Same(error, RecordingResolver.Last);
            Assert.Equal("ContainerTests", RecordingResolver.LastMessage);
        }
    }
}
