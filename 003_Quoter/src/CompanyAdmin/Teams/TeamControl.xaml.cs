/*
 * Lets a team's member and leader grids act as drag sources and drop targets for
 * TeamMemberViewModel items. It also handles editing the name and picture of the TeamViewModel
 * that is the control's DataContext. Both grids start drags through one handler, which packs the
 * dragged item under the "DragData" key. The drop handlers read that key back, so it must match
 * the key TeamsPage uses for its unallocated list. A drop on the members grid adds the user as an
 * ordinary member and a drop on the leaders grid adds it as a leader; either way the member's
 * permission flags are reset to defaults.
 */
using SytaBex.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;

namespace Quoter.CompanyAdmin.Teams
{
    /// <summary>
    /// Interaction logic for TeamControl.xaml
    /// </summary>
    public partial class TeamControl : UserControl
    {
        public TeamControl()
        {
            InitializeComponent();
            DragDropManager.AddPreviewDropHandler(membersGrid, OnDropMembersList);
            // Both grids share one feedback handler, so a drag over either of them shows the same
            // cursor.
            DragDropManager.AddPreviewGiveFeedbackHandler(membersGrid, OnGiveFeedbackAllowed);

            DragDropManager.AddPreviewDropHandler(leadersGrid, OnDropLeadersList);
            DragDropManager.AddPreviewGiveFeedbackHandler(leadersGrid, OnGiveFeedbackAllowed);

            DragDropManager.AddDragInitializeHandler(membersGrid, OnMember_DragInitialize);
            DragDropManager.AddDragInitializeHandler(leadersGrid, OnMember_DragInitialize);
        }


        /// <summary>
        /// The dragged item is the DataContext of the element the drag began on. The drag visual
        /// reuses that element's cue template, so the item being dragged looks like its row.
        /// </summary>
        private void OnMember_DragInitialize(object sender, DragInitializeEventArgs e)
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

        /// <summary>
        /// Shared by both drop targets, where isLeader picks AddLeader or AddMember. A payload that
        /// is not a TeamMemberViewModel, or a control whose DataContext is not a TeamViewModel,
        /// changes nothing. The drop is still marked handled whenever "DragData" is present.
        /// </summary>
        private void ProcessMemberDrop(DragEventArgs e, bool isLeader)
        {
            var data = DragDropPayloadManager.GetDataFromObject(e.Data, "DragData");
            if (data != null)
            {
                var member = data as TeamMemberViewModel;
                if (member != null)
                {
                    var team = DataContext as TeamViewModel;
                    if (team != null)
                    {
                        if (isLeader) team.AddLeader(member); else team.AddMember(member);

                        // Leader is set before ApplyDefaultSettings because the defaults are
                        // derived from it. For example, a drop on the leaders grid gives Leader =
                        // true, which then sets CanSeeMembers, AuthoriseQuotes and
                        // CanOpenTeamQuote to true.
                        member.Leader = isLeader;
                        member.ApplyDefaultSettings();
                    }
                }

                e.Handled = true;
            }

        }
        private void OnDropMembersList(object sender, DragEventArgs e)
        {
            ProcessMemberDrop(e, false);
        }

        private void OnDropLeadersList(object sender, DragEventArgs e)
        {
            ProcessMemberDrop(e, true);
        }


        /// <summary>
        /// Forces the arrow cursor and marks feedback handled, so no other cursor is chosen while
        /// dragging over these grids.
        /// </summary>
        private void OnGiveFeedbackAllowed(object? sender, GiveFeedbackEventArgs e)
        {
            e.SetCursor(System.Windows.Input.Cursors.Arrow);
            e.Handled = true;
        }

        /// <summary>
        /// Clicking the name switches the bound TeamViewModel into name-editing mode; losing focus
        /// in the handler below switches it back.
        /// </summary>
        private void OnClick_TeamName(object sender, MouseButtonEventArgs e)
        {
            (DataContext as TeamViewModel).TeamNameEditMode = true;
        }

        private void OnTeamName_LostFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as TeamViewModel).TeamNameEditMode = false;
        }

        private void OnBrowseImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "Image Files|*.jpg;*.png;*.jpeg;*.bmp";

                // Only a confirmed dialog replaces TeamImage; cancelling leaves it unchanged. Any
                // failure reading or converting the file is shown as a warning instead of being
                // thrown.
                if (dlg.ShowDialog() == true)
                {
                    (DataContext as TeamViewModel).TeamImage = HelperFunctions.ImageFromBytes(System.IO.File.ReadAllBytes(dlg.FileName));
                }
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred loading the client logo. Please ensure that you have selected an image file.", "Invalid Image", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
