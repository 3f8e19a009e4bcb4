using System;
using SelteFen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Localization
{
    /// <summary>
    /// XAML {i18n:Translate key} or {i18n:Translate Text=key}: the AppResources string of the key.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return AppResources.ResourceManager.GetString(Text, AppResources.Culture);
        }
    }
}
