/*
 * Backs a screen that sends text messages through the sms.ir client. The constructor loads the
 * user's SmsIrSetting. The user can check the API key and sender number with a test message, then
 * send a typed message to chosen contacts. SelectedContacts holds those contacts: the picker and
 * edit dialogs replace it with a new collection, while removal changes it in place. Settings are
 * saved through a new SessionHandler each time, and only after Validate marks them valid. Every
 * send reads ApiKey and SmsNumber from CurrentSmsIrSetting, so that setting must be loaded first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using Forooshgah.UIModel;
using GalaSoft.MvvmLight;
using Forooshgah.Helper;
using System.Windows.Forms;
using Forooshgah.Service;
using IPE.SmsIrClient;
using Mercury.Framework;
using Telerik.Windows.Controls;

namespace Forooshgah.ViewModel.Setting
{
    public class SendSMSViewModel: ViewModel
    {
        private SmsIrSetting _currentSmsIrSetting;
        private string _mobileNmber;
        private string _textMessage;
        private string _textSubject;
        /// <summary>
        /// Starts as an empty collection, so the Count checks in SendSMSAction have a collection to
        /// test on first use.
        /// </summary>
        private ObservableCollection<TarafHesabBirooni> _selectedContacts = new ObservableCollection<TarafHesabBirooni>();

        public FrooshgahRelayCommand ActivateSmsIrCommand { get; set; }
        public FrooshgahRelayCommand SendSMSCommand { get; set; }
        public FrooshgahRelayCommand ShowHelpCommand { get; set; }
        public FrooshgahRelayCommand ShowFactorHelpCommand { get; set; }
        public FrooshgahRelayCommand SaveTextMessageCommand { get; set; }
        public FrooshgahRelayCommand OpenContactListCommand { get; set; }
        public FrooshgahRelayCommand SaveDefaultMessagesCommand { get; set; }
        public FrooshgahRelayCommand<TarafHesabBirooni> RemoveContactCommand { get; set; }
        public FrooshgahRelayCommand<TarafHesabBirooni> EditContactCommand { get; set; }

        public SendSMSViewModel()
        {
            ActivateSmsIrCommand = new FrooshgahRelayCommand(ActivateSmsIrAction);
            SendSMSCommand = new FrooshgahRelayCommand(SendSMSAction);
            ShowHelpCommand = new FrooshgahRelayCommand(ShowHelpAction);
            ShowFactorHelpCommand = new FrooshgahRelayCommand(ShowFactorHelpAction);
            SaveTextMessageCommand = new FrooshgahRelayCommand(SaveTextMessageAction);
            OpenContactListCommand = new FrooshgahRelayCommand(OpenContactListAction);
            SaveDefaultMessagesCommand = new FrooshgahRelayCommand(SaveDefaultMessagesAction);
            RemoveContactCommand = new FrooshgahRelayCommand<TarafHesabBirooni>(RemoveContactAction);
            EditContactCommand = new FrooshgahRelayCommand<TarafHesabBirooni>(EditContactAction);
            
            // The settings are read once, in a short-lived session, so every command can use
            // CurrentSmsIrSetting straight after construction.
            using (SessionHandler sh = new SessionHandler(false, false, false, false, false))
            {
                CurrentSmsIrSetting =
                            sh.Session.GetUserSettings<SmsIrSetting>(null);
            }
        }

        void ShowFactorHelpAction(object obj) => PersianRadWindow.Message("برای وارد کردن عنوان مشتری (آقا/خانم) در موقعیت دلخواه از متن تگ #عنوان ،\n برای نام تگ #نام، برای نام خانوادگی تگ #خانوادگی و برای شماره فاکتور تگ #شماره،\n برای تاریخ تگ #تاریخ  و برای قیمت تگ #قیمت را وارد کنید.");

        void SaveDefaultMessagesAction(object obj)
        {
            using (var sh = new SessionHandler(false, false, false, false, false))
            {
                // Validate must run before IsValid is read; when it fails, SaveError is called and
                // nothing is saved or flushed.
                CurrentSmsIrSetting.Validate();
                if (!CurrentSmsIrSetting.IsValid)
                {
                    CurrentSmsIrSetting.SaveError();
                    return;
                }
                sh.Session.SaveUserSettings(CurrentSmsIrSetting);
                sh.Session.Flush();
            }
        }

        /// <summary>
        /// Lists the three placeholder tags that SendSMSAction replaces for each contact.
        /// </summary>
        void ShowHelpAction(object obj) => PersianRadWindow.Message("برای وارد کردن عنوان مشتری (آقا/خانم) در موقعیت دلخواه از متن تگ #عنوان ،\n برای نام تگ #نام و برای نام خانوادگی تگ #خانوادگی  را وارد کنید.");

        public SmsIrSetting CurrentSmsIrSetting
        {
            get => _currentSmsIrSetting;
            set => Set(ref _currentSmsIrSetting, value);
        }
        public string MobileNumber
        {
            get => _mobileNmber;
            set => Set(ref _mobileNmber, value);
        }
        public string TextMessage
        {
            get => _textMessage;
            set => Set(ref _textMessage, value);
        }
        public string TextSubject
        {
            get => _textSubject;
            set => Set(ref _textSubject, value);
        }

        public ObservableCollection<TarafHesabBirooni> SelectedContacts
        {
            get => _selectedContacts;
            // Replacing the collection goes through Set, which both dialogs use.
            // RemoveContactAction instead edits the existing collection.
            set => Set(ref _selectedContacts, value);
        }

        async void ActivateSmsIrAction(object obj)
        {
            try
            {
                // An SmsNumber of "0" is rejected the same way as a blank one. All four values
                // must be filled before anything is sent.
                if (string.IsNullOrWhiteSpace(CurrentSmsIrSetting.ApiKey) || string.IsNullOrWhiteSpace(CurrentSmsIrSetting.SmsNumber) || CurrentSmsIrSetting.SmsNumber == "0" || string.IsNullOrWhiteSpace(MobileNumber))
                {
                    PersianRadWindow.Error("لطفا فیلدهای خالی را پر کنید");
                    return;
                }
                var smsIr = new SmsIr(CurrentSmsIrSetting.ApiKey);
                // MobileNumber is split on commas with no trimming, so "a,b" yields two recipients
                // and "a, b" yields "a" and " b".
                var numberArray = MobileNumber.Split(',').ToArray();
                // Convert.ToInt64 throws on a sender number that is not numeric. The catch below
                // shows that message, and the settings are not saved.
                await smsIr.BulkSendAsync(Convert.ToInt64(CurrentSmsIrSetting.SmsNumber), "تست سامانه پیامکی نمونه", numberArray);
                PersianRadWindow.Message("پیامک ارسال شد");
                // Settings are saved only after the test send completes. Any exception from the
                // send skips this block.
                using (var sh = new SessionHandler(false, false, false, false, false))
                {
                    CurrentSmsIrSetting.Validate();
                    if (!CurrentSmsIrSetting.IsValid)
                    {
                        CurrentSmsIrSetting.SaveError();
                        return;
                    }
                    sh.Session.SaveUserSettings(CurrentSmsIrSetting);
                    sh.Session.Flush();
                }
            }
            catch (Exception ex)
            {
                PersianRadWindow.Error(ex.Message);
            }
        }

        async void SendSMSAction(object obj)
        {
            // An empty message with contacts selected is rejected here. With no contacts, the next
            // check rejects the send whatever the text is.
            if (string.IsNullOrEmpty(TextMessage) && SelectedContacts.Count > 0)
            {
                PersianRadWindow.Error("متن پیام خالی است!");
                return;
            }
            if (SelectedContacts.Count == 0)
            {
                PersianRadWindow.Error("لطفا حداقل یک مشتری انتخاب کنید!");
                return;
            }
            try
            {
                // If the text has none of the three tags, one bulk call sends the same text to
                // every contact's TelephoneHamrah.
                if (!TextMessage.Contains("#عنوان") && !TextMessage.Contains("#نام") && !TextMessage.Contains("#خانوادگی"))
                {
                    var smsIr = new SmsIr(CurrentSmsIrSetting.ApiKey);
                    var numberArray = SelectedContacts.Select(x => x.TelephoneHamrah).ToArray();
                    await smsIr.BulkSendAsync(Convert.ToInt64(CurrentSmsIrSetting.SmsNumber), TextMessage, numberArray);
                    PersianRadWindow.Message("پیامک ارسال شد");
                    return;
                }
                    
                // If any tag is present, each contact gets its own message and its own call. An
                // exception part-way through stops the loop: earlier contacts have already been
                // sent to, and the success message is not shown.
                foreach (var contact in SelectedContacts)
                {
                    // For a ShakhsHaghighi whose Jensiyat is آقا, the tag becomes "آقای"; any
                    // other Jensiyat value gives "خانم". No Jensiyat, or a contact that is not a
                    // ShakhsHaghighi, gives an empty string.
                    var temp = TextMessage.Replace("#عنوان", contact is ShakhsHaghighi shakhs ? shakhs.Jensiyat.HasValue ? shakhs.Jensiyat.Value == Jensiyat.آقا ? "آقای" : "خانم" : "" : "");
                    // Nam is used for every contact type.
                    temp = temp.Replace("#نام", contact.Nam);
                    // Only ShakhsHaghighi contacts supply a surname; all others get an empty
                    // string.
                    temp = temp.Replace("#خانوادگی", contact is ShakhsHaghighi shakhs2 ? shakhs2.NamKhanevadegi : "");
                    var smsIr = new SmsIr(CurrentSmsIrSetting.ApiKey);
                    await smsIr.BulkSendAsync(Convert.ToInt64(CurrentSmsIrSetting.SmsNumber), temp,
                        new[] {contact.TelephoneHamrah});
                }
                PersianRadWindow.Message("پیامک ارسال شد");
            }
            catch (Exception ex)
            {
                PersianRadWindow.Error(ex.Message);
            }
        }

        void SaveTextMessageAction(object obj)
        {
            
        }

        void EditContactAction(TarafHesabBirooni contact)
        {
            // Without the NewTarafHesab permission, the method returns silently before opening any
            // dialog.
            if (!PermissionHandler.HasPermission(Permissions.NewTarafHesab))
                return;
            if (contact == null)
                return;
            WindowDialogService service = new WindowDialogService();
            var vm = new BaseTable.TarafHesabViewModel(contact.ID, "") { IsDialog = true };
            // If the dialog does not close with OK, the list is left as it was.
            if (service.ShowDialog("طرف حساب", vm, resizeMode: ResizeMode.CanResizeWithGrip) != DialogResult.OK)
                return;

            // After an edit, every selected contact is reloaded by ID from
            // DisposableTarafHesabBirooni, so the list holds the edited data rather than the old
            // objects.
            var selectedContactsIds = SelectedContacts.Select(x => x.ID).ToList();
            SelectedContacts = new ObservableCollection<TarafHesabBirooni>(ForooshgahContext.DisposableTarafHesabBirooni.Where(k => selectedContactsIds.Contains(k.ID)).ToList());
        }
        void RemoveContactAction(TarafHesabBirooni contact)
        {
            // The Contains guard makes a null or absent contact a no-op.
            if (contact != null && _selectedContacts.Contains(contact))
            {
                _selectedContacts.Remove(contact);
            }
        }
        void OpenContactListAction(object obj)
        {
            // The dialog receives the IDs of the current selection. Only an OK result replaces
            // SelectedContacts with the dialog's list; cancelling leaves it unchanged.
            var vm = new Dialog.SelectContactsViewModel(SelectedContacts.Select(x => x.ID).ToList());
            WindowDialogService service = new WindowDialogService();
            if (service.ShowDialog("انتخاب طرف حساب", vm) != DialogResult.OK)
                return;
            SelectedContacts =
                new ObservableCollection<TarafHesabBirooni>(vm.SelectedContacts);
        }
    }
}
