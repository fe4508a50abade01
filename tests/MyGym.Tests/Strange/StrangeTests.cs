using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Strange
{
    /// <summary>Contexts share the static first context, so these tests run apart from all others.</summary>
    [CollectionDefinition(nameof(StrangeTests), DisableParallelization = true)]
    public class StrangeCollection { }

    [Collection(nameof(StrangeTests))]
    public class StrangeTests
    {
        public interface IService { }
        public class ServiceA : IService { }
        public class ServiceB : IService { }
        public enum Slot { Second }

        public class Consumer
        {
            [Inject("first")] public IService First { get; set; }
            [Inject(Slot.Second)] private IService second;
            public IService Second => second;
        }

        public class Initialized
        {
            [Inject] public ServiceA Service { get; set; }
            [Inject] private ServiceB other;
            public bool DependenciesSetAtPostConstruct;
            public int PostConstructCalls;

            [PostConstruct]
            private void Init()
            {
                DependenciesSetAtPostConstruct = Service != null && other != null;
                PostConstructCalls++;
            }
        }

        public class Started : Signal<string> { }

        public class RetainingCommand : Command
        {
            public static RetainingCommand Held;
            public override void Execute() { Retain(); Held = this; }
        }

        public class FailingCommand : Command
        {
            public override void Execute() => Fail();
        }

        public class RecordingCommand : Command
        {
            public static readonly List<string> Seen = new List<string>();
            [Inject] public string Payload { get; set; }
            public override void Execute() => Seen.Add(Payload);
        }

        public class Root : ContextView { }

        private static MVCSContext NewContext()
        {
            var context = new MVCSContext(new GameObject().AddComponent<Root>(), ContextStartupFlags.MANUAL_MAPPING);
            context.Start();
            return context;
        }

        [Fact]
        public void SingletonIsMadeOnceOtherBindingsGiveNewInstances()
        {
            var binder = new InjectionBinder();
            binder.Bind<IService>().To<ServiceA>().ToSingleton();
            binder.Bind<ServiceB>();

            Assert.Same(binder.GetInstance<IService>(), binder.GetInstance<IService>());
            Assert.NotSame(binder.GetInstance<ServiceB>(), binder.GetInstance<ServiceB>());
        }

        [Fact]
        public void NamedBindingsAreInjectedByName()
        {
            var binder = new InjectionBinder();
            binder.Bind<IService>().To<ServiceA>().ToName("first");
            binder.Bind<IService>().To<ServiceB>().ToName(Slot.Second);

            var consumer = (Consumer)binder.injector.Inject(new Consumer());

            Assert.IsType<ServiceA>(consumer.First);
            Assert.IsType<ServiceB>(consumer.Second);
            Assert.Throws<InjectionException>(() => binder.GetInstance<IService>());
        }

        [Fact]
        public void PostConstructRunsOnceAfterInjection()
        {
            var binder = new InjectionBinder();
            binder.Bind<ServiceA>();
            binder.Bind<ServiceB>();
            binder.Bind<Initialized>().ToSingleton();

            var made = binder.GetInstance<Initialized>();

            Assert.Same(made, binder.GetInstance<Initialized>());
            Assert.True(made.DependenciesSetAtPostConstruct);
            Assert.Equal(1, made.PostConstructCalls);
        }

        [Fact]
        public void ChildContextSeesOnlyCrossContextBindingsOfTheFirst()
        {
            Context.firstContext = null;
            var app = NewContext();
            app.injectionBinder.Bind<IService>().To<ServiceA>().ToSingleton().CrossContext();
            app.injectionBinder.Bind<ServiceB>();
            var game = NewContext();

            Assert.Same(app.injectionBinder.GetInstance<IService>(), game.injectionBinder.GetInstance<IService>());
            Assert.Throws<InjectionException>(() => game.injectionBinder.GetInstance<ServiceB>());
            Object.DestroyImmediate(((Root)game.contextView).gameObject);
            Object.DestroyImmediate(((Root)app.contextView).gameObject);
        }

        [Fact]
        public void SequenceWaitsForRetainedCommandAndStopsOnFail()
        {
            Context.firstContext = null;
            var context = NewContext();
            RecordingCommand.Seen.Clear();
            context.commandBinder.Bind<Started>().To<RetainingCommand>().To<RecordingCommand>().InSequence();
            var started = context.injectionBinder.GetInstance<Started>();

            started.Dispatch("go");
            Assert.Empty(RecordingCommand.Seen);
            RetainingCommand.Held.Release();
            Assert.Equal(new[] { "go" }, RecordingCommand.Seen);

            context.commandBinder.Unbind<Started>();
            context.commandBinder.Bind<Started>().To<FailingCommand>().To<RecordingCommand>().InSequence();
            started.Dispatch("again");
            Assert.Equal(new[] { "go" }, RecordingCommand.Seen);
            Object.DestroyImmediate(((Root)context.contextView).gameObject);
        }
    }
}
