namespace Forooshgah.ViewModel.Core
{
    /// <summary>Questions a screen asks the user; the behaviour is in InteractionServiceExtensions.</summary>
    interface IInteractionService
    {
    }

    /// <summary>Messages a screen shows the user; the behaviour is in NotificationServiceExtensions.</summary>
    interface INotificationService
    {
    }
}
