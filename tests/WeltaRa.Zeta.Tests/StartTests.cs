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
            Assert.Equal(1, Settings.AppOpenCount);

            new Phone();
            Assert.Equal(2, Settings.AppOpenCount);
        }
    }
}
