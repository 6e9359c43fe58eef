/*
 * Base for wizard dialogs, each supplying a step title and a step description.
 */
namespace RenveLor.Core.ViewModels
{
    public abstract class WizardDialogViewModel : BaseDialogViewModel
    {
        public abstract string StepTitle { get; }
        public abstract string StepDescription { get; }
    }
}
