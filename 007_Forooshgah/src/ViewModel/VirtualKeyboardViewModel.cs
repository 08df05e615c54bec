/*
 * Backs an on-screen keyboard whose buttons all bind to PressAndRelease, passing a key position or
 * a negative control code as a string. The indexer supplies each button's caption from the current
 * language and shift state. Toggling shift or language raises a change for every property so all
 * captions refresh. A press finds the window that owns the keyboard dialog and refocuses its
 * focused element. It then either types the caption through SendKeys on a background task or
 * routes a synthetic KeyDown for control keys.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Forooshgah.ViewModel
{
    public class VirtualKeyboardViewModel : ViewModel, Service.IWindowsDialogViewModel
    {
        public enum LanguageEnum
        {
            English,
            Farsi
        }

        public override bool HasPermission => true;

        /// <summary>
        /// The layout strings are read by key position, so the same index picks the matching key
        /// from whichever of the four strings is active.
        /// </summary>
        private string english = "`1234567890-=qwertyuiop[]\\asdfghjkl;'zxcvbnm,./";
        private string englishShift = "~!@#$%^&*()_+QWERTYUIOP{}|ASDFGHJKL:\"ZXCVBNM<>?";

        private string farsi = "÷1234567890-=ضصثقفغعهخحجچپشسیبلاتنمکگظطزرذدئو./";
        private string farsiShift = "×!@#$%^&*)(_+ًٌٍ ،؛,][\\}{|َُِّۀآـ«»:\"ةيژؤإأء<>؟";

        private bool shift = false;
        private LanguageEnum _language;

        public VirtualKeyboardViewModel(LanguageEnum language)
        {
            _language = language;
            PressAndRelease = new UIModel.FrooshgahRelayCommand<string>(PressAndReleaseKeyOnVirtualKeboardAction);
        }

        /// <summary>
        /// XAML can bind captions by position; for example, index 1 gives "1" in unshifted English
        /// and "!" with shift on.
        /// </summary>
        public string this[int pos]
        {
            get { return GetCaption(pos); }
        }
        private string GetCaption(int pos)
        {
            switch (_language)
            {
                case LanguageEnum.English:
                    return shift ? englishShift[pos].ToString() : english[pos].ToString();
                case LanguageEnum.Farsi:
                    return shift ? farsiShift[pos].ToString() : farsi[pos].ToString();
                default:
                    // Any language value other than the two handled cases throws.
                    throw ExceptionHelper.UnexpectedValue(_language);
            }
        }

        public UIModel.FrooshgahRelayCommand<string> PressAndRelease { get; set; }

        public void PressAndReleaseKeyOnVirtualKeboardAction(string key)
        {
            // The main window is the default target, but if a keyboard dialog is open its Owner is
            // used instead, so that input reaches the window behind the keyboard.
            ContentControl owner = Application.Current.MainWindow;
            foreach(Window item in Application.Current.Windows)
            {
                if((item as Window)?.Content is View.Dialog.WindowDialog w && w.DataContext is VirtualKeyboardViewModel)
                {
                    owner = w.Owner;
                    break;
                }
            }
            var focusedElement = FocusManager.GetFocusedElement(owner);
            if (focusedElement != null)
            {
                // SelectAllOnFocus is cleared on the hosting TextField before the element is
                // refocused.
                if ((focusedElement as TextBox)?.Parent is CustomControl.Field field && field.TemplatedParent is CustomControl.TextField tfield)
                    tfield.SelectAllOnFocus = false;
                (focusedElement).Focus();
            }
            // The key must parse as an integer, or int.Parse throws; values of zero or more are
            // caption positions.
            if (int.Parse(key) >= 0)
            {
                // GetCaption runs inside the task, so it reads shift and language when the task
                // executes. SendWait blocks only the pool thread.
                Task.Run(() => System.Windows.Forms.SendKeys.SendWait(EscapeForSendKeys(GetCaption(int.Parse(key)))));
            }
            else
            {
                // Codes -3 and -5 both toggle shift and -6 swaps language. Any other negative code
                // does nothing.
                switch (int.Parse(key))
                {
                    case -1:
                        SendKey(Key.Back);
                        break;
                    case -2:
                        SendKey(Key.Tab);
                        break;
                    case -4:
                        SendKey(Key.Enter);
                        break;
                    case -7:
                        SendKey(Key.Space);
                        break;
                    case -3:
                    case -5:
                        shift = !shift;
                        // An empty property name marks every property as changed, which
                        // re-evaluates all indexer bindings.
                        RaisePropertyChanged("");
                        break;
                    case -6:
                        if (_language == LanguageEnum.English)
                            _language = LanguageEnum.Farsi;
                        else if (_language == LanguageEnum.Farsi)
                            _language = LanguageEnum.English;
                        RaisePropertyChanged("");
                        break;
                }
            }
        }

        /// <summary>
        /// SendKeys treats these characters as syntax, so each is wrapped in braces to be typed
        /// literally; for example, "(" becomes "{(}".
        /// </summary>
        private static string EscapeForSendKeys(string text)
        {
            var builder = new StringBuilder();
            foreach (char c in text)
            {
                if ("+^%~(){}[]".IndexOf(c) >= 0)
                    builder.Append('{').Append(c).Append('}');
                else
                    builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Only a KeyDown is raised, through InputManager, to the element with keyboard focus.
        /// Nothing is sent when there is no keyboard device or active presentation source.
        /// </summary>
        private static void SendKey(Key key)
        {
            if (Keyboard.PrimaryDevice != null)
                if (Keyboard.PrimaryDevice.ActiveSource != null)
                {
                    KeyEventArgs keyEvent = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, key);
                    keyEvent.RoutedEvent = Keyboard.KeyDownEvent;
                    InputManager.Current.ProcessInput(keyEvent);
                }
        }

        public event EventHandler RequestCloseDialog;

        public System.Windows.Forms.DialogResult DialogResult { get; private set; }
    }
}
