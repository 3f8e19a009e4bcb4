// Stand-in for Syncfusion.SfAutoComplete.XForms (Syncfusion's SfAutoComplete): suggests the DataSource items the typed Text starts with and keeps the one picked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    /// <summary>
    /// Filtering below ignores this setting. This stub has only StartsWith, whereas Syncfusion's
    /// SuggestionMode also offers other modes, such as Contains.
    /// </summary>
    public enum SuggestionMode
    {
        StartsWith
    }

    /// <summary>
    /// In this stub the event carries no data, unlike Syncfusion's, whose arguments report the
    /// selected value.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public class SfAutoComplete : View
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfAutoComplete), null, propertyChanged: OnFilterChanged);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfAutoComplete), "", BindingMode.TwoWay, propertyChanged: OnFilterChanged);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public object SelectedValue { get; private set; }

        public SuggestionMode SuggestionMode { get; set; }

        public bool ShowSuggestionsOnFocus { get; set; }

        public double TextSize { get; set; }

        public double DropDownTextSize { get; set; }

        /// <summary>
        /// The suggestions: with no text typed, every item when ShowSuggestionsOnFocus is set;
        /// else the items whose text starts with Text, ignoring case.
        /// </summary>
        public IEnumerable<object> FilteredItems =>
            (DataSource ?? new object[0]).Cast<object>().Where(item => string.IsNullOrEmpty(Text) ? ShowSuggestionsOnFocus : item.ToString().StartsWith(Text, StringComparison.CurrentCultureIgnoreCase));

        static void OnFilterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfAutoComplete)bindable).OnPropertyChanged(nameof(FilteredItems));
        }

        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var autoComplete = (SfAutoComplete)bindable;
            autoComplete.SelectedValue = newValue;
            autoComplete.Text = newValue?.ToString() ?? "";
            autoComplete.SelectionChanged?.Invoke(autoComplete, new SelectionChangedEventArgs());
        }
    }
}
