/*
 * Base class for screens that edit one entity of type T through a repository, and that can also be
 * shown as a dialog. Setting CurrentItem runs the OnCurrentItemChanged hook and then refreshes
 * CurrentItemAvailable. Closing goes through CloseDialogWithResult, which stores DialogResult
 * before raising RequestCloseDialog so that a listener can read the result.
 */
using Forooshgah.Service;
using Microsoft.Win32;
using Mercury.Framework;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.ViewModel.Core
{
    abstract class EntityViewModel<T> : Screen, IWindowsDialogViewModel
        where T : EntityObject
    {
        T _currentItem;
        bool _isDialog;
        public override bool HasPermission { get; }
        public IRepository<T> Repository { get; protected set; }
        public bool IsDialog
        {
            get => _isDialog;
            set => _isDialog = value;
        }
        /// <summary>
        /// Each of these three returns the one shared Singletone instance, so every subclass uses
        /// the same service objects.
        /// </summary>
        protected static INavigationService Navigation { get => Singletone<NavigationService>.Instance; }
        protected static IInteractionService Interaction { get => Singletone<InteractionService>.Instance; }
        protected static INotificationService Notification { get => Singletone<NotificationService>.Instance; }
        /// <summary>
        /// The lifted comparison is false when CurrentItem is null, so deleting needs an item whose
        /// ID is at least 1; an ID of 0 turns deletion off.
        /// </summary>
        public override bool CanDelete => base.CanDelete && CurrentItem?.ID > 0;
        protected EntityViewModel(IRepository<T> repository)
        {
            Repository = repository;
        }
        public bool CurrentItemAvailable => _currentItem != null;
        public T CurrentItem
        {
            get => _currentItem;
            set
            {
                // Follow-up work runs only when Set returns true. CurrentItemAvailable is computed
                // from the field, so it needs its own notification.
                if (Set(ref _currentItem, value))
                {
                    OnCurrentItemChanged();
                    RaisePropertyChanged(nameof(CurrentItemAvailable));
                }
            }
        }
        protected virtual void OnCurrentItemChanged() { }
        protected static System.Windows.Forms.DialogResult ShowDialog(IScreen screen)
        {
            // The screen must be a ViewModel, otherwise the cast throws InvalidCastException.
            return new Service.WindowDialogService().ShowDialog(screen.Title, (ViewModel)screen, true, true, true, ResizeMode.CanResizeWithGrip, WindowState.Normal);
        }

        public event EventHandler RequestCloseDialog;
        public System.Windows.Forms.DialogResult DialogResult { get; set; }

        protected void CloseDialogWithResult(System.Windows.Forms.DialogResult result)
        {
            DialogResult = result;
            OnRequestCloseDialog();
        }

        protected virtual void OnRequestCloseDialog()
        {
            RequestCloseDialog?.Invoke(this, EventArgs.Empty);
        }
        public bool Rahandazi => ForooshgahContext.Rahandazi;
    }
}
