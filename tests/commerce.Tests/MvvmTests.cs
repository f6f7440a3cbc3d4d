using System.Threading.Tasks;
using commerce.Infrastructure.Mvvm;
using Xunit;

namespace commerce.Tests
{
    public class MvvmTests
    {
        class Vm : AsyncBindableBase
        {
            public int Calls;
            public readonly TaskCompletionSource<string> Load = new TaskCompletionSource<string>();
            public int Lazy => Property.Get(() => ++Calls);
            public string Slow => Property.Get(() => Load.Task);
            public void Reset() => Property.Invalidate(nameof(Lazy));
        }

        [Fact]
        public void A_lazy_property_is_computed_once_until_invalidated()
        {
            var vm = new Vm();
            string changed = null;
            vm.PropertyChanged += (s, e) => changed = e.PropertyName;

            Assert.Equal(1, vm.Lazy);
            Assert.Equal(1, vm.Lazy);
            vm.Reset();
            Assert.Equal(nameof(Vm.Lazy), changed);
            Assert.Equal(2, vm.Lazy);
        }

        [Fact]
        public async Task An_async_property_is_empty_until_loaded_and_then_announced()
        {
            var vm = new Vm();
            var announced = new TaskCompletionSource<string>();
            vm.PropertyChanged += (s, e) => announced.TrySetResult(e.PropertyName);

            Assert.Null(vm.Slow);
            vm.Load.SetResult("pronto");

            Assert.Equal(nameof(Vm.Slow), await announced.Task.WaitAsync(System.TimeSpan.FromSeconds(10)));
            Assert.Equal("pronto", vm.Slow);
        }
    }
}
