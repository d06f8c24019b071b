// Stand-in for Xamarin.Forms (see README): the application and its pages.
// Members marked "host" are what a phone's platform calls; the static events tell the host what the app asks of the phone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        Page mainPage;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        // host: the page to show has changed.
        public static event Action<Page> MainPageChanged;

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public Page MainPage
        {
            get { return mainPage; }
            set
            {
                mainPage = Adopt(value);
                MainPageChanged?.Invoke(value);
            }
        }

        // host: the app starts.
        public void SendStart() => OnStart();

        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// This stub never calls OnSleep or OnResume, while Xamarin.Forms calls them when the app
        /// goes to the background and comes back.
        /// </summary>
        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
    }

    public class Page : VisualElement, INavigation
    {
        // host: an alert the app shows (title, message, cancel button). It completes at once.
        public static event Action<string, string, string> AlertDisplayed;

        public string Title { get; set; }
        public Thickness Padding { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();

        public INavigation Navigation => this;

        public Task DisplayAlert(string title, string message, string cancel)
        {
            AlertDisplayed?.Invoke(title, message, cancel);
            return Task.CompletedTask;
        }

        // host: the page is shown.
        public void SendAppearing() => OnAppearing();

        protected virtual void OnAppearing()
        {
        }

        // Pushes onto the navigation page that holds this page, also from a tab or carousel child.
        Task INavigation.PushAsync(Page page)
        {
            Element holder = this;
            while (!(holder is NavigationPage))
                holder = holder?.Parent ?? throw new InvalidOperationException("PushAsync needs a NavigationPage");
            return ((NavigationPage)holder).PushAsync(page);
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get { return content; }
            set { content = Adopt(value); }
        }

        internal override IEnumerable<BindableObject> LogicalChildren => new[] { content };
    }

    public class NavigationPage : Page
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            stack.Add(Adopt(root));
        }

        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }
        public Page CurrentPage => stack.LastOrDefault();
        public int StackDepth => stack.Count;

        // Like a phone's animated push, this completes after the app's current work.
        public async Task PushAsync(Page page)
        {
            stack.Add(Adopt(page));
            await Task.Yield();
        }

        /// <summary>
        /// This stub pops even the last page, leaving CurrentPage null, where Xamarin.Forms keeps
        /// the root page in place.
        /// </summary>
        public async Task<Page> PopAsync()
        {
            var page = CurrentPage;
            stack.Remove(page);
            await Task.Yield();
            return page;
        }
    }

    public class MasterDetailPage : Page
    {
        Page master;
        Page detail;
        bool isPresented;

        public event EventHandler IsPresentedChanged;

        public MasterBehavior MasterBehavior { get; set; }

        public Page Master
        {
            get { return master; }
            set { master = Adopt(value); }
        }

        public Page Detail
        {
            get { return detail; }
            set { detail = Adopt(value); }
        }

        public bool IsPresented
        {
            get { return isPresented; }
            set
            {
                if (isPresented == value)
                    return;
                isPresented = value;
                IsPresentedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class MultiPage<T> : Page where T : Page
    {
        T currentPage;

        public MultiPage()
        {
            Children = new PageCollection(this);
        }

        public IList<T> Children { get; }

        public T CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage == value)
                    return;
                currentPage = value;
                OnCurrentPageChanged();
            }
        }

        protected virtual void OnCurrentPageChanged()
        {
        }

        class PageCollection : ElementCollection<T>
        {
            readonly MultiPage<T> owner;

            public PageCollection(MultiPage<T> owner) : base(owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, T item)
            {
                base.InsertItem(index, item);
                if (owner.CurrentPage == null)
                    owner.CurrentPage = item;
            }
        }
    }

    public class TabbedPage : MultiPage<Page>
    {
        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }
    }

    public class CarouselPage : MultiPage<ContentPage>
    {
    }
}
