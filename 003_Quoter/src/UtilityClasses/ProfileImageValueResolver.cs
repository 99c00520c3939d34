/*
 * Resolves a user or team profile picture by passing the current ID to ProfileImageCacheNew, with
 * the image type fixed at construction.
 */
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Quoter.UtilityClasses;
public class ProfileImageValueResolver : ValueResolver<BitmapImage>
{
    private readonly ProfileImageType _imageType;
    
    private readonly int _maxDecodeSize = 0;
    private int _Id = 0;

    public ProfileImageValueResolver(ProfileImageType imageType, int maxDecodeSize = 0)
    {
        _maxDecodeSize = maxDecodeSize;
        _imageType = imageType;
    }

    public enum ProfileImageType
    {
        User,
        Team
    }

    public int ID
    {
        get => _Id;
        set => UpdateID(value);
    }

    public ProfileImageType ImageType
    {
        get => _imageType;
    }

    /// <summary>
    /// Resets the resolver whenever the ID is assigned, even when the value is unchanged.
    /// </summary>
    private void UpdateID(int userId)
    {
        _Id = userId;
        Reset();
    }

    internal override BitmapImage ResolveValue()
    {
        return ResolveValueAsync().ConfigureAwait(false).GetAwaiter().GetResult();
    }

    internal override async Task<BitmapImage> ResolveValueAsync()
    {
        // The image type picks the cache lookup, and an enum value other than User or Team throws
        // ArgumentOutOfRangeException.
        return _imageType switch
        {
            ProfileImageType.User => await ProfileImageCacheNew.UserImage(_Id),
            ProfileImageType.Team => await ProfileImageCacheNew.TeamImage(_Id),
            _ => throw new System.ArgumentOutOfRangeException("ImageType")
        };
    }
}
