/*
 * Represents one product as a dynamic row whose members are its custom properties, keyed by a
 * slash-free safe name, plus ProductId, ProductName and PartNumber read from the product. Values
 * live in data, and originalData is the last committed snapshot. IsModified compares the two, and
 * Commit writes changed values back to the product and refreshes the snapshot.
 */
using Quoter.ImportExport.AdditionalProperties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;

namespace Quoter.ImportExport.AdditionalProperties;

public class DataRow : DynamicObject, INotifyPropertyChanged
{
    private readonly IDictionary<string, object> data;
    private readonly IDictionary<string, object> originalData;
    private readonly qtProduct product;
    private readonly IDictionary<string, string> propertyMap;

    public DataRow()
    {
        this.data = new Dictionary<string, object>();
        this.originalData = new Dictionary<string, object>();
        this.propertyMap = new Dictionary<string, string>();
    }

    public DataRow(qtProduct source)
        : this()
    {
        this.product = source;
        foreach (qtCustomProductProperty prop in source.CustomProperties)
        {
            if (prop is not null && prop.Name is not null)
            {
                // Null entries and null names are skipped, and a null value is stored as an empty
                // string. If two names share a safe name, such as "A/B" and "A\B", the first value
                // is kept while propertyMap points to the later name.
                string safeName = SafeName(prop.Name);
                this.propertyMap[safeName] = prop.Name;
                object value = prop.Value != null ? prop.Value : string.Empty;
                this.data.TryAdd(safeName, value);
                this.originalData.TryAdd(safeName, value);
            }
        }
    }

    // XAML bindings can't use slashes, so the property name must be safe...
    internal static string SafeName(string propertyName)
    {
        // For example, " Width/Height " becomes "Width_Height". Import and export call the same
        // function, so header names and row keys agree.
        return propertyName.Trim().Replace('/', '_').Replace('\\', '_');
    }

    internal IDictionary<string, string> PropertyMap { get => this.propertyMap;  } 

    public override IEnumerable<string> GetDynamicMemberNames()
    {
        return this.data.Keys;
    }

    internal qtProduct Product { get => this.product;  } 

    public bool IsModified(string columnName)
    {
        // Compares string forms, so null and an empty string count as unchanged. A key missing
        // from the snapshot counts as modified when its value is not null.
        if (!this.data.TryGetValue(columnName, out object? currentValue)) return false;
        if (!this.originalData.TryGetValue(columnName, out object? originalValue)) return currentValue != null; // column added since load
        string current = currentValue?.ToString() ?? string.Empty;
        string original = originalValue?.ToString() ?? string.Empty;
        return !string.Equals(current, original);
    }

    public override bool TryGetMember(GetMemberBinder binder, out object? result)
    {
        // The fixed product fields are checked first, so a custom property with one of these names
        // can't be read through the dynamic member.
        if (binder.Name == "ProductId")
        {
            result = this.product.idProduct;
            return true;
        }
        else if (binder.Name == "ProductName")
        {
            result = this.product.ProductName;
            return true;
        }
        else if (binder.Name == "PartNumber")
        {
            result = this.product.PartNumber;
            return true;
        }
        else if (this.data.ContainsKey(binder.Name))
        {
            result = this[binder.Name];
            return true;
        }
        // Returning true with null for an unknown name lets a binding to an absent property show
        // empty instead of failing.
        result = null;
        return true;
    }

    public override bool TrySetMember(SetMemberBinder binder, object? value)
    {
        this[binder.Name] = value;
        return true;
    }

    internal void Commit()
    {
        foreach (KeyValuePair<string, object> kvp in this.data)
        {
            string propName = kvp.Key;
            // Only keys that have a propertyMap entry are written back. Keys added later through
            // TrySetMember are skipped here but still enter the snapshot below.
            if (this.propertyMap.TryGetValue(kvp.Key, out propName))
            {
                qtCustomProductProperty? prop = this.product.CustomProperties.FirstOrDefault(p => p.Name?.Trim() == propName?.Trim());
                if (prop is not null)
                {
                    // IsDirty is raised only when the text actually differs, so committing
                    // unchanged rows leaves products clean.
                    if (!string.Equals(prop.Value?.ToString() ?? string.Empty, kvp.Value?.ToString() ?? string.Empty))
                    {
                        prop.Value = kvp.Value;
                        this.product.IsDirty = true;
                    }
                }
            }
		}

        // Update originalData to the current values...

		foreach (KeyValuePair<string, object> kvp in this.data)
		{
			this.originalData[kvp.Key] = kvp.Value;
		}
	}

    public event PropertyChangedEventHandler? PropertyChanged;

    public object this[string columnName]
    {
        get
        {
            if (this.data.TryGetValue(columnName, out object? value))
            {
                return value;
            }
            return null;
        }
        set
        {
            if (!this.data.ContainsKey(columnName))
            {
                this.data.Add(columnName, value);
                this.OnPropertyChanged(columnName);
            }
            else if (this.data[columnName] != value)
            {
                this.data[columnName] = value;
                this.OnPropertyChanged(columnName);
            }
        }
    }

    private void OnPropertyChanged(string propertyName)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
