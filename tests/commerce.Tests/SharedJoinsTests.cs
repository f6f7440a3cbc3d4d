using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using commerce.Controls;
using commerce.ViewModels;
using commerce.ViewModels.Sistema;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// Xamarin.Forms keeps one current application and one main loop, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace commerce.Tests
{
    public class SharedJoinsTests
    {
        class Vm : Base
        {
            public List<string> Calls;
            internal override void OnAppearing() => Calls.Add("appearing");
            internal override void OnPopped(object sender, EventArgs e) => Calls.Add("popped");
            internal override bool? OnBackButtonPressed(object sender, EventArgs e) { Calls.Add("back"); return null; }
        }

        // Base's constructor reads a hidden string, so view models are made here without running it.
        static T NewVm<T>() => (T)RuntimeHelpers.GetUninitializedObject(typeof(T));

        [Fact]
        public void A_page_raises_its_view_models_hooks()
        {
            Forms.Init();
            var vm = NewVm<Vm>();
            vm.Calls = new List<string>();
            var page = new BaseTabbedPage { BindingContext = vm };
            var nav = new NavigationPage(new ContentPage());
            Assert.True(Forms.Run(async () =>
            {
                await nav.PushAsync(page);
                page.SendAppearing();
                Assert.False(page.SendBackButtonPressed());
                await nav.PopAsync();
            }, TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "appearing", "back", "popped" }, vm.Calls);

            // The alert's hook, once named IsAlert, keeps its page on the back button.
            Assert.True(new BaseTabbedPage { BindingContext = NewVm<Alerta>() }.SendBackButtonPressed());
        }
    }
}
