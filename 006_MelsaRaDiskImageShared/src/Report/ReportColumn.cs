namespace MelsaRa.DiskImage.Shared.Report
{
    /// <summary>
    /// One label/value row of a report summary, or a separator.
    /// </summary>
    public class ReportColumn
    {
        public bool IsVisible { get; }
        public bool IsSeparator { get; }
        public string Label { get; } = string.Empty;
        public object? Value { get; }

        public ReportColumn(bool isVisible, string label, object? value)
        {
            IsVisible = isVisible;
            Label = label ?? string.Empty;
            Value = value;
        }

        /// <summary>
        /// A separator, shown when <paramref name="isVisible"/>.
        /// </summary>
        public ReportColumn(bool isVisible)
        {
            IsVisible = isVisible;
            IsSeparator = true;
        }

        /// <summary>
        /// "Label: value" with <paramref name="padding"/> spaces after the colon; several value lines are indented below.
        /// </summary>
        public string GetClipboardText(int padding)
        {
            var value = Value?.ToString();
            if (IsSeparator || string.IsNullOrEmpty(value))
                return string.Empty;

            var indent = new string(' ', Label.Length + 2 + padding);
            var lines = value.Split(Environment.NewLine);
            return Label + ":" + new string(' ', 1 + padding) + string.Join(Environment.NewLine + indent, lines);
        }
    }
}
