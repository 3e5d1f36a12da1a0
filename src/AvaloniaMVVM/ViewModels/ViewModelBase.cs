/*
 * Common base for the view models, giving them ReactiveUI change notification.
 */
using ReactiveUI;

namespace AvaloniaMVVM.ViewModels
{
    public class ViewModelBase : ReactiveObject
    {
    }
}
