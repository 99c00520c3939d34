/*
 * Wraps a Tag for binding, turning its stored colour text into a Color and a brush and comparing
 * tags by id.
 */
using SytaBex.Models;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Quoter.Tags;

public class TagViewModel : ViewModel, IEqualityComparer<TagViewModel>
{

    #region "Constructors"

    public TagViewModel(Tag tag)
    {
        _tag = tag;
    }

    public TagViewModel()
    {
    }

    #endregion "Constructors"

    private static readonly Color DefaultTagColour = Colors.DimGray;

    public Brush Colour
    {
        get { return new SolidColorBrush(MediaColour); }
    }

    /// <summary>
    /// Starts as an empty Tag, so the parameterless constructor still leaves members a tag to read.
    /// </summary>
    private Tag _tag = new Tag();

    public Tag Tag
    {
        get { return _tag; }
        set { _tag = value;  }
    }

    public Color MediaColour
    {
        get
        {
            try
            {
                // A missing or unparsable colour string falls back to dim gray rather than
                // throwing.
                if (_tag?.Colour == null)
                    return DefaultTagColour;

                return (Color)ColorConverter.ConvertFromString(_tag.Colour);
            }
            catch (Exception)
            {
                return DefaultTagColour;
            }
        }
        set
        {
            // The colour is stored as Color.ToString text, which ConvertFromString reads back; dim
            // gray, for example, is written as "#FF696969".
            _tag.Colour = value.ToString();
            SetValueIfChanged(_tag.Colour, value.ToString(), (v) => _tag.Colour = v.ToString());
            // The brush is derived from this colour, so bindings to it are told to refresh.
            RaisePropertyChanged("Colour");
        }
    }

    public string ColourString
    {
        get { return _tag.Colour; }
    }

    public int Id
    {
        get { return _tag.idTag; }
    }

    public string Name
    {
        get { return _tag.Name; }
        set { SetValueIfChanged(_tag.Name, value, (v) => _tag.Name = v); }
    }

    public bool Private
    {
        get { return _tag.Private; }
    }

    public int Sort
    {
        get { return _tag.Sort; }
        set { SetValueIfChanged(_tag.Sort, value, (v) => _tag.Sort = v); }
    }

    private bool _Selected;

    public bool Selected
    {
        get { return _Selected; }
        set
        {
            SetValueIfChanged(ref _Selected, value);
        }
    }

    /// <summary>
    /// Two non-null tags are equal when their ids match, whatever their names or colours; otherwise
    /// both must be null to be equal.
    /// </summary>
    public bool Equals(TagViewModel x, TagViewModel y)
    {
        if (x != null && y != null)
            return x.Id == y.Id;
        else
            return object.Equals(x, y);
    }

    public int GetHashCode(TagViewModel obj)
    {
        return obj.Id.GetHashCode();
    }

}
