/*
 * Bit flags for SetWizardButtons; Finish or DisabledFinish shows Finish instead of Next.
 */
using System;

namespace SelreLix.WizardBase
{
    [Flags()]
    public enum WizardButton
    {
        None = 0,
        Back = 1,
        Next = 2,
        Finish = 4,
        DisabledFinish = 8,
        DisabledCancel = 16,
    }
}
