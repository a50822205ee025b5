using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MelsaRa.DiskImage.Shared.Support
{
    /// <summary>
    /// The attached property FormattedText: a text whose parts between &lt;b&gt; and &lt;/b&gt; a
    /// TextBlock shows in bold.
    /// </summary>
    public static class TextBlockHelper
    {
        public static readonly DependencyProperty FormattedTextProperty = DependencyProperty.RegisterAttached(
            "FormattedText", typeof(string), typeof(TextBlockHelper), new PropertyMetadata(null, FormattedTextChanged));

        public static void SetFormattedText(DependencyObject element, string value) => element.SetValue(FormattedTextProperty, value);

        private static void FormattedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBlock textBlock)
            {
                return;
            }
            textBlock.Inlines.Clear();
            // Split keeps the captured tags, so every part is a tag or plain text.
            var bold = false;
            foreach (var part in Regex.Split(e.NewValue as string ?? string.Empty, "(</?b>)", RegexOptions.IgnoreCase))
            {
                if (part.Equals("<b>", StringComparison.OrdinalIgnoreCase) || part.Equals("</b>", StringComparison.OrdinalIgnoreCase))
                {
                    bold = part.Length == 3;
                }
                else if (part.Length > 0)
                {
                    textBlock.Inlines.Add(bold ? new Bold(new Run(part)) : new Run(part));
                }
            }
        }
    }
}
