/*
 * Two app-wide checks. The first starts the app, expects HomePage bound to a HomeViewModel, and
 * then builds a page for every view model registered in ViewFactory, collecting every failure. The
 * second opens a share link whose id is not a GUID and checks that the map still works afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using LayersDTO.Templating;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace LayersApp.Tests
{
    public class AppTests
    {
        [Fact]
        public void AppStartsOnTheHomePageAndEveryRegisteredPageBuildsFromItsViewModel()
        {
            TestPhone.Start();
            var home = Application.Current.MainPage;
            Assert.Equal("HomePage", home.GetType().Name);
            Assert.IsType<HomeViewModel>(home.BindingContext);

            // The view-model-to-page map is read from the private _pages field by reflection, so
            // renaming that field breaks this test.
            var pages = (Dictionary<Type, Type>)typeof(ViewFactory)
                .GetField("_pages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ViewFactory.Instance);
            var failed = new List<string>();
            // Pages are built inside Phone.MainQueue.Run. Each failure is caught and collected, so
            // one run reports every broken page rather than stopping at the first.
            Phone.MainQueue.Run(() =>
            {
                foreach (var (viewModelType, pageType) in pages)
                    try
                    {
                        // Each view model comes from the container, as it does in the app.
                        var viewModel = (BaseViewModel)CoreInit.Container.Resolve(viewModelType);
                        // As the app makes them: the layers page inside the tabs, a template page for a template.
                        if (viewModel is LayersViewModel layers)
                            CoreInit.LayersViewModelInstance = layers;
                        if (viewModel is BaseTemplateViewModel template)
                            template.Template = new TextTemplate { Records = new List<TemplateRecord>(), Layer = new Layer() };
                        var page = ViewFactory.Instance.CreatePage(viewModel);
                        Assert.IsType(pageType, page);
                    }
                    catch (Exception e)
                    {
                        // GetBaseException gives the innermost exception, which names the real
                        // cause when construction fails deep inside a page.
                        failed.Add(pageType.Name + ": " + e.GetBaseException());
                    }
            });
            // All the collected failures are joined into the assertion message.
            Assert.True(failed.Count == 0, string.Join("\n\n", failed));
        }

        [Fact]
        public void ALinkWithABadIdLeavesTheMapWorking()
        {
            var phone = DiscoverTests.Layers();
            // The id is not a GUID, so the link must end in the invalid id alert.
            phone.Do("link https://share.example/share/layer/not-a-guid");
            Assert.Contains("-- Alert \"invalid id\" --", phone.Screen);
            phone.Do("answer ok");
            // After the alert is answered, choosing a layer must still load it and show its
            // locations on the map.
            phone.Do("tap \"Use Historisch De Bilt\"");
            Assert.Equal("Historisch De Bilt", CoreInit.LayersViewModelInstance.MapControlModel.Layer?.Name);
            Assert.Contains("Item PoiFrame \"Dorpskerk", phone.Screen);
        }
    }
}
