/*
 * Gives view models the Xamarin.Forms navigation API by passing each INavigation call to the
 * navigation of the application's current main page. It also creates the IMicroService instance
 * that subclasses use for service calls. When there is no application or main page, push and
 * pop-to-root calls finish without doing anything, pops return a null page, and the stack
 * properties return null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Connectivity;
using WeltaRa.Zeta.Data;
using Xamarin.Forms;

namespace WeltaRa.Zeta.ViewModels
{
    public abstract class BaseNavigationViewModel : MvvmHelpers.BaseViewModel, INavigation
    {
        /// <summary>
        /// Each view model builds its own MicroService in the constructor, and subclasses call it
        /// for purchase and merge requests.
        /// </summary>
        protected readonly IMicroService _microService;

        protected BaseNavigationViewModel()
        {
            _microService = new MicroService();
        }

        #region INavigation

        /// <summary>
        /// This is read again on every access, so calls go to whatever page is the main page at
        /// that moment, not the one present when the view model was built.
        /// </summary>
        private INavigation _navigation => Application.Current?.MainPage?.Navigation;

        public void InsertPageBefore(Page page, Page before)
        {
            _navigation.InsertPageBefore(page, before);
        }

        public async Task<Page> PopAsync()
        {
            // With no navigation, the ?? supplies an already completed task that holds null, so
            // callers awaiting it get null instead of an exception.
            return await (_navigation?.PopAsync() ?? Task.FromResult<Page>(null));
        }

        public async Task<Page> PopAsync(bool animated)
        {
            return await (_navigation?.PopAsync(animated) ?? Task.FromResult<Page>(null));
        }

        public async Task<Page> PopModalAsync()
        {
            return await (_navigation?.PopModalAsync() ?? Task.FromResult<Page>(null));
        }

        public async Task<Page> PopModalAsync(bool animated)
        {
            return await (_navigation?.PopModalAsync(animated) ?? Task.FromResult<Page>(null));
        }

        public async Task PopToRootAsync()
        {
            // Without navigation the call does nothing and the returned task completes at once.
            if (_navigation != null)
                await _navigation.PopToRootAsync();
        }

        public async Task PopToRootAsync(bool animated)
        {
            if (_navigation != null)
                await _navigation.PopToRootAsync(animated);
        }

        public async Task PushAsync(Page page)
        {
            if (_navigation != null)
                await _navigation.PushAsync(page);
        }

        public async Task PushAsync(Page page, bool animated)
        {
            if (_navigation != null)
                await _navigation.PushAsync(page, animated);
        }

        public async Task PushModalAsync(Page page)
        {
            if (_navigation != null)
                await _navigation.PushModalAsync(page);
        }

        public async Task PushModalAsync(Page page, bool animated)
        {
            if (_navigation != null)
                await _navigation.PushModalAsync(page, animated);
        }

        public void RemovePage(Page page)
        {
            _navigation?.RemovePage(page);
        }

        public IReadOnlyList<Page> ModalStack => _navigation?.ModalStack;

        public IReadOnlyList<Page> NavigationStack => _navigation?.NavigationStack;

        #endregion

        #region ViewModel

        /// <summary>
        /// A page sets this the first time it appears so that its one-time setup is not repeated,
        /// as StartPage.OnAppearing does.
        /// </summary>
        public bool IsInitialized { get; set; } = false;

        #endregion
    }
}
