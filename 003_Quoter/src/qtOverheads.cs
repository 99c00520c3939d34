using System.ComponentModel;

namespace Quoter;

/// <summary>
/// Each property setter raises PropertyChanged with the property's own name, so bindings to Value,
/// OverheadType, OverheadBase or OverheadCalc update when any of them changes.
/// </summary>
public class qtOverheads : INotifyPropertyChanged
{
    private double m_Value;

    /// <summary>
    /// The value applied to the calculation. Corresponds to the base type
    /// which can be Percentage or Flat
    /// </summary>
    public double Value
    {
        get { return m_Value; }
        set
        {
            // The setter always raises a change notice, even when the new value equals the old
            // one, so bound controls refresh on every assignment.
            m_Value = value;
            OnPropertyChanged("Value");
        }
    }


    private OverheadTypeEnum m_OverheadType;

    /// <summary>
    /// Overhead type - add or subtract
    ///
    /// Subtract use for instance to apply a discount
    /// </summary>
    public OverheadTypeEnum OverheadType
    {
        get { return m_OverheadType; }
        set
        {
            m_OverheadType = value;
            OnPropertyChanged("OverheadType");
        }
    }


    private OverheadBaseEnum m_OverheadBase;

    /// <summary>
    /// What the overhead base is, which is the value that controls the calculation
    ///
    /// This value is the final value applied to the item or category.
    /// It can be a flat amount or a percentage of another value
    /// </summary>
    public OverheadBaseEnum OverheadBase
    {
        get { return m_OverheadBase; }
        set
        {
            m_OverheadBase = value;
            OnPropertyChanged("OverheadBase");
        }
    }


    private OverheadCalcTypeEnum m_OverheadCalc;

    /// <summary>
    /// The calculation base for the value.
    ///
    /// Determines whether the value is calculated before overhead is added,
    /// or afterwards.
    /// </summary>
    public OverheadCalcTypeEnum OverheadCalc
    {
        get { return m_OverheadCalc; }
        set
        {
            m_OverheadCalc = value;
            OnPropertyChanged("OverheadCalc");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The name passed in must match the property name exactly, or bound controls will not refresh.
    /// </summary>
    protected void OnPropertyChanged(string name)
    {
        // Copying the event to a local first means a handler removed on another thread between the
        // null check and the call cannot cause a null reference.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
            handler(this, new PropertyChangedEventArgs(name));
    }
}
