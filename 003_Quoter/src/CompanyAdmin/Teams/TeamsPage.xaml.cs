/*
 * Makes the unallocated-users list both a drag source and a drop target, so users can move between
 * it and the team grids in TeamControl. Drags from here pack the item under "DragData", the key
 * TeamControl reads, and drops here read that same key. Dropping a member detaches it from its
 * current team and adds it to the TeamsViewModel's UnallocatedUsers. Clicking inside the team list
 * selects the team under the mouse.
 */
using Quoter.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.DragDrop;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;

namespace Quoter.CompanyAdmin.Teams
{
    /// <summary>
    /// Interaction logic for TeamsPage.xaml
    /// </summary>
    public partial class TeamsPage : UserControl
    {
        public TeamsPage()
        {
            InitializeComponent();
            DragDropManager.AddDragInitializeHandler(listUnallocated, OnUnallocated_DragInitialize);
            DragDropManager.AddPreviewDropHandler(listUnallocated, OnDropToUnallocated);
            DragDropManager.AddPreviewGiveFeedbackHandler(listUnallocated, OnGiveFeedbackAllowed);
        }
        private void OnGiveFeedbackAllowed(object? sender, GiveFeedbackEventArgs e)
        {
            e.SetCursor(System.Windows.Input.Cursors.Arrow);
            e.Handled = true;
        }

        private void OnDropToUnallocated(object sender, DragEventArgs e)
        {
            var data = DragDropPayloadManager.GetDataFromObject(e.Data, "DragData");
            if (data != null)
            {
                var member = data as TeamMemberViewModel;
                if (member != null)
                {
                    var vm = DataContext as TeamsViewModel;
                    // A member already in the list is skipped, so dropping an unallocated user
                    // back on its own list adds no duplicate.
                    if (!vm.UnallocatedUsers.Contains(member))
                    {
                        // If CurrentTeam is null, the member is only added to the list.
                        member.CurrentTeam?.Remove(member);
                        vm.UnallocatedUsers.Add(member);
                    }
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Uses the same payload key and drag visual as TeamControl's drag start, so drops on
        /// either side read the item the same way.
        /// </summary>
        private void OnUnallocated_DragInitialize(object sender, DragInitializeEventArgs e)
        {
            e.AllowedEffects = DragDropEffects.Move | DragDropEffects.All;

            var payload = DragDropPayloadManager.GeneratePayload(null);
            var content = ((FrameworkElement)e.OriginalSource)!.DataContext;
            payload.SetData("DragData", content);
            e.Data = payload;

            var cue = TelerikDragDropHelper.GetDragDropCue((FrameworkElement)e.OriginalSource);
            e.DragVisual = new ContentControl
            {
                Content = content,
                ContentTemplate = cue as DataTemplate
            };

            e.Handled = true;
        }

        private void OnTeamList_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks from the clicked element up to its ListBoxItem container. A click outside any
            // item gives null and leaves the selection unchanged.
            ListBoxItem item = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;

            if (item != null)
            {
                teamList.SelectedItem = item.DataContext;
            }
        }
    }
}
