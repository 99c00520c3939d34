/*
 * Resolves the bitmap for a product image. If the image's own resolver has already been resolved,
 * its value is reused. Otherwise the bytes are loaded from the local SQLite cache. ResolveValue
 * blocks on the async path, and SetProduct can replace the associated image before resolving.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Quoter.UtilityClasses;


public class ProductAttachedImageValueResolver(qtProductImage productImage, int maxDecodeSize = 0) : ValueResolver<BitmapImage>
{
    private qtProductImage _AssociatedProductImage = productImage;

    private readonly int _maxDecodeSize = maxDecodeSize;

    public ProductAttachedImageValueResolver()
        : this(null)
    {
        _Value = null;
    }

    internal void SetProduct(qtProductImage productImage)
    {
        _AssociatedProductImage = productImage;
    }

    internal override BitmapImage ResolveValue()
    {
        return ResolveValueAsync().ConfigureAwait(false).GetAwaiter().GetResult();
    }

    internal override async Task<BitmapImage> ResolveValueAsync()
    {
        // Lookup from list
        if (this != _AssociatedProductImage.Image && _AssociatedProductImage.Image.Resolved)
        {
            if (Global.RuntimeSettings?.ImageResolutionOptimisation ?? false)
            {
                return _AssociatedProductImage.Image.Value.ClampBitmapImage(_maxDecodeSize, _maxDecodeSize);
            }
            else
            {
                return _AssociatedProductImage.Image.Value;
            }
        }

        // We don't have an ID
        if (_AssociatedProductImage.ID == 0 || _AssociatedProductImage?.Parent?.Type != ProductType.Product) return null;

        using (var cmd = Global.IntegrationManager.SQLiteDBCache.Connection.CreateCommand())
        {
            cmd.CommandText = "select ImageData from product_images where fidProduct = @idProduct and idProductImage = @idImage";
            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@idProduct", _AssociatedProductImage.Parent.idProduct));
            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@idImage", _AssociatedProductImage.ID));
            using (var reader = await cmd.ExecuteReaderAsync())
            {
                // Only the first matching row is read. A missing row, or ImageData that is not a
                // byte array, gives null.
                if (reader.HasRows)
                {
                    reader.Read();
                    byte[] bytes = reader[0] as byte[];
                    if (bytes != null)
                    {
                        var dispatcher = Application.Current.Dispatcher;
                        // BitmapImage is a DispatcherObject tied to the thread that creates it. It
                        // is therefore built on the UI dispatcher, directly when already on that
                        // thread and through InvokeAsync otherwise.
                        var image = dispatcher.CheckAccess()
                            ? HelperFunctions.ImageFromBytes(bytes, _maxDecodeSize)
                            : await dispatcher.InvokeAsync(() => HelperFunctions.ImageFromBytes(bytes, _maxDecodeSize)).Task.ConfigureAwait(false);
                        bytes = null;
                        return image;
                    }

                    return null;
                }

                return null;
            }
        }
    }
}
