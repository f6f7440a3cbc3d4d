/*
 * Markup extension that turns Text into a value chosen by its case-insensitive prefix. The value
 * is a label's text width or height or an entry's height, measured through the TextMeter
 * dependency service, or the result of a parameterless method found by reflection on objects from
 * the XAML target service. Results are cached per Text in a static dictionary shared by all
 * instances, and every returned value passes through ParaOAlvo, so GridLength targets get a
 * GridLength.
 */
using commerce.Helpers;
using commerce.Infrastructure.IoC;
using commerce.Services.Platform.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Controls.Xaml
{
    [ContentProperty("Text")]
    public class ConstantExtension: IMarkupExtension
    {
        public string Text { get; set; } = default!;
        /// <summary>
        /// Keys are the original Text, so the cache is case-sensitive while the prefix match is
        /// not, and the first result for a Text is reused for every later target.
        /// </summary>
        static Dictionary<string, object> keys = new Dictionary<string, object>();
        
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            object value = null;
            // A cache hit returns the stored value, wrapped as a GridLength when the target
            // property is a GridLength.
            if (keys.ContainsKey(Text))
            {
                return ParaOAlvo(serviceProvider, keys[Text]);
            }
            var key = Text.ToLower();

            // The prefix is matched on the lowercased text, but Substring cuts the original Text,
            // so the measured text keeps its case.
            if (key.StartsWith(aka.bje.nH())) {
                var label = new Label
                {
                    Text = Text.Substring(6)
                };

                // 4000 is passed as the size limit, along with the new Label's own FontSize and
                // FontFamily.
                value = DependencyService.Get<TextMeter>().MeasureTextSize(label.Text, 4000, label.FontSize, label.FontFamily).Width;
            }
            else if (key.StartsWith(aka.bje.nh()))
            {
                var label = new Label
                {
                    Text = Text.Substring(7)
                };

                value = DependencyService.Get<TextMeter>().MeasureTextSize(label.Text,4000,label.FontSize,label.FontFamily).Height;
            }
            else if(key.StartsWith(aka.bje.nI()))
            {
                var entry = new Entry
                {
                    Text = Text.Substring(7),                    
                };

                value = DependencyService.Get<TextMeter>().MeasureEntrySize(entry.Text, 4000, entry.FontSize, entry.FontFamily).Height;
            }
            else if(key.StartsWith(aka.bje.ni()))
            {
                var mtd = Text.Substring(9);
                var service = serviceProvider.GetService<IProvideValueTarget>();
                // Takes the first declared property of the target service's runtime type whose
                // name contains the aka.bje.nJ() value; if there is no such property,
                // ArgumentNullException is thrown.
                var DocGet = service.GetType().GetTypeInfo().DeclaredProperties.Where(c => c.Name.Contains(aka.bje.nJ())).FirstOrDefault();

                if (DocGet == null) throw new ArgumentNullException(aka.bje.nJ());

                var col = DocGet.GetValue(service) as IEnumerable<object>;

                // Objects are searched in order, and the first whose type declares a method with
                // mtd in its name wins; that method is invoked with no arguments. If nothing
                // matches, value stays null and null is cached.
                foreach(var obj in col)
                {
                    var rlc = obj.GetType().GetTypeInfo().DeclaredMethods.Where(c => c.Name.Contains(mtd)).FirstOrDefault();
                    if (rlc != null)
                    {
                        value = rlc.Invoke(obj, null);
                        break;
                    }
                }
            }

            // The unwrapped value is what gets cached.
            keys.Add(Text, value);
            return ParaOAlvo(serviceProvider, value);
        }

        /// <summary>
        /// When the target property is a GridLength, the number is wrapped as an absolute
        /// GridLength, e.g. 120 becomes GridLength(120).
        /// </summary>
        static object ParaOAlvo(IServiceProvider serviceProvider, object value)
        {
            var pvt = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (pvt != null)
            {
                var bp = (pvt.TargetProperty as BindableProperty);
                if (bp != null && bp.ReturnType == typeof(Xamarin.Forms.GridLength))
                {
                    return new GridLength(Convert.ToDouble(value));
                }
            }
            return value;
        }
    }
}
