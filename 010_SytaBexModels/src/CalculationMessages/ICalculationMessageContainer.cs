/*
 * Objects holding calculation messages, with a flag to suspend or resume message updates.
 */
using System.Collections.ObjectModel;

namespace SytaBex.Models.CalculationMessages;

public interface ICalculationMessageContainer
{
    Collection<CalculationMessage> CalculationMessages { get; set; }
    void SuspendCalculationMessageUpdates(bool suspend);
}
