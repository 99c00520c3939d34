/*
 * Holds one client's entry in a merge choice: the merge result, whether this client is the master,
 * and the client's view model.
 */
using SytaBex.Models;

namespace Quoter.ClientView;

public partial class MergeClientEntryViewModel : ViewModel
{
    private MergeClientResult _MergeResult;
    public MergeClientResult MergeResult
    {
        get => _MergeResult;
        set => this.SetValue(ref _MergeResult, value, nameof(MergeResult));
    }

    private bool _IsMaster;
    public bool IsMaster
    {
        get => _IsMaster;
        set => this.SetValueIfChanged(ref _IsMaster, value, nameof(IsMaster));
    }

    public ClientViewModel ClientVM { get; set; }
}
