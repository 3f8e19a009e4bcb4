// Stand-in for Xamarin.Forms.Platform.Android.Platform: shows the application's pages, keeps the modal stack, sends Appearing/Disappearing and creates the renderers of what is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public partial class Platform : INavigation
    {
        static readonly ConditionalWeakTable<BindableObject, object> renderers = new ConditionalWeakTable<BindableObject, object>();
        static readonly object alerts = new object();
        readonly Application application;
        readonly List<Page> modals = new List<Page>();
        readonly HashSet<Page> watched = new HashSet<Page>();
        List<Page> shown = new List<Page>();
        int version;

        internal Platform(Application application)
        {
            this.application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanged += (sender, e) =>
            {
                // A new main page starts a new navigation model, so the modal pages over the old one go.
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    modals.Clear();
                    Refresh();
                }
            };
            Current = this;
        }

        internal static Platform Current { get; set; }

        // The page on top: the last modal, else the application's main page.
        internal Page Page => modals.LastOrDefault() ?? application.MainPage;

        // A page of this screen: in the main page's chain or a modal, or in the navigation stack of one.
        bool OnScreen(Page page)
        {
            var pages = new List<Page>(modals);
            Collect(application.MainPage, pages);
            return pages.Any(p => p == page || p.Navigation.NavigationStack.Contains(page));
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            renderers.TryGetValue(element, out var renderer) ? renderer as IVisualElementRenderer : null;

        // Alerts and action sheets stay on the screen as dialogs until a button answers them.
        internal static void ShowAlerts()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alerts, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(alerts, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, args) =>
            {
                // As on Android, only a page of this activity's screen shows its alert.
                if (Current != null && !Current.OnScreen(page))
                    return;
                var builder = new AlertDialog.Builder(Screen.Activity).SetTitle(args.Title).SetMessage(args.Message);
                if (args.Accept != null)
                    builder.SetPositiveButton(args.Accept, (s, e) => args.SetResult(true));
                builder.SetNegativeButton(args.Cancel, (s, e) => args.SetResult(false));
                builder.Create().Show();
            });
            // Unlike alerts, action sheets are shown here whichever page sends them, while Android
            // shows both kinds only for pages of the activity's own screen.
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(alerts, Page.ActionSheetSignalName, (page, args) =>
            {
                var dialog = new AlertDialog.Builder(Screen.Activity).SetTitle(args.Title).Create();
                foreach (var button in new[] { args.Destruction }.Concat(args.Buttons).Concat(new[] { args.Cancel }).Where(b => b != null))
                    dialog.AddButton(button, () => args.SetResult(button));
                dialog.Show();
            });
        }

        // Brings Appearing/Disappearing and renderers in line with the pages now shown.
        internal void Refresh()
        {
            var now = new List<Page>();
            Collect(Page, now);
            var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
            shown = now;
            int current = ++version;
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in now)
            {
                if (watched.Add(page))
                {
                    page.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == "CurrentPage" || e.PropertyName == "Detail" || e.PropertyName == "Master")
                            Refresh();
                    };
                    // The back key first closes an open side menu.
                    if (page is MasterDetailPage masterDetail)
                        masterDetail.BackButtonPressed += (sender, e) =>
                        {
                            e.Handled = masterDetail.IsPresented;
                            masterDetail.IsPresented = false;
                        };
                }
                Render(page);
                if (version != current)
                    return;
                page.SendAppearing();
                if (version != current)
                    return;
            }
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            if (page is MasterDetailPage masterDetail)
            {
                Collect(masterDetail.Master, pages);
                Collect(masterDetail.Detail, pages);
            }
            else if (page is IPageContainer<Page> container)
                Collect(container.CurrentPage, pages);
        }

        internal void Render() => Render(Page);

        // Creates, once each, the registered renderer of every element under the given one, list cells included.
        static void Render(Element element)
        {
            if (element == null)
                return;
            if (!renderers.TryGetValue(element, out _))
            {
                object renderer = null;
                // A renderer that throws while being created is written to standard error and
                // recorded as null, so that element never gets another renderer; the Android
                // platform lets such an exception propagate.
                try
                {
                    if (element is VisualElement visual)
                    {
                        visual.IsPlatformEnabled = true;
                        var view = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(visual);
                        view?.SetElement(visual);
                        renderer = view;
                    }
                    else if (element is Cell cell)
                    {
                        var cellRenderer = Registrar.Registered.GetHandlerForObject<CellRenderer>(cell);
                        cellRenderer?.GetCell(cell, null, null, Forms.Context);
                        renderer = cellRenderer;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("renderer of " + element.GetType() + ": " + e);
                }
                renderers.Add(element, renderer);
            }
            if (element is ListView list)
                foreach (var cell in list.TemplatedItems.ToList())
                    Render(cell);
            if (element is ViewCell viewCell)
                Render(viewCell.View);
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Render(child);
        }

        internal bool SendBackButtonPressed()
        {
            if (modals.Count == 0)
                return application.MainPage?.SendBackButtonPressed() ?? false;
            if (!modals.Last().SendBackButtonPressed())
                application.NavigationProxy.PopModalAsync();
            return true;
        }

        public IReadOnlyList<Page> ModalStack => modals;

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            // The animated flag is ignored and the task is already complete when returned, while
            // Android finishes the task only after the page has been animated in.
            modals.Add(page);
            Refresh();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            // On an empty modal stack Last throws; the popped page leaves at once, with no
            // animation, whatever animated says.
            var page = modals.Last();
            modals.Remove(page);
            Refresh();
            return Task.FromResult(page);
        }

        // As on Android, only a NavigationPage pushes and pops; the platform itself does not.
        public void InsertPageBefore(Page page, Page before) => throw NotGlobal();

        public Task<Page> PopAsync() => throw NotGlobal();

        public Task<Page> PopAsync(bool animated) => throw NotGlobal();

        public Task PopToRootAsync() => throw NotGlobal();

        public Task PopToRootAsync(bool animated) => throw NotGlobal();

        public Task PushAsync(Page page) => throw NotGlobal();

        public Task PushAsync(Page page, bool animated) => throw NotGlobal();

        public void RemovePage(Page page) => throw NotGlobal();

        static Exception NotGlobal() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
    }
}
