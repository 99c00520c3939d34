/*
 * Lets a framework element accept dropped images through Telerik's DragDropManager and hands each
 * image to a single destination. A drop pulls a bitmap from the drag data; if it is still
 * downloading, placing it waits for its DownloadCompleted event. SetImageOnTarget acts only when
 * DragImageTarget is bound or the DataContext is a qtProductCustom. It may clamp the image size,
 * lets OnImageDragged handlers swap the image, and then uses the first matching destination.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Microsoft.Xaml.Behaviors;
using Quoter.Extensions;
using Telerik.Windows.DragDrop;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using DragDropEffects = System.Windows.DragDropEffects;

namespace Quoter;

public class DragImageTargetBehavior : Behavior<FrameworkElement>
{
    //DragImageTargetProperty
    public static readonly DependencyProperty DragImageTargetProperty =
        DependencyProperty.RegisterAttached(
            "DragImageTarget",
            typeof(object),
            typeof(DragImageTargetBehavior),
            new UIPropertyMetadata(null));

    public class DragImageTargetEventArgs(BitmapImage img) : EventArgs
    {
        internal BitmapImage DraggedImage { get; set; } = img;
        internal bool Updated { get; set; } = false;
    }

    public static object GetDragImageTarget(DependencyObject obj)
    {
        return obj.GetValue(DragImageTargetProperty);
    }
    public static void SetDragImageTarget(DependencyObject obj, object value)
    {
        obj.SetValue(DragImageTargetProperty, value);
    }

    public Size MaxImageSize { get; set; }

    protected override void OnAttached()
    {
        base.OnAttached();
        // Without AllowDrop the element raises no drop events, so neither handler would run.
        AssociatedObject.AllowDrop = true;
        // Removing before adding keeps one registration of each handler if the behavior is
        // attached again.
        DragDropManager.RemovePreviewDropHandler(AssociatedObject, OnDropImage);
        DragDropManager.RemoveDragOverHandler(AssociatedObject, OnDragOverImage);

        // The trailing true makes these handlers run even after a child element has marked the
        // event handled.
        DragDropManager.AddPreviewDropHandler(AssociatedObject, OnDropImage, true);
        DragDropManager.AddDragOverHandler(AssociatedObject, OnDragOverImage, true);
    }

    void OnDropImage(object sender, DragEventArgs args)
    {
        var bmp = args.GetDroppedBitmapImage();
        if (bmp != null)
        {
            if (bmp.IsDownloading)
            {
                // A bitmap that is still downloading is only placed once its data has arrived.
                bmp.DownloadCompleted += OnImage_Downloaded;
            }
            else
            {
                SetImageOnTarget(bmp);
            }
        }
    }
    private void OnImage_Downloaded(object? sender, EventArgs e)
    {
        if (sender is BitmapImage bmp)
        {
            SetImageOnTarget(bmp);
        }
    }
    private BitmapImage EnforceSize(BitmapImage image)
    {
        // Both dimensions must be positive; the default Size of 0 by 0, or a size such as 800 by
        // 0, leaves the image unclamped.
        if (MaxImageSize is { Width: > 0, Height: > 0 })
        {
            image = HelperFunctions.ClampBitmapImage(image, (int)MaxImageSize.Width, (int)MaxImageSize.Height);
        }
        return image;
    }
    public event EventHandler<DragImageTargetEventArgs> OnImageDragged;
    void SetImageOnTarget(BitmapImage image)
    {
        // Without a binding on DragImageTarget or a qtProductCustom DataContext there is nowhere
        // to put the image, so the drop is ignored.
        if (BindingOperations.GetBindingExpression(AssociatedObject, DragImageTargetProperty) != null
            || AssociatedObject.DataContext is qtProductCustom)
        {
            if (Global.RuntimeSettings.ImageResolutionOptimisation)
                image = EnforceSize(image);

            var ev = new DragImageTargetEventArgs(image);
            OnImageDragged?.Invoke(this, ev);
            // A handler's replacement image is used only when it also sets Updated to true.
            if(ev.Updated) image = ev.DraggedImage;

            // Destinations are tried in order: the bound qtProduct item, then the qtProductCustom
            // DataContext, then a ProfileImageValueResolver source property, and last the attached
            // property itself.
            if (BindingOperations.GetBindingExpression(AssociatedObject, DragImageTargetProperty)
                   is BindingExpression exp
                   && exp.DataItem is qtProduct product)
                product.SetProductImage(image);
            else if (AssociatedObject.DataContext is qtProductCustom productCustom)
                productCustom.SetProductImage(image);
            else if (BindingOperations.GetBindingExpression(AssociatedObject, DragImageTargetProperty) is BindingExpression exp1
                     && exp1.ResolvedSource != null
                     && exp1.ResolvedSource.GetType().GetProperty(exp1.ResolvedSourcePropertyName).PropertyType == typeof(Quoter.UtilityClasses.ProfileImageValueResolver))
            {
                // The resolver is read through reflection from the binding's resolved source and
                // receives the image instead of the property being overwritten.
                var value = exp1.ResolvedSource;

                if (value != null)
                {
                    if (value.GetType().GetProperty(exp1.ResolvedSourcePropertyName).GetValue(value) is Quoter.UtilityClasses.ProfileImageValueResolver pivr)
                    {
                        pivr.SetValue(image);
                    }
                }
            }
            else
                AssociatedObject.SetValue(DragImageTargetProperty, image);
        }
    }

    void OnDragOverImage(object sender, DragEventArgs e)
    {
        // Accepting copy, move and scroll and marking the event handled lets the drop go ahead.
        e.Effects = DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy;
        e.Handled = true;
    }
}
