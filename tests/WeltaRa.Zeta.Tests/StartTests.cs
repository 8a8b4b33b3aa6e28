/*
 * Checks the first screen after a start: a MasterDetailPage with the side menu and a StartPage
 * whose tabs are Select and then Result, plus the banner and the loaded interstitial. It also
 * checks that AppOpenCount grows by one with each new Phone.
 */
using Host;
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.Views;
using Xamarin.Forms;
using Xunit;

namespace WeltaRa.Zeta.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void StartShowsSideMenuWithStartPageTabsAndCountsEachStart()
        {
            var phone = new Phone();

            var main = Assert.IsAssignableFrom<MasterDetailPage>(phone.App.MainPage);
            Assert.IsType<MasterPage>(main.Master);
            var start = Assert.IsType<StartPage>(Assert.IsType<NavigationPage>(main.Detail).CurrentPage);
            Assert.IsType<SelectPage>(start.Children[0]);
            Assert.IsType<ResultPage>(start.Children[1]);
            // Each test starts from an empty data folder, so the first start counts 1.
            Assert.Equal(1, Settings.AppOpenCount);
            var screen = phone.Screen();
            // The asterisk marks the selected tab.
            Assert.Contains("Tabs: [1] Select* [2] Result", screen);
            Assert.Contains("Toolbar: [3] Add", screen);
            Assert.Contains("to add files for merging.", screen);
            Assert.Contains("<ic_send_white_24dp>", screen);
            Assert.Contains("[banner ca-app-pub-0000000000000000/0000000001]", screen);
            Assert.Contains("ad: interstitial ca-app-pub-0000000000000000/0000000000 loaded", Printed());

            // A second start in the same data folder counts 2, which shows the count is saved
            // between starts.
            new Phone();
            Assert.Equal(2, Settings.AppOpenCount);
        }
    }
}
