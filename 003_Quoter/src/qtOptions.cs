using System.Collections.ObjectModel;

namespace Quoter;

/// <summary>
/// Container for all options. Option object define options and settings
/// that an add-in library such as a SAP Add-on implement that can be
/// toggled by the operator during the quoting process
///
/// Currently options are set through code and not persisted
/// </summary>
public class qtOptions() : ObservableCollection<qtOption>() { }
