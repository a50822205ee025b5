/*
 * A tool tile. Its title, text, icon template and image are bindable dependency properties, and a
 * click on its button is passed to a callback that the owning control assigns.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Tools;

/// <summary>
/// Interaction logic for OneToolControl.xaml
/// </summary>
public partial class OneToolControl
{
    public OneToolControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The owner assigns this; if it stays null, a click does nothing because the call is
    /// null-conditional.
    /// </summary>
    public Action ToolSelectedCallback { get; set; }

    #region Dependency Properties

    /// <summary>
    /// These are registered without metadata, so each property defaults to null and a change runs
    /// no property-changed callback.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(OneToolControl));
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(OneToolControl));
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(DataTemplate), typeof(OneToolControl));
    public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(string), typeof(OneToolControl));

    public string Title
    {
        get { return (string)GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }

    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    public DataTemplate Icon
    {
        get { return (DataTemplate)GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }

    public string Image
    {
        get { return (string)GetValue(ImageProperty); }
        set { SetValue(ImageProperty, value); }
    }

    #endregion //Dependency Properties

    /// <summary>
    /// The click's sender and event data are dropped; the callback takes no arguments.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        ToolSelectedCallback?.Invoke();
    }
}
