/*
 * Provides the base for screens that edit one entity through a repository. The constructor loads
 * the entity by id, or creates a new one when the id is zero, and places it in CurrentItem. Save
 * persists it, logs it and shows a message. Delete asks for confirmation, removes the entity,
 * navigates back and starts a fresh one. Closing asks the user about unsaved edits. SaveAndClose
 * and SaveAndNew chain Save with returning to the list or starting over. pageId, recorded by
 * CurrentTabId, is passed on when navigating back to the list.
 */
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Service;
using Forooshgah.ViewModel.Dialog;
using Mercury.Framework;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Forooshgah.ViewModel.Core
{
    /// <summary>
    /// T must derive from EntityObject. Repository, CurrentItem, CanDelete and CanEdit come from
    /// EntityViewModel&lt;T&gt;.
    /// </summary>
    internal abstract class SingleEntityViewModel<T> : EntityViewModel<T>
        where T : EntityObject
    {

        #region Overrides of EntityViewModel<T>

        /// <summary>
        /// Supplies the list screen that GoBackToList navigates to when the view is not a dialog.
        /// </summary>
        protected abstract EntityListViewModel<T> CreateListViewModel();

        /// <summary>
        /// CanDelete depends on the current item, so bindings must be told to re-read it whenever
        /// the item is replaced.
        /// </summary>
        protected override void OnCurrentItemChanged()
        {
            RaisePropertyChanged(nameof(CanDelete));
        }

        /// <summary>
        /// Runs in this order: the CanDelete check, the user's confirmation, the repository delete,
        /// the log entry, the notification, navigating back, and finally New(), which replaces
        /// CurrentItem. Only ApplicationException is caught and reported; other exceptions
        /// propagate.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }

            if (!Interaction.DeleteConfirm())
            {
                return;
            }
            try
            {
                Repository.Delete(CurrentItem);
                // This logs the same object that was just deleted, before New() replaces it.
                AddLog(CurrentItem, LogModeAction.Delete);
                Notification.DeleteSuccessful();
                Navigation.GoBack();
                New();
            }
            catch (ApplicationException war)
            {
                Notification.Error(war.Message);
                LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_EntityListViewModel), MethodInfo.GetCurrentMethod().Name, war.Message,war.StackTrace));

            }
        }

        /// <summary>
        /// Loading happens in the constructor, so CurrentItem is set before any command can run.
        /// </summary>
        protected SingleEntityViewModel(int id, IRepository<T> repository)
            : base(repository)
        {
            OnCreate(id);
        }

        /// <summary>
        /// Example: id 12 loads entity 12 through FindById; id 0, the default, asks the repository
        /// for a new unsaved entity.
        /// </summary>
        protected void OnCreate(int id = 0)
        {
            CurrentItem = id != 0 ? Repository.FindById(id) : Repository.CreateNew();
        }

        /// <summary>
        /// Returning true lets the view close. An unchanged item closes without a prompt, and so
        /// does an item the user cannot edit. Otherwise the dialog decides: Cancel keeps the view
        /// open, No closes and discards the edits, and Yes closes only if Save succeeds. Any other
        /// result throws.
        /// </summary>
        public override bool Closing()
        {
            if (!CurrentItem.AnyPropertyChanged)
            {
                return true;
            }

            if (!CanEdit)
            {
                return true;
            }

            var sabtOpration = new ConfirmViewModel();
            WindowDialogService windowDialogService = new WindowDialogService();

            var result = windowDialogService.ShowDialog("تأییدیه", sabtOpration, false, resizeMode: ResizeMode.CanResizeWithGrip);


            switch (result)
            {
                case System.Windows.Forms.DialogResult.Cancel:
                    return false;

                case System.Windows.Forms.DialogResult.No:
                    return true;

                case System.Windows.Forms.DialogResult.Yes:
                    return Save();

                default:
                    throw ExceptionHelper.UnexpectedValue(result);
            }
        }

        /// <summary>
        /// Returns false without touching the repository when no current item is available.
        /// Otherwise it returns the repository's result. Success logs the item, shows a message and
        /// refreshes CanDelete, since a saved item may now be deletable. Failure shows an error for
        /// that item.
        /// </summary>
        public virtual bool Save()
        {
            if (!CurrentItemAvailable)
            {
                return false;
            }

            var result = Repository.Save(CurrentItem);

            if (result)
            {
                AddLog(CurrentItem, LogModeAction.Save);
                PersianRadWindow.SuccessfulSaveMessage();
                RaisePropertyChanged(nameof(CanDelete));
            }
            else
            {
                PersianRadWindow.SaveError(CurrentItem);
            }

            return result;
        }

        /// <summary>
        /// Each pairing of entity type and action below writes one information entry. Entity types
        /// not listed here, and actions other than Save and Delete, produce no log.
        /// </summary>
        private void AddLog(T currentItem, LogModeAction action)
        {
            if(currentItem is Kala && action == LogModeAction.Save)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Add New Kala Item {(currentItem as Kala).Onvan} with ghamate Kharid {(currentItem as Kala).Gheymat} and ghamate foroosh {(currentItem as Kala).GhabelForoosh}" + $"and ghamate hamkar {(currentItem as Kala).GheymatHamkar} and ghamate omdeh {(currentItem as Kala).GheymatOmdeh} and ghamate sayer {(currentItem as Kala).Gheymat4} with vahed {(currentItem as Kala).Vahed}"));

            if (currentItem is GoroohKala && action == LogModeAction.Save)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Add New Kala Item {(currentItem as GoroohKala).Onvan} with ID {(currentItem as GoroohKala).ID}"));

            if (currentItem is VahedKala && action == LogModeAction.Save)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Add New Vahed Item {(currentItem as VahedKala).Onvan} with Code vahed {(currentItem as VahedKala).Code}"));

            if (currentItem is Kala && action == LogModeAction.Delete)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Add New Kala Item {(currentItem as Kala).Onvan} with ghamate Kharid {(currentItem as Kala).Gheymat} and ghamate foroosh {(currentItem as Kala).GhabelForoosh}" + $"and ghamate hamkar {(currentItem as Kala).GheymatHamkar} and ghamate omdeh {(currentItem as Kala).GheymatOmdeh} and ghamate sayer {(currentItem as Kala).Gheymat4} with vahed {(currentItem as Kala).Vahed}"));

            if (currentItem is GoroohKala && action == LogModeAction.Delete)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Add New Kala Item {(currentItem as GoroohKala).Onvan} with ID {(currentItem as GoroohKala).ID}"));

            if (currentItem is VahedKala && action == LogModeAction.Delete)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Add New Vahed Item {(currentItem as VahedKala).Onvan} with Code vahed {(currentItem as VahedKala).Code}"));

            if (currentItem is TarafHesabBirooni && action == LogModeAction.Save)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), "Add New Taraf Hesab Item with name = " + (currentItem as TarafHesabBirooni).Nam + " and name khanevadegi = " + (currentItem as TarafHesabBirooni).NamKhanevadegi));

            if (currentItem is TarafHesabBirooni && action == LogModeAction.Delete)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), "Delete Taraf Hesab Item with name = " + (currentItem as TarafHesabBirooni).Nam + " and name khanevadegi = " + (currentItem as TarafHesabBirooni).NamKhanevadegi));

            if(currentItem is Bank && action == LogModeAction.Delete)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Delete Bank Item with name = {(currentItem as Bank).NamBank} and shenaseh bank = {(currentItem as Bank).ShenasehBank}"));

            if (currentItem is Bank && action == LogModeAction.Save)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Add New Bank Item with name = {(currentItem as Bank).NamBank} and shenaseh = {(currentItem as Bank).ShenasehBank}"));


            if (currentItem is DastehDaryaftPardakht && action == LogModeAction.Delete)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Delete Dasteh Daryaft o pardakht with Onvan = {(currentItem as DastehDaryaftPardakht).Onvan} and Group = {(currentItem as DastehDaryaftPardakht).Onvan}"));

            if (currentItem is DastehDaryaftPardakht && action == LogModeAction.Save)
                LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_RelayCommandActions), $"Add New Dasteh Daryaft o pardakht with Onvan = {(currentItem as DastehDaryaftPardakht).Onvan} and Group = {(currentItem as DastehDaryaftPardakht).GoroohDaryaftPardakht}"));
        }

        /// <summary>
        /// Bound to Ctrl+Shift+S. The view returns to the list only when the save succeeds.
        /// </summary>
        [KeyMapping(Key.S, ModifierKeys.Control | ModifierKeys.Shift)]
        public virtual void SaveAndClose()
        {
            if (Save())
            {
                GoBackToList();
            }
        }

        /// <summary>
        /// Remembers the tab id so that GoBackToList can reopen the list on the same page.
        /// </summary>
        public override int CurrentTabId(int id)
        {
            pageId = id;
            return base.CurrentTabId(id);
        }

        /// <summary>
        /// Stays 0 until CurrentTabId has been called.
        /// </summary>
        private int pageId;

        /// <summary>
        /// Inside a dialog, this closes the dialog with OK instead of navigating. Otherwise it
        /// creates a new list view model on each call.
        /// </summary>
        protected void GoBackToList()
        {
            if (IsDialog)
            {
                CloseDialogWithResult(System.Windows.Forms.DialogResult.OK);
                return;
            }

            Navigation.NavigateTo(CreateListViewModel(), pageId: pageId);
        }

        /// <summary>
        /// Bound to Ctrl+N. Any unsaved edits are dropped without a prompt, because OnCreate()
        /// simply replaces CurrentItem with a new entity.
        /// </summary>
        [KeyMapping(Key.N, ModifierKeys.Control)]
        public virtual void New()
        {
            OnCreate();
        }

        /// <summary>
        /// Stored inverted: the field holds the negation. With the field at its default of false,
        /// the property reads true; setting the property to false stores true.
        /// </summary>
        public bool OnvanKalaFocus { get => !onvanKalaFocus; set => onvanKalaFocus = !value;}
        private bool onvanKalaFocus;

        /// <summary>
        /// Bound to Ctrl+S. A new entity is started only after a successful save.
        /// </summary>
        [KeyMapping(Key.S, ModifierKeys.Control)]
        public virtual void SaveAndNew()
        {
            if (Save())
            {
                New();
            }
        }

        #endregion
    }
}
