/*
 * Turns a XAML event attribute into a handler that finds a named action on a view model and runs
 * it. When the event fires, the handler logs button clicks, then climbs the visual tree from the
 * sender. At each ancestor whose DataContext is a new ViewModel, it builds an argument according
 * to Parameter and calls Execute(Name, argument). It stops at the first view model that reports
 * success. If it reaches the root without a success, it throws.
 */
#region

using Forooshgah.Common;
using Forooshgah.Log.Logger;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls;

#endregion

namespace Forooshgah.ViewModel.Core.Markup
{
    public class ActionExtension : MarkupExtension
    {
        /// <summary>
        /// Action name passed to ViewModel.Execute at each level of the tree walk.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Chooses what is handed to the action: the event args, the event source's DataContext,
        /// the sender's selected item, or the current element's DataContext.
        /// </summary>
        public ActionParameter Parameter { get; set; }

        public ActionExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new RoutedEventHandler((s, e) =>
            {
                var element = s as FrameworkElement;
                if (element == null)
                {
                    return;
                }

                var button = s as ButtonBase;
                if (button != null)
                {
                    // If the content's string form splits into more than five comma-separated
                    // parts, a fixed message is logged instead of the content text.
                    if ((button.Content?.ToString() ?? string.Empty).Split(',').Length > 5)
                        LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_ActionExtension), MethodInfo.GetCurrentMethod().Name, "User Clicked on Button that include Picture Content"));
                    else
                        LogManager.Instance.ForooshgahLog(new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_ActionExtension), MethodInfo.GetCurrentMethod().Name, $"User Clicked on {button.Content}"));
                }

                // Holds the last view model that was tried and failed, so that ancestors
                // inheriting the same DataContext object are not asked again.
                object lastDataContext = null;
                for (; ; )
                {
                    var dataContext = element.DataContext;
                    // This is a reference comparison, so each distinct view model object is asked
                    // at most once per walk.
                    if (dataContext != lastDataContext)
                    {
                        var propertyNotificationViewModel = dataContext as ViewModel;
                        if (propertyNotificationViewModel != null)
                        {
                            object parameter;

                            switch (Parameter)
                            {
                                case ActionParameter.EventArgs:
                                    parameter = e;
                                    break;
                                case ActionParameter.SourceDataContext:
                                    // If e.Source is not a FrameworkElement, this falls back to
                                    // the default branch.
                                    var source = e.Source as FrameworkElement;
                                    if (source == null)
                                    {
                                        goto default;
                                    }
                                    parameter = source.DataContext;
                                    break;
                                case ActionParameter.SelectedItem:
                                    // The selection is read from the original sender, not from the
                                    // current ancestor. RadGridView is checked first, then
                                    // RadListBox, then any Selector; anything else falls back to
                                    // the default branch.
                                    var gridView = s as RadGridView;
                                    if (gridView != null)
                                        parameter = gridView.SelectedItem;
                                    else
                                    {
                                        var listBox = s as RadListBox;
                                        if (listBox != null)
                                            parameter = listBox.SelectedItem;
                                        else
                                        {
                                            var selector = s as Selector;
                                            if (selector != null)
                                                parameter = selector.SelectedItem;
                                            else
                                                goto default;
                                        }
                                    }
                                    break;
                                case ActionParameter.Default:
                                default:
                                    // `element` moves up the tree, so on later iterations this is
                                    // the ancestor's DataContext, which is the view model being
                                    // asked.
                                    parameter = element.DataContext;
                                    break;
                            }

                            if (propertyNotificationViewModel.Execute(Name, parameter))
                            {
                                // This break sits outside the switch, so it leaves the for loop
                                // and ends the handler.
                                break;
                            }

                            lastDataContext = propertyNotificationViewModel;
                        }
                    }

                    // Non-FrameworkElement parents also become null here, so the walk ends at the
                    // first such parent as well as at the root.
                    element = VisualTreeHelper.GetParent(element) as FrameworkElement;
                    if (element == null)
                    {
                        throw new InvalidOperationException("Action '" + Name + "' not found.");
                    }
                }
            });
        }
    }
}
