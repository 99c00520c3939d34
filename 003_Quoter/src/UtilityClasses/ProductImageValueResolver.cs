/*
 * Produces a product's picture as a WPF bitmap. It reuses an image that another resolver for the
 * same product has already loaded, or else reads the Image column from the local SQLite cache. The
 * product comes from the constructor or SetProduct and must be set before resolving. ResolveValue
 * just blocks on the asynchronous path.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Quoter;
using Quoter.QuoteView;
using Quoter.UtilityClasses;

namespace Quoter.UtilityClasses;

public class ProductImageValueResolver : ValueResolver<BitmapImage>
{
    private qtProduct _AssociatedProduct;
    private readonly int _maxDecodeSize = 0;

    public ProductImageValueResolver()
    {
        _Value = null;
    }

    public ProductImageValueResolver(qtProduct product, int maxDecodeSize = 0)
    {
        _AssociatedProduct = product;
        _maxDecodeSize = maxDecodeSize;
    }

    internal void SetProduct(qtProduct product)
    {
        _AssociatedProduct = product;
    }

    internal override BitmapImage ResolveValue()
    {
        return ResolveValueAsync().ConfigureAwait(false).GetAwaiter().GetResult();
    }

    internal override async Task<BitmapImage> ResolveValueAsync()
    {
        // Reuses the product's image resolver once it has resolved; the reference check keeps this
        // instance from reading its own Value.
        if (!ReferenceEquals(this, _AssociatedProduct.ProductImage) && _AssociatedProduct.ProductImage.Resolved)
        {
            if (Global.RuntimeSettings?.ImageResolutionOptimisation == true)
            {
                return HelperFunctions.ClampBitmapImage(_AssociatedProduct.ProductImage.Value, _maxDecodeSize, _maxDecodeSize);
            }
            return _AssociatedProduct.ProductImage.Value;
        }

        // An id of 0 has no stored row, so no query runs.
        if (_AssociatedProduct.idProduct == 0)
            return null;

        using (var cmd = Global.IntegrationManager.SQLiteDBCache.Connection.CreateCommand())
        {
            cmd.CommandText = "select Image from products where idProduct = @idProduct";
            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@idProduct", _AssociatedProduct.idProduct));

            using (var reader = await cmd.ExecuteReaderAsync())
            {
                if (reader.HasRows)
                {
                    reader.Read();

                    // Only the first row is read, and a column that is not a byte array yields
                    // null.
                    if (reader[0] is byte[] bytes)
                    {
                        // WPF bitmaps belong to the thread that creates them, so decoding runs on
                        // the UI dispatcher, directly when already on it.
                        var dispatcher = System.Windows.Application.Current.Dispatcher;
                        var image = dispatcher.CheckAccess()
                            ? HelperFunctions.ImageFromBytes(bytes, _maxDecodeSize)
                            : await dispatcher.InvokeAsync(() => HelperFunctions.ImageFromBytes(bytes, _maxDecodeSize)).Task.ConfigureAwait(false);
                        bytes = null;
                        return image;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
        }
    }
}
