/*
 * Installs application-wide key handlers. Up and Down move focus out of text and password boxes.
 * In a RadGridView, Enter commits the current edit while other keys mark it as pending. The commit
 * state and the last grid that received a key are static and shared by every grid, and
 * CheckTryToCommit and CancelEdit act on that grid.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Forooshgah.ElementsController
{
    class ControlManager : RadWindow, IControlManager
    {
        public static bool IsCommited
        {
            get
            {
                return _isCommited;
            }
        }

        public static bool IsEdit
        {
            get
            {
                return _isEdit;
            }
        }

        static bool _isCommited = true;
        static bool _isEdit = false;
        /// <summary>
        /// Last grid that received a key; null until then, in which case CheckTryToCommit and
        /// CancelEdit do nothing.
        /// </summary>
        static RadGridView kalaGrid;

        static void TextBoxKeyEventHandler(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Down: ((FrameworkElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Down)); break;
                case Key.Up: ((FrameworkElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Up)); break;
            }
        }

        public static void CheckTryToCommit()
        {
            if (kalaGrid != null)
            {
                CommitedAction();
            }
        }

        /// <summary>
        /// With a row in edit, the edit is committed and then cancelled if that fails. Otherwise an
        /// edit is begun and committed at once, and _isCommited takes the result of BeginEdit.
        /// </summary>
        static void CommitedAction()
        {
            if (kalaGrid.RowInEditMode != null)
            {
                _isCommited = kalaGrid.CommitEdit();
                if (!_isCommited)
                {
                    kalaGrid.CancelEdit();
                    return;
                }
            }
            else
            {
                _isCommited = kalaGrid.BeginEdit();
                if (_isCommited)
                {
                    kalaGrid.CommitEdit();
                }
            }
        }
        public static void CancelEdit()
        {
            if (kalaGrid == null)
            {
                return;
            }

            kalaGrid.CancelEdit();
            _isCommited = true;
            _isEdit = false;
        }

        static void RadGridViewKeyEventHandler(object sender, KeyEventArgs e)
        {
            kalaGrid = (RadGridView)sender;
            if (e.Key == Key.Return && !kalaGrid.IsReadOnly)
            {
                // Enter is marked handled so the grid's own Enter handling does not run.
                e.Handled = true;

                CommitedAction();

                if (!_isCommited)
                {
                    // After a failed commit the edit is dropped and the flag reset, so the grid is
                    // not left marked as uncommitted.
                    kalaGrid.CancelEdit();
                    _isCommited = true;
                }
            }
            else if (e.Key == Key.Left)
            {
                if (kalaGrid.CurrentCellInfo?.Column == kalaGrid.Columns.LastOrDefault(x => x.IsVisible))
                {
                    // Left is swallowed only on the last visible column.
                    e.Handled = true;
                }
            }
            else
            {
                // Any other key, arrows and Tab included, marks the grid as being edited and not
                // committed.
                _isEdit = true;
                _isCommited = false;
            }
        }

        public void RegisterEvent(Type TypeOfControl)
        {
            if (TypeOfControl == typeof(TextBox))
            {
                // The final true registers the handler for already handled events too, so it runs
                // for every instance of the type.
                EventManager.RegisterClassHandler(typeof(TextBox), PreviewKeyDownEvent, new KeyEventHandler(TextBoxKeyEventHandler), true);
            }
            else if (TypeOfControl == typeof(PasswordBox))
            {
                EventManager.RegisterClassHandler(typeof(PasswordBox), PreviewKeyUpEvent, new KeyEventHandler(TextBoxKeyEventHandler), true);
            }
            else if (TypeOfControl == typeof(RadGridView))
            {
                EventManager.RegisterClassHandler(typeof(RadGridView), PreviewKeyDownEvent, new KeyEventHandler(RadGridViewKeyEventHandler), true);
            }
        }
    }
}
