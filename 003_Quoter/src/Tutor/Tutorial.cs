/*
 * Lets XAML tag any UIElement with a TutorialAnchorName attached property, and keeps a static,
 * lock-guarded registry that maps those names to weak references of the tagged elements. Tutorials
 * can then find an element by name through TryGetTutorialAnchor without keeping it alive. Entries
 * are added and removed when the property changes, and again on Loaded and Unloaded. Lookups prune
 * entries whose element is gone. The class also raises property change notifications.
 */
using Quoter.Tutor.Tutorials;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Tutor
{
  // derive from this

public class Tutorial : System.ComponentModel.INotifyPropertyChanged
{
  public static string GetTutorialAnchorName(DependencyObject obj)
  {
    return (string)obj.GetValue(TutorialAnchorNameProperty);
  }

  public static void SetTutorialAnchorName(DependencyObject obj, string value)
  {
    obj.SetValue(TutorialAnchorNameProperty, value);
  }

  private static readonly object TutorialAnchorLock = new object();
  private static readonly Dictionary<string, WeakReference<UIElement>> TutorialAnchors = new Dictionary<string, WeakReference<UIElement>>();

  public static readonly DependencyProperty TutorialAnchorNameProperty =
      DependencyProperty.RegisterAttached(
          "TutorialAnchorName",
          typeof(string),
          typeof(Tutorial),
          new UIPropertyMetadata(null, OnTutorialAnchorNameChanged));

  private static void OnTutorialAnchorNameChanged(DependencyObject source_control, DependencyPropertyChangedEventArgs eventArgs)
  {
    if (source_control is not UIElement element)
      return;

    string oldName = eventArgs.OldValue as string;
    string newName = eventArgs.NewValue as string;
    // The old name is dropped first, but only if it still points at this element, so renaming
    // never deletes another element's entry.
    RemoveTutorialAnchor(oldName, element);

    if (element is FrameworkElement frameworkElement)
    {
      // Detaching before attaching keeps each handler subscribed at most once, however often the
      // name changes; a blank new name leaves both handlers detached.
      frameworkElement.Loaded -= OnTutorialAnchorLoaded;
      frameworkElement.Unloaded -= OnTutorialAnchorUnloaded;

      if (!string.IsNullOrWhiteSpace(newName))
      {
        frameworkElement.Loaded += OnTutorialAnchorLoaded;
        frameworkElement.Unloaded += OnTutorialAnchorUnloaded;
      }
    }

    RegisterTutorialAnchor(newName, element);
  }

  private static void OnTutorialAnchorLoaded(object sender, RoutedEventArgs e)
  {
    // Re-registering on Loaded restores an entry that Unloaded removed, for example when the
    // element is moved or shown again.
    if (sender is UIElement element)
      RegisterTutorialAnchor(GetTutorialAnchorName(element), element);
  }

  private static void OnTutorialAnchorUnloaded(object sender, RoutedEventArgs e)
  {
    if (sender is UIElement element)
      RemoveTutorialAnchor(GetTutorialAnchorName(element), element);
  }

  private static void RegisterTutorialAnchor(string name, UIElement element)
  {
    if (string.IsNullOrWhiteSpace(name) || element == null)
      return;

    lock (TutorialAnchorLock)
    {
      // The indexer overwrites, so when two elements share a name the most recently registered one
      // wins.
      TutorialAnchors[name] = new WeakReference<UIElement>(element);
    }
  }

  private static void RemoveTutorialAnchor(string name, UIElement element)
  {
    if (string.IsNullOrWhiteSpace(name))
      return;

    lock (TutorialAnchorLock)
    {
      // Example: if A and then B register as "Save", the entry points at B, and it stays when A
      // unloads.
      if (TutorialAnchors.TryGetValue(name, out var anchor) && (!anchor.TryGetTarget(out UIElement currentElement) || currentElement == element))
      {
        TutorialAnchors.Remove(name);
      }
    }
  }

  internal static bool TryGetTutorialAnchor(string name, out UIElement element)
  {
    element = null;

    if (string.IsNullOrWhiteSpace(name))
      return false;

    lock (TutorialAnchorLock)
    {
      if (TutorialAnchors.TryGetValue(name, out var anchor) && anchor.TryGetTarget(out element))
        return true;

      // A missing or collected entry is removed so dead weak references do not accumulate.
      TutorialAnchors.Remove(name);
      return false;
    }
  }

  public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
  protected void OnPropertyChanged(string name)
  {
    System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
    if (handler != null)
    {
      handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
  }
}

}
