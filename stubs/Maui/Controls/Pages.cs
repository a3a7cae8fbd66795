// Stand-in for Microsoft.Maui.Controls' pages, navigation, Application and DataTemplate (MAUI cannot be had on this
// machine): pages appear and disappear as the navigation stack and the app's main page change, alerts wait for the
// user of the console screen, and the hardware back button is offered to the visible page first.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Controls
{
    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);

        bool hasAppeared;
        bool layoutDone;

        public event EventHandler LayoutChanged;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>Shows an alert with one button; completes when the user dismisses it.</summary>
        public Task DisplayAlert(string title, string message, string cancel) => ConsoleScreen.ShowAlert(this, title, message, null, cancel);

        /// <summary>Shows an alert with two buttons; true when the user chose accept.</summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => ConsoleScreen.ShowAlert(this, title, message, accept, cancel);

        /// <summary>Offers the hardware back button to the page; true when the page handled it.</summary>
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual bool OnBackButtonPressed() => false;

        internal bool HasAppeared => hasAppeared;

        /// <summary>The page became visible: OnAppearing, and the first time a layout pass (LayoutChanged) after it.</summary>
        internal virtual void SendAppearing()
        {
            if (hasAppeared)
                return;
            hasAppeared = true;
            OnAppearing();
            if (!layoutDone)
            {
                layoutDone = true;
                UiLoop.Current.Post(() => LayoutChanged?.Invoke(this, EventArgs.Empty));
            }
        }

        internal virtual void SendDisappearing()
        {
            if (!hasAppeared)
                return;
            hasAppeared = false;
            OnDisappearing();
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (bindable, oldValue, newValue) => ContentView.ReplaceChild((Element)bindable, oldValue as Element, newValue as Element));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
    }

    /// <summary>The navigation of an element that is in no navigation page (Android has no global navigation).</summary>
    internal sealed class NoNavigation : INavigation
    {
        public static readonly NoNavigation Instance = new NoNavigation();

        public IReadOnlyList<Page> NavigationStack => Array.Empty<Page>();
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
    }

    /// <summary>A stack of pages; the top one is shown; back pops it when the page does not handle back itself.</summary>
    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        readonly List<Page> stack = new List<Page>();

        public NavigationPage()
        {
            NavigationProxy = new StackNavigation(this);
        }

        public NavigationPage(Page root) : this()
        {
            PushCore(root);
        }

        public Page CurrentPage => stack.Count == 0 ? null : stack[^1];

        internal INavigation NavigationProxy { get; }

        internal IReadOnlyList<Page> Stack => stack;

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated) => UiLoop.Current.InvokeAsync(() =>
        {
            PushCore(page);
            return true;
        });

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated) => UiLoop.Current.InvokeAsync(PopCore);

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            if (stack.Count > 1)
            {
                PopCore();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        internal override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        internal override void SendDisappearing()
        {
            CurrentPage?.SendDisappearing();
            base.SendDisappearing();
        }

        void PushCore(Page page)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (page.Parent != null)
                throw new InvalidOperationException("Page must not already have a parent.");
            var previous = CurrentPage;
            if (HasAppeared)
                previous?.SendDisappearing();
            stack.Add(page);
            AddLogicalChild(page);
            if (HasAppeared)
                page.SendAppearing();
        }

        Page PopCore()
        {
            if (stack.Count <= 1)
                return null;
            var page = stack[^1];
            if (HasAppeared)
                page.SendDisappearing();
            stack.RemoveAt(stack.Count - 1);
            RemoveLogicalChild(page);
            if (HasAppeared)
                CurrentPage.SendAppearing();
            return page;
        }

        sealed class StackNavigation : INavigation
        {
            readonly NavigationPage owner;

            public StackNavigation(NavigationPage owner)
            {
                this.owner = owner;
            }

            public IReadOnlyList<Page> NavigationStack => owner.stack.AsReadOnly();
            public Task PushAsync(Page page) => owner.PushAsync(page);
            public Task PushAsync(Page page, bool animated) => owner.PushAsync(page, animated);
            public Task<Page> PopAsync() => owner.PopAsync();
            public Task<Page> PopAsync(bool animated) => owner.PopAsync(animated);
        }
    }

    public class Application : Element, IApplication
    {
        static Application current;
        ResourceDictionary resources;
        Page mainPage;

        public Application()
        {
            current = this;
        }

        public static Application Current
        {
            get => current;
            set => current = value;
        }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value)
                    return;
                var old = mainPage;
                if (old != null)
                {
                    if (IsRunning)
                        old.SendDisappearing();
                    RemoveLogicalChild(old);
                }
                mainPage = value;
                if (value != null)
                {
                    AddLogicalChild(value);
                    if (IsRunning)
                        value.SendAppearing();
                }
                OnPropertyChanged();
            }
        }

        public ResourceDictionary Resources
        {
            get => resources ??= new ResourceDictionary();
            set => resources = value;
        }


        /// <summary>True between the start and the end of the app (its main page is shown).</summary>
        internal bool IsRunning { get; private set; }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        internal void SendStart()
        {
            OnStart();
            IsRunning = true;
            mainPage?.SendAppearing();
        }

        internal void SendSleep() => OnSleep();

        internal void SendResume() => OnResume();
    }

    public class ElementTemplate
    {
        public Func<object> LoadTemplate { get; set; }

        /// <summary>Builds a new instance of the template's content.</summary>
        public object CreateContent()
        {
            if (LoadTemplate == null)
                throw new InvalidOperationException("LoadTemplate should not be null");
            return LoadTemplate();
        }
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));
        }
    }
}
